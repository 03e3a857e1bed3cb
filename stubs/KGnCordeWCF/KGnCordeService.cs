// Stand-in for the application server's service: each session of IKGnCordeWCF is answered from
// one in-memory SQLite database (Mono.Data.Sqlite) shared by the whole process. A provider is a table.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using System.Linq;
using System.ServiceModel;
using KGnCordeBD.ServiceReference;

namespace KGnCordeWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class KGnCordeService : IKGnCordeWCF
    {
        static readonly DbConnection Db = Open();
        object user = "", company = "";

        static DbConnection Open()
        {
            var db = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateConnection();
            db.ConnectionString = "Data Source=:memory:";
            db.Open();
            var create = db.CreateCommand();
            create.CommandText = "CREATE TABLE SALIDAS (CODPROG TEXT, FECHA TEXT);"
                + "CREATE TABLE RMT (ID INTEGER PRIMARY KEY, DATOS TEXT);"
                + "CREATE TABLE PROGRAMAS (CODPROG TEXT PRIMARY KEY, PATH TEXT)";
            create.ExecuteNonQuery();
            return db;
        }

        // Runs sql with args bound in order: a query's rows (each an object[]), else {rows affected}.
        static object[] Run(string sql, params object[] args)
        {
            lock (Db)
                using (var command = Db.CreateCommand())
                {
                    command.CommandText = sql;
                    foreach (var arg in args)
                    {
                        var parameter = command.CreateParameter();
                        parameter.Value = arg;
                        command.Parameters.Add(parameter);
                    }
                    using (var reader = command.ExecuteReader())
                    {
                        if (reader.FieldCount == 0) return new object[] { reader.RecordsAffected };
                        var rows = new List<object>();
                        while (reader.Read())
                            rows.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? null : reader.GetValue(i)).ToArray());
                        return rows.ToArray();
                    }
                }
        }

        static string Quoted(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }

        static object[] Columns(string providerName)
        {
            return Run("SELECT name FROM pragma_table_info(?)", providerName).Select(row => ((object[])row)[0]).ToArray();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var settings = ConfigurationManager.AppSettings;
            if (pDataIN.Length > 1 && Equals(pDataIN[0], settings["user"]) && Equals(pDataIN[1], settings["password"]))
            {
                user = pDataIN[0];
                pDataOUT = new[] { user };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave no validos";
            return 1;
        }

        public void AsignaEmpresa(object[] pDataIN) { company = pDataIN[0]; }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor() { return DateTime.Now; }

        public void ActualizarSalidas(string pStCodProg)
        {
            Run("INSERT INTO SALIDAS (CODPROG, FECHA) VALUES (?, ?)", pStCodProg, DateTime.Now.ToString("s"));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            lock (Db)
            {
                Run("INSERT INTO RMT (DATOS) VALUES (?)", string.Join(";", pDataIN));
                return Convert.ToInt32(((object[])Run("SELECT last_insert_rowid()")[0])[0]);
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(code => Run("SELECT PATH FROM PROGRAMAS WHERE CODPROG = ?", code)
                .Select(row => ((object[])row)[0]).FirstOrDefault() ?? "").ToArray();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pStError = "";
            try
            {
                pDataOUT = Run((string)pDataIN[0]);
                return 0;
            }
            catch (DbException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        public object AS_GetProviderNames()
        {
            return Run("SELECT name FROM sqlite_master WHERE type = 'table'").Select(row => ((object[])row)[0]).ToArray();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var args = Params.Length == 1 && "".Equals(Params[0]) ? new object[0] : Params;
            var rows = Run(CommandText == "" ? "SELECT * FROM " + Quoted(ProviderName) : CommandText, args);
            var records = Count == -1 ? rows : rows.Take(Count).ToArray();
            RecsOut = records.Length;
            return records;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            var errors = new List<object>();
            foreach (object[] row in (object[])Delta)
            {
                if (MaxErrors != -1 && errors.Count > MaxErrors) break;
                try
                {
                    Run("INSERT INTO " + Quoted(ProviderName) + " VALUES (" + string.Join(", ", row.Select(v => "?")) + ")", row);
                }
                catch (DbException ex)
                {
                    errors.Add(ex.Message);
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : errors.ToArray();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData) { return Columns(ProviderName); }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            var key = (string)Columns(ProviderName)[0];
            return Run("SELECT * FROM " + Quoted(ProviderName) + " WHERE " + Quoted(key) + " = ?", Row).FirstOrDefault();
        }

        public object AS_DataRequest(string ProviderName, object[] Data) { return Data; }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Run(CommandText, Params as object[] ?? new object[0]);
        }
    }
}
