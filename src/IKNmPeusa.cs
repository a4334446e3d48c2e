/*
 * Declares the COM-visible contract, under a fixed interface GUID, that KNmPeusa implements by
 * forwarding each call to a WCF service and adapting its arguments and errors for COM callers.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPeusaBD
{
    [ComVisible(true)]
    [Guid("4760C905-532F-4636-853F-D33599C4DECA")]
    public interface IKNmPeusa
    {

        /// <summary>
        /// Must be called first, because it builds the channel that every other member uses.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        
        Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError);        
        Int32 Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        Int32 GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);
        Int32 ManageTransaction(Object pDataIn, out Object pDataOut, out String pStError);
    }
}
