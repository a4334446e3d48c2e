// Does what a COM client does: dotnet run --project example -- localhost:9000 KNmPeusa usuario clave
using System;
using System.Linq;
using KNmPeusaBD;

// Renders nested object arrays recursively in braces, so new object[] { 1, new object[] { "a" } }
// prints {1, {a}}; other values go through Convert.ToString, which prints null as an empty string.
static string Show(object value) =>
    value is object[] array ? "{" + string.Join(", ", array.Select(Show)) + "}" : Convert.ToString(value);

var server = new KNmPeusa();
server.Set_Appserver(args[0], args[1]);
int login = server.ProgramLogin(new object[] { args[2], args[3] }, out object loginOut, out string loginError);
Console.WriteLine($"ProgramLogin: {login} {Show(loginOut)} '{loginError}'");
// A nonzero result or any error text stops the run here, releasing the client before any data
// call.
if (login != 0 || loginError != "")
{
    server.Dispose();
    return;
}
Console.WriteLine($"BuscarFechaServidor: {server.BuscarFechaServidor()}");
// Both are passed by ref, so the call may replace them.
object parameters = 5, ownerData = "owner";
object records = server.AS_GetRecords("clientes", -1, out int recsOut, 0, "select * from clientes", ref parameters, ref ownerData);
Console.WriteLine($"AS_GetRecords: {Show(records)} RecsOut={recsOut}");
int sql = server.EjecutarSQL(new object[] { "update clientes set activo = 1" }, out object sqlOut, out string sqlError);
Console.WriteLine($"EjecutarSQL: {sql} {Show(sqlOut)} '{sqlError}'");
server.Dispose();
