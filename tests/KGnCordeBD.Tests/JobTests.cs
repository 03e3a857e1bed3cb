/*
 * Covers each KGnCorde operation through the StandIn server: each test logs in with Connect, sets
 * up data with EjecutarSQL through Sql, calls the operation and checks the server's answer. All
 * tests in the collection share one server process and its in-memory database until a restart.
 * Each test therefore creates its own uniquely named table, because a plain CREATE TABLE fails on
 * a name that already exists.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace KGnCordeBD.Tests
{
    /// <summary>One test per job of KGnCorde, each through the stand-in application server.</summary>
    [Collection("stand-in")]
    public class JobTests
    {
        readonly StandIn standIn;

        public JobTests(StandIn standIn) => this.standIn = standIn;

        internal static object[] Sql(KGnCorde corde, string sql)
        {
            // Asserts both the result code and the empty error, so a failing setup statement stops
            // the test here and not at a later assertion.
            Assert.Equal(0, corde.EjecutarSQL(new object[] { sql }, out object rows, out string error));
            Assert.Equal("", error);
            // Each row is an object[]; a statement that returns no columns gives { rows affected
            // }.
            return (object[])rows;
        }

        [Fact]
        public void ProgramLogin_AcceptsTheUserAndReturnsIt()
        {
            using var corde = new KGnCorde();
            corde.Set_Appserver("localhost", standIn.Port);
            Assert.Equal(0, corde.ProgramLogin(new object[] { "admin", "admin" }, out object dataOut, out _));
            Assert.Equal(new object[] { "admin" }, dataOut);
        }

        [Fact]
        public void AS_GetProviderNames_ListsTheTables()
        {
            using var corde = standIn.Connect();
            Sql(corde, "CREATE TABLE NAMES (ID INTEGER)");
            // Superset rather than Equal, since the other tests in the shared database add their
            // own tables; sets also ignore order.
            Assert.Superset(new object[] { "SALIDAS", "RMT", "PROGRAMAS", "NAMES" }.ToHashSet(), ((object[])corde.AS_GetProviderNames()).ToHashSet());
        }

        [Fact]
        public void AS_GetRecords_ReturnsAtMostCountRows()
        {
            using var corde = standIn.Connect();
            Sql(corde, "CREATE TABLE RECORDS (ID INTEGER, NAME TEXT); INSERT INTO RECORDS VALUES (1, 'a'), (2, 'b'), (3, 'c')");
            object parameters = new object[] { 1 }, owner = null;
            // IDs 2 and 3 both match ID > 1, so Take(1) keeps only the first match, { "b" }, and
            // RecsOut is 1.
            var rows = (object[])corde.AS_GetRecords("RECORDS", 1, out int count, 0, "SELECT NAME FROM RECORDS WHERE ID > ?", ref parameters, ref owner);
            Assert.Equal(1, count);
            Assert.Equal(new object[] { new object[] { "b" } }, rows);
        }

        [Fact]
        public void AS_ApplyUpdates_InsertsTheDeltaAndReportsFailedRows()
        {
            using var corde = standIn.Connect();
            Sql(corde, "CREATE TABLE UPDATES (ID INTEGER PRIMARY KEY, NAME TEXT)");
            object owner = null;
            var delta = new object[] { new object[] { 1, "a" }, new object[] { 2, "b" } };
            // The server returns null when no row failed, and KGnCorde is expected to hand that
            // back as DBNull.Value. MaxErrors -1 sets no limit.
            Assert.Equal(DBNull.Value, corde.AS_ApplyUpdates("UPDATES", delta, -1, out int errors, ref owner));
            Assert.Equal(0, errors);
            // Primary key 2 already exists, so the insert fails and its SQLite message names the
            // UNIQUE constraint.
            var failed = (object[])corde.AS_ApplyUpdates("UPDATES", new object[] { new object[] { 2, "again" } }, -1, out errors, ref owner);
            Assert.Equal(1, errors);
            Assert.Contains("UNIQUE", (string)failed[0]);
            // Still two rows, so the failed insert added nothing.
            Assert.Equal(2, Sql(corde, "SELECT * FROM UPDATES").Length);
        }

        [Fact]
        public void AS_GetParams_ReturnsTheColumnNames()
        {
            using var corde = standIn.Connect();
            Sql(corde, "CREATE TABLE PARAMS (ID INTEGER, NAME TEXT)");
            object owner = null;
            Assert.Equal(new object[] { "ID", "NAME" }, corde.AS_GetParams("PARAMS", ref owner));
        }

        [Fact]
        public void AS_RowRequest_ReturnsTheRowWithThatKey()
        {
            using var corde = standIn.Connect();
            Sql(corde, "CREATE TABLE ROWREQ (ID INTEGER, NAME TEXT); INSERT INTO ROWREQ VALUES (1, 'a'), (2, 'b')");
            object owner = null;
            // The server treats the first column, ID, as the key, and returns the INTEGER as 2L.
            Assert.Equal(new object[] { 2L, "b" }, corde.AS_RowRequest("ROWREQ", 2, 0, ref owner));
        }

        [Fact]
        public void AS_DataRequest_ReturnsTheData()
        {
            using var corde = standIn.Connect();
            Assert.Equal(new object[] { "x", 1 }, corde.AS_DataRequest("SALIDAS", new object[] { "x", 1 }));
        }

        [Fact]
        public void AS_Execute_RunsTheCommandWithItsParams()
        {
            using var corde = standIn.Connect();
            Sql(corde, "CREATE TABLE EXECUTE (ID INTEGER)");
            object parameters = new object[] { 7 }, owner = null;
            corde.AS_Execute("EXECUTE", "INSERT INTO EXECUTE VALUES (?)", ref parameters, ref owner);
            // The 7 bound to ? is read back as 7L, because SQLite integers come back as long.
            Assert.Equal(new object[] { new object[] { 7L } }, Sql(corde, "SELECT ID FROM EXECUTE"));
        }

        [Fact]
        public void AsignaEmpresa_IsSeenByGeneric()
        {
            using var corde = standIn.Connect();
            corde.AsignaEmpresa(new object[] { "ACME" });
            // The result is the input length, 2. The output is the session's user and company
            // followed by the input.
            Assert.Equal(2, corde.Generic(new object[] { "p", 1 }, out object dataOut));
            Assert.Equal(new object[] { "admin", "ACME", "p", 1 }, dataOut);
            // DBNull is sent as { "" }.
            Assert.Equal(1, corde.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "admin", "ACME", "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersTime()
        {
            using var corde = standIn.Connect();
            // A minute either side allows for the call's round trip, since the server runs on this
            // same machine.
            Assert.InRange(corde.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_RecordsTheProgram()
        {
            using var corde = standIn.Connect();
            corde.ActualizarSalidas("PRG-SALIDA");
            // Single depends on the program code being used by no other test.
            Assert.Single(Sql(corde, "SELECT * FROM SALIDAS WHERE CODPROG = 'PRG-SALIDA'"));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsEachProgramsPath()
        {
            using var corde = standIn.Connect();
            // PROGRAMAS exists from server start with CODPROG as key, so OR REPLACE keeps this
            // from failing if P1 is already there.
            Sql(corde, "INSERT OR REPLACE INTO PROGRAMAS VALUES ('P1', '/bin/p1')");
            corde.BuscarPathProgramaArreglo(new object[] { "P1", "NONE" }, "", "", "", out object paths);
            // A code with no row gives "", so the output keeps one entry per input code.
            Assert.Equal(new object[] { "/bin/p1", "" }, paths);
        }

        [Fact]
        public void GenerarRMT_AddsARowAndReturnsItsId()
        {
            using var corde = standIn.Connect();
            var id = corde.GenerarRMT(new object[] { "a", "b" });
            // The server joins the data with ";" and reads last_insert_rowid under the same lock
            // as the insert, so the id belongs to this row.
            Assert.Equal(new object[] { new object[] { "a;b" } }, Sql(corde, $"SELECT DATOS FROM RMT WHERE ID = {id}"));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheRows()
        {
            using var corde = standIn.Connect();
            // SQLite computes 2 * 3 as an integer, so the value is 6L.
            Assert.Equal(new object[] { new object[] { 6L, "x" } }, Sql(corde, "SELECT 2 * 3, 'x'"));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            var corde = standIn.Connect();
            corde.Dispose();
            // After Dispose, a call must fail with COMException.
            Assert.Throws<COMException>(() => corde.BuscarFechaServidor());
        }
    }
}
