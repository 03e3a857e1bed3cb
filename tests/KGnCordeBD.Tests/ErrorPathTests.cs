using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Xunit;
using static KGnCordeBD.Tests.JobTests;

namespace KGnCordeBD.Tests
{
    /// <summary>The rules and error paths that KGnCorde's jobs rest on.</summary>
    [Collection("stand-in")]
    public class ErrorPathTests
    {
        readonly StandIn standIn;

        public ErrorPathTests(StandIn standIn) => this.standIn = standIn;

        [Fact]
        public void ProgramLogin_RefusedOrFailing()
        {
            // Not made with Connect, so that this test can check the login itself.
            using var corde = new KGnCorde();
            corde.Set_Appserver("localhost", standIn.Port);
            Assert.NotEqual(0, corde.ProgramLogin(new object[] { "admin", "wrong" }, out _, out string error));
            Assert.Equal("Usuario o clave no validos", error);
            // A plain string in place of the object[] login data is expected to raise COMException
            // rather than give a result code.
            Assert.Throws<COMException>(() => corde.ProgramLogin("admin", out _, out _));

            using var nowhere = new KGnCorde();
            // Nothing is expected to listen on port 1, so the login fails while connecting.
            nowhere.Set_Appserver("localhost", "1");
            Assert.Throws<COMException>(() => nowhere.ProgramLogin(new object[] { "admin", "admin" }, out _, out _));

            // A server that takes the connection and never answers: the login times out (after a minute).
            var silent = new TcpListener(IPAddress.Loopback, 0);
            // The listener accepts TCP connections but never answers the net.tcp handshake.
            silent.Start();
            try
            {
                nowhere.Set_Appserver("localhost", ((IPEndPoint)silent.LocalEndpoint).Port.ToString());
                Assert.Throws<COMException>(() => nowhere.ProgramLogin(new object[] { "admin", "admin" }, out _, out _));
            }
            finally
            {
                // Stopped in finally so the port is released even when the assertion fails.
                silent.Stop();
            }
        }

        [Fact]
        public void AFaultBecomesACOMExceptionWithTheServicesMessage()
        {
            using var corde = standIn.Connect();
            object parameters = "", owner = null;
            // The missing table makes SQLite throw inside the server, and ReasonFault turns that
            // into a fault whose reason is the exception message, which COMException must carry.
            var error = Assert.Throws<COMException>(() => corde.AS_Execute("NONE", "DELETE FROM NONE", ref parameters, ref owner));
            Assert.Contains("no such table: NONE", error.Message);
        }

        [Fact]
        public void AS_GetRecords_SendsParamsAsAnArrayAndClearsThem()
        {
            using var corde = standIn.Connect();
            Sql(corde, "CREATE TABLE PARAMRULES (ID INTEGER); INSERT INTO PARAMRULES VALUES (4), (5)");
            object parameters = DBNull.Value, owner = null;
            // A count of 2 can only come from the server's SELECT * branch, which runs only when
            // CommandText is "", so KGnCorde must send null as "".
            corde.AS_GetRecords("PARAMRULES", -1, out int count, 0, null, ref parameters, ref owner);
            Assert.Equal(2, count);
            Assert.Equal("", parameters);
            parameters = 5;
            var rows = corde.AS_GetRecords("PARAMRULES", -1, out count, 0, "SELECT ID FROM PARAMRULES WHERE ID = ?", ref parameters, ref owner);
            // The scalar 5 must arrive as the one-element array { 5 } to bind the ?; SQLite
            // returns the INTEGER as 5L.
            Assert.Equal(new object[] { new object[] { 5L } }, rows);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_DataRequest_SendsDBNullAsAnEmptyString()
        {
            using var corde = standIn.Connect();
            Assert.Equal(new object[] { "" }, corde.AS_DataRequest("SALIDAS", DBNull.Value));
        }

        [Fact]
        public void ALostConnectionIsRetriedOnceByReadsOnly()
        {
            using var corde = standIn.Connect();
            standIn.Stop();
            standIn.Start();
            object parameters = "", owner = null;
            // The restart dropped the session, so this read succeeds only if KGnCorde reconnects
            // and retries; the result is empty because the new process has a fresh database.
            Assert.Empty((object[])corde.AS_GetRecords("SALIDAS", -1, out _, 0, "", ref parameters, ref owner));
            corde.Generic(new object[0], out object session);
            // The user is set only by ProgramLogin, so "admin" shows that the retry logged in
            // again on the new session.
            Assert.Equal("admin", ((object[])session)[0]);

            using var executes = standIn.Connect();
            standIn.Stop();
            standIn.Start();
            // AS_Execute may write, so after the same restart it must fail instead of being
            // retried.
            Assert.Throws<COMException>(() => executes.AS_Execute("SALIDAS", "DELETE FROM SALIDAS", ref parameters, ref owner));
        }

        [Fact]
        public void Dispose_AfterTheServerWentAwayDoesNotThrow()
        {
            // No using here, because Dispose is called explicitly after the server is gone.
            var corde = standIn.Connect();
            standIn.Stop();
            try
            {
                Assert.Throws<COMException>(() => corde.BuscarFechaServidor());
                corde.Dispose();
            }
            finally
            {
                // Restarted in finally so the later tests in the collection still have a server.
                standIn.Start();
            }
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheSQLError()
        {
            using var corde = standIn.Connect();
            Assert.Equal(1, corde.EjecutarSQL(new object[] { "SELECT bad" }, out _, out string error));
            Assert.Contains("no such column: bad", error);
        }
    }
}
