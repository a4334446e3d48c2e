/*
 * Forwards COM calls to a sessionful WCF service over one channel held in com. Along the way it
 * adapts COM arguments such as DBNull and plain objects into the object[] shapes the contract
 * expects, and wraps most failures in a COMException. Set_Appserver must run first to build the
 * channel, and ProgramLogin should follow, since it records the login input that InicializaServer
 * replays. When a connection is lost or a call times out, some methods call InicializaServer to
 * rebuild the channel and log in again, then retry once. The others report a fixed re-login
 * message instead.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;

using KactusDiscovery;
using Midas;
using KNmPeusaBD.ServiceReference;



namespace KNmPeusaBD
{
    /// <summary>
    /// With AutoDual, every public member, including the AS_ provider methods and Dispose, is
    /// exposed to COM under this ProgId alongside the IKNmPeusa members.
    /// </summary>
    [ComVisible(true), Guid("BDBF33D1-1804-445C-8AC7-C4E9FA0F617F"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KNmPeusaBD.KNmPeusa")]
    public class KNmPeusa : IKNmPeusa, IAppServer, IDisposable
    {
        /// <summary>
        /// The channel proxy, null until Set_Appserver runs. A proxied call made before that throws
        /// NullReferenceException inside its try and reaches the caller as a COMException. It is
        /// cast to IClientChannel for Close, Abort and State, which WCF channel proxies implement.
        /// </summary>
        IKNmPeusaWCF com;

        /// <summary>
        /// Input of the most recent ProgramLogin, replayed by InicializaServer; g_data_out and
        /// g_Txterror only receive that replay's outputs.
        /// </summary>
        object g_data_in;
        object g_data_out;
        String g_Txterror;
        String g_serverAddress;
        String g_serviceName;

        /// <summary>
        /// Fixed text asking the user to log in again after inactivity. It is sent in place of the
        /// exception's own text when a call times out and, in several methods, when the connection
        /// is lost.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Does no work; com stays null until Set_Appserver is called.
        /// </summary>
        public KNmPeusa()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored address and logs in again with the stored input.
        /// Only a ProgramLogin result of 1 counts as failure here. A login that itself hits a
        /// connection error or timeout returns 0, so no exception is thrown and the caller's retry
        /// goes ahead on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_serverAddress, g_serviceName);

            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// valueA is the server's host:port and valueB the service's name. The values are stored so
        /// that a later reconnect can build an equal channel without the caller's help. The channel
        /// being replaced is closed, or aborted when Close fails, as it does after a lost connection.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_serverAddress = valueA;
            g_serviceName = valueB;
            if (com != null)
            {
                try { ((IClientChannel)com).Close(); }
                catch (CommunicationException) { ((IClientChannel)com).Abort(); }
                catch (TimeoutException) { ((IClientChannel)com).Abort(); }
            }
            // The new channel replaces the old one only after the old one has been closed or
            // aborted, so a session is never left open behind the field.
            com = new ServiceWrapper<IKNmPeusaWCF>(valueA, valueB).Channel;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is handed back as DBNull.Value, both here and after a retry.
                if (result == null) { return System.DBNull.Value; }
                else { return result; }

            }
            catch (FaultException except)
            {
                // FaultException derives from CommunicationException, so it must be caught first.
                // Otherwise an error reported by the service would trigger a reconnect and a
                // second attempt instead of reaching the caller with its own message.
                throw new COMException(except.Message);            }
            catch (CommunicationException)
            {
                // Reconnects, logs in again and repeats the call once. The retry runs outside the
                // try, so if it fails too, its exception reaches the caller unwrapped rather than
                // as a COMException.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) { return System.DBNull.Value; }
                else { return result; }
            }
            catch (TimeoutException)
            {
                // Unlike most AS_ methods, this one also retries after a timeout, through the same
                // single reconnect.
                InicializaServer();
                result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null) { return System.DBNull.Value; }
                else { return result; }

            }
            catch (Exception except)
            {
                // Any other exception becomes a COMException whose text is the full type name
                // followed directly by the message, with no separator.
                throw new COMException(except.GetType().FullName +except.Message);            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            // Params is normalized to the object[] the contract needs. DBNull first becomes an
            // empty string, and anything that is not already an array is wrapped as its single
            // element. For example, DBNull gives [""], 5 gives [5], and an object[] passes through
            // unchanged.
            if (Params is System.DBNull) { Params = ""; }
            object[] params_new;

            if (Params is object[] && !(Params is System.DBNull))
            {
                params_new = (object[])Params;
            }
            else
            {
                params_new = new Object[1];
                params_new[0] = Params;
            }

            object result;
            try
            {
                // OwnerData travels by ref, so the service's value replaces the caller's.
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref params_new, ref OwnerData);
                // The caller's Params is always reset to an empty string, so whatever the service
                // writes back into params_new is not returned.
                Params = "";
                return result;
            }
            catch (FaultException except)
            {
                throw new COMException(except.Message);            }
            catch (CommunicationException)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref params_new, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref params_new, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception except)
            {
                throw new COMException(except.GetType().FullName +except.Message);            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data_new;
            // This cast runs before the try, so a Data that is neither DBNull nor an object[]
            // throws InvalidCastException straight to the caller. DBNull is sent as a one-element
            // array holding an empty string.
            if (!(Data is System.DBNull)) { data_new = (object[])Data; }
            else { data_new = new Object[1]; data_new[0] = ""; }
            try
            {
                return com.AS_DataRequest(ProviderName, data_new);
            }
            catch (FaultException except)
            {
                throw new COMException(except.Message);            }
            catch (CommunicationException)
            {
                // Only a lost connection is retried here; the retry, as elsewhere, is outside the
                // try.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, data_new);
            }
            catch (TimeoutException except)
            {
                // A timeout is not retried. Its text is the type name followed directly by
                // Message, giving "System.TimeoutException" immediately followed by the re-login
                // text.
                throw new COMException(except.GetType().FullName + Message);            }
            catch (Exception except)
            {
                throw new COMException(except.GetType().FullName + except.Message);            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException except)
            {
                throw new COMException(except.Message);            }
            catch (CommunicationException)
            {
                // Same single reconnect-and-retry on a lost connection as AS_DataRequest; timeouts
                // get the re-login message.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException except)
            {
                throw new COMException(except.GetType().FullName + Message);            }
            catch (Exception except)
            {
                throw new COMException(except.GetType().FullName + except.Message);            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by ref, so any value the service returns in it replaces the
                // caller's.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException except)
            {
                throw new COMException(except.Message);            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException except)
            {
                throw new COMException(except.GetType().FullName + Message);            }
            catch (Exception except)
            {
                throw new COMException(except.GetType().FullName + except.Message);            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException except)
            {
                throw new COMException(except.Message);            }
            catch (CommunicationException)
            {
                // Same retry rule as AS_GetParams: reconnect once on a lost connection, never on a
                // timeout.
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException except)
            {
                throw new COMException(except.GetType().FullName + Message);            }
            catch (Exception except)
            {
                throw new COMException(except.GetType().FullName + except.Message);            }
        }

        /// <summary>
        /// Unlike the other AS_ methods, this one does not retry after a lost connection; it is
        /// passed on as a COMException carrying the channel's own message.
        /// </summary>
        public void AS_Execute(String ProviderName, String CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException except)
            {
                throw new COMException(except.Message);            }
            catch (CommunicationException except)
            {
                throw new COMException(except.Message);            }
            catch (TimeoutException except)
            {
                throw new COMException(except.GetType().FullName + Message);            }
            catch (Exception except)
            {
                throw new COMException(except.GetType().FullName + except.Message);            }
        }

        public Int32 ProgramLogin(Object p_data_in, out Object p_data_out, out String p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so InicializaServer replays it
                // even when this login fails. A null input passes the cast; any other non-array
                // throws InvalidCastException, which the last handler wraps.
                g_data_in = p_data_in; object[] datain_new = (object[])p_data_in;
                object[] data_out;
                Int32 valor = com.ProgramLogin(datain_new, out data_out, out p_txtError);
                p_data_out = data_out;
                return valor;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A connection failure or timeout does not throw. The method returns 0, with the
                // boxed integer 0 as output and the exception text as the error. Because
                // InicializaServer treats only 1 as a failed login, such a failure during a
                // reconnect does not stop the retried call.
                p_data_out = 0;
                p_txtError = e.Message; return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message; return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }
        

        public Int32 Generic(Object pDataIN, out Object pDataOUT)
        {
            object[] datain_new;

            // DBNull becomes a one-element array holding an empty string. Any other input is cast
            // before the try, so a non-array throws InvalidCastException outside the handlers
            // below.
            if (pDataIN is System.DBNull) { datain_new = new object[1]; datain_new[0] = ""; }

            else { datain_new = (object[])pDataIN; }

            try
            {
                object[] data_out;
                Int32 valor = com.Generic(datain_new, out data_out);
                pDataOUT = data_out;
                return valor;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic never reconnects. A lost connection and a timeout both yield the type
                // name plus the re-login message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }        

        /// <summary>
        /// Passes the service's DateTime through. From here on, messages put two spaces between the
        /// type name and the text, and only EjecutarSQL reconnects.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                // A call with no result still raises faults and channel errors, which are
                // converted below.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // This cast sits inside the try, so a pArrPrograma that is not an array surfaces
                // as a COMException whose text starts with the InvalidCastException type name.
                object[] prog_new = (object[])pArrPrograma;
                object[] data_out;
                com.BuscarPathProgramaArreglo(prog_new, pStParams, pStTipUsua, pStCodUsua, out data_out);
                pDataOUT = data_out;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public Int32 GenerarRMT(Object pDataIN)
        {
            try
            {
                // A null pDataIN passes the cast and is sent as null; any other non-array becomes
                // a COMException through the last handler.
                object[] datain_new = (object[])pDataIN;
                return com.GenerarRMT(datain_new);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                // Same cast rule as GenerarRMT; this call returns nothing, so success is simply
                // the absence of an exception.
                object[] datain_new = (object[])pDataIN;
                com.AsignaEmpresa(datain_new);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public Int32 EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError)
        {
            try
            {
                object[] datain_new = (object[])pDataIN;
                object[] data_out;
                Int32 valor = com.EjecutarSQL(datain_new, out data_out, out pStError);
                pDataOUT = data_out;
                return valor;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // EjecutarSQL is the only IKNmPeusa method that reconnects. It rebuilds the
                // channel, repeats the cast and the call once, and lets a second failure escape
                // unwrapped. The replayed login uses whatever input the last ProgramLogin stored.
                InicializaServer();

                object[] datain_new = (object[])pDataIN;
                object[] data_out;
                Int32 valor = com.EjecutarSQL(datain_new, out data_out, out pStError);
                pDataOUT = data_out;
                return valor;

            }
            catch (TimeoutException)
            {

                InicializaServer();

                object[] datain_new = (object[])pDataIN;
                object[] data_out;
                Int32 valor = com.EjecutarSQL(datain_new, out data_out, out pStError);
                pDataOUT = data_out;
                return valor;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }
        
        public Int32 ManageTransaction(Object pDataIn, out Object pDataOut, out String pStError)
        {
            try
            {
                object[] datain_new = (object[])pDataIn;
                object[] data_out;
                Int32 valor = com.ManageTransaction(datain_new, out data_out, out pStError);
                pDataOut = data_out;
                return valor;

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Unlike EjecutarSQL, ManageTransaction is not retried after a lost connection or
                // a timeout; both are reported with the re-login message.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {

                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because Close on it would throw; otherwise Close
                // ends the session normally. If Set_Appserver never ran, com is null and nothing
                // happens.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }

        }


    }
}
