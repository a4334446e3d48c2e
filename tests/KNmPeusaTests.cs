/*
 * These xUnit tests drive KNmPeusa against the AppServer process, which every test in the class
 * shares through AppServerFixture. That server mostly echoes what it is sent. An object result is
 * the array of input values in parameter order. An int result counts the items received, with an
 * array counting by its length. Out arrays are the first array received. Each expected value is
 * therefore the argument list as KNmPeusa is expected to send it, with null or DBNull sent as ""
 * and scalar Params wrapped in an array.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmPeusaBD.Tests
{
    /// <summary>Each job of KNmPeusa against the stand-in, which echoes what it received.</summary>
    public class KNmPeusaTests : IClassFixture<AppServerFixture>
    {
        /// <summary>
        /// The text that the COMException message is expected to end with when a call cannot
        /// recover after a lost connection.
        /// </summary>
        const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        readonly AppServerFixture server;

        public KNmPeusaTests(AppServerFixture server) { this.server = server; }

        /// <summary>
        /// The login result is ignored, so a wrong password yields a client whose session is not
        /// logged in, which the fault test relies on.
        /// </summary>
        KNmPeusa Connect(string password = AppServerFixture.Password)
        {
            var client = new KNmPeusa();
            client.Set_Appserver(server.Address, AppServerFixture.Service);
            client.ProgramLogin(new object[] { AppServerFixture.User, password }, out _, out _);
            return client;
        }

        [Fact]
        public void LoginAnswersWithTheServersOutputAndDisposeClosesTheChannel()
        {
            var client = new KNmPeusa();
            client.Set_Appserver(server.Address, AppServerFixture.Service);
            // A matching user and password get 0 from the server and an out array holding only the
            // user name.
            Assert.Equal(0, client.ProgramLogin(new object[] { "usuario", "clave" }, out object output, out string error));
            Assert.Equal(new object[] { "usuario" }, output);
            Assert.Equal("", error);
            client.Dispose();
            // After Dispose, any call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }

        [Fact]
        public void FailedLoginsReturnTheirTextWithoutThrowing()
        {
            var client = new KNmPeusa();
            client.Set_Appserver(server.Address, AppServerFixture.Service);
            // A wrong password gets 1 and the server's error text back through the return value
            // and the out string, not as an exception.
            Assert.Equal(1, client.ProgramLogin(new object[] { "usuario", "mala" }, out _, out string error));
            Assert.Equal("Invalid user or password", error);

            // A new Set_Appserver releases the session channel it replaces.
            var replaced = (ICommunicationObject)typeof(KNmPeusa).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            client.Set_Appserver("localhost:1", AppServerFixture.Service);
            Assert.Equal(CommunicationState.Closed, replaced.State);
            // With no listener expected on localhost:1, the login is expected to return 0 and
            // output 0, and to report the unreachable address in the error text instead of
            // throwing.
            Assert.Equal(0, client.ProgramLogin(new object[] { "usuario", "clave" }, out object output, out error));
            Assert.Equal(0, output);
            Assert.Contains("localhost:1", error);
        }

        [Fact]
        public void ServerDateIsTheServersClock()
        {
            using var client = Connect();
            // The server runs on the same machine and answers with its DateTime.Now, so one minute
            // either side absorbs the call time.
            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProviderReadsReachTheServer()
        {
            using var client = Connect();
            object owner = "owner", parameters = new object[] { 1, "a" };
            // The values come back in parameter order (ProviderName, Count, Options, CommandText,
            // Params, OwnerData); RecsOut is out, so it is not sent.
            Assert.Equal(new object[] { "clientes", -1, 0, "select", new object[] { 1, "a" }, "owner" },
                client.AS_GetRecords("clientes", -1, out _, 0, "select", ref parameters, ref owner));
            Assert.Equal("", parameters);
            Assert.Equal(new object[] { "pedidos", "owner" }, client.AS_GetParams("pedidos", ref owner));
            Assert.Equal(new object[] { "pedidos", 7, 1, "owner" }, client.AS_RowRequest("pedidos", 7, 1, ref owner));
            Assert.Equal(new object[] { "pedidos", new object[] { "x" } }, client.AS_DataRequest("pedidos", new object[] { "x" }));
            // The server's session records each distinct ProviderName in order of first use, so
            // after the calls above it lists clientes, then pedidos.
            Assert.Equal("clientes,pedidos", client.AS_GetProviderNames());
        }

        [Fact]
        public void NullAndScalarInputsAreSentAsArrays()
        {
            using var client = Connect();
            // A null CommandText is expected to arrive as "" and DBNull Params as { "" }.
            object owner = null, parameters = DBNull.Value;
            var sent = (object[])client.AS_GetRecords("clientes", 1, out _, 0, null, ref parameters, ref owner);
            Assert.Equal("", sent[3]);
            Assert.Equal(new object[] { "" }, sent[4]);
            // A scalar Params is expected to arrive wrapped, so 5 becomes { 5 }.
            parameters = 5;
            sent = (object[])client.AS_GetRecords("clientes", 1, out _, 0, "", ref parameters, ref owner);
            Assert.Equal(new object[] { 5 }, sent[4]);
            Assert.Equal(new object[] { "clientes", new object[] { "" } }, client.AS_DataRequest("clientes", DBNull.Value));
        }

        [Fact]
        public void ProviderWritesReturnTheirOutputs()
        {
            using var client = Connect();
            object owner = "owner", parameters = new object[] { 3 };
            // The server answers AS_ApplyUpdates with a null result and a count of 0; the null is
            // expected to come back as DBNull.Value.
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("clientes", new object[] { "delta" }, 0, out int errors, ref owner));
            Assert.Equal(0, errors);
            Assert.Equal("owner", owner);
            client.AS_Execute("clientes", "delete", ref parameters, ref owner);
            // The server echoes ref values as received, so both keep what was sent.
            Assert.Equal(new object[] { 3 }, parameters);
            Assert.Equal("owner", owner);
        }

        [Fact]
        public void EjecutarSQLPassesInputAndOutputThrough()
        {
            using var client = Connect();
            // Two elements were sent, so the int result is 2 and the out array echoes the input.
            Assert.Equal(2, client.EjecutarSQL(new object[] { "update", 1 }, out object output, out string error));
            Assert.Equal(new object[] { "update", 1 }, output);
            Assert.Equal("", error);
        }

        [Fact]
        public void ManageTransactionPassesInputAndOutputThrough()
        {
            using var client = Connect();
            Assert.Equal(1, client.ManageTransaction(new object[] { "commit" }, out object output, out string error));
            Assert.Equal(new object[] { "commit" }, output);
            Assert.Equal("", error);
        }

        [Fact]
        public void GenericSendsNullAsAnEmptyString()
        {
            using var client = Connect();
            // DBNull goes out as { "" }, one item, so the count is 1.
            Assert.Equal(1, client.Generic(DBNull.Value, out object output));
            Assert.Equal(new object[] { "" }, output);
        }

        [Fact]
        public void ProgramPathsAndExits()
        {
            using var client = Connect();
            client.BuscarPathProgramaArreglo(new object[] { "NM001" }, "p", "A", "u", out object output);
            Assert.Equal(new object[] { "NM001" }, output);
            client.ActualizarSalidas("NM001");
        }

        [Fact]
        public void GenerarRMTReturnsTheServersCount()
        {
            using var client = Connect();
            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AsignaEmpresaReachesTheServer()
        {
            using var client = Connect();
            // Nothing is asserted: the test passes if the call throws nothing.
            client.AsignaEmpresa(new object[] { "01" });
        }

        [Fact]
        public void ServerFaultBecomesCOMExceptionAndIsNotRepeated()
        {
            // After a failed login a repeat would log in again and report the login's text instead.
            using var client = Connect(password: "mala");
            // The server refuses every operation but ProgramLogin on a session that is not logged
            // in, and its fault reason is expected as the exception message.
            object owner = null, parameters = "";
            var fault = Assert.Throws<COMException>(() => client.AS_GetRecords("clientes", 1, out _, 0, "", ref parameters, ref owner));
            Assert.Equal("Session not logged in: call ProgramLogin first", fault.Message);
        }

        [Fact]
        public void LostConnectionLogsInAgainAndRepeats()
        {
            // Not disposed: the WCF client leaves the channel Opened after the failed Generic, and Close then throws.
            var client = Connect();
            object owner = null, parameters = "";
            // Restart drops the server session, so the next call finds its channel broken;
            // KNmPeusa is expected to log in again and repeat it, getting the echo with OwnerData
            // still null.
            server.Restart();
            Assert.Equal(new object[] { "clientes", 1, 0, "", new object[] { "" }, null },
                client.AS_GetRecords("clientes", 1, out _, 0, "", ref parameters, ref owner));
            server.Restart();
            Assert.Equal(1, client.EjecutarSQL(new object[] { "select" }, out object output, out _));
            server.Restart();
            // After the third restart, Generic is expected to fail rather than recover, with the
            // inactivity text at the end of the message.
            var lost = Assert.Throws<COMException>(() => client.Generic(new object[] { "x" }, out _));
            Assert.EndsWith(Inactivity, lost.Message);
        }
    }
}
