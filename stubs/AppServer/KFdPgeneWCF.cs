// Stand-in for the Kactus application server: IKFdPgeneWCF over one SQLite database in memory,
// shared by every session of the process.
using KFdPgeneBD.ServiceReference;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KFdPgeneWCF : IKFdPgeneWCF
    {
        static readonly SqliteConnection Conexion = CrearBase();
        string usuario = "";
        string empresa = "";

        static SqliteConnection CrearBase()
        {
            var conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            new SqliteCommand("create table salidas (programa, usuario, empresa, fecha); create table programas (codigo, ruta); create table rmt (datos, usuario)", conexion).ExecuteNonQuery();
            return conexion;
        }

        static T Ejecutar<T>(string sql, object[] parametros, Func<SqliteCommand, T> accion)
        {
            lock (Conexion)
            {
                using (var comando = new SqliteCommand(sql, Conexion))
                {
                    foreach (var valor in parametros)
                        comando.Parameters.Add(new SqliteParameter { Value = valor });
                    return accion(comando);
                }
            }
        }

        // Una cadena por fila, sus valores unidos por "|"; para una sentencia que no consulta, las filas afectadas.
        static object[] Filas(string sql, params object[] parametros)
        {
            return Ejecutar(sql, parametros, comando =>
            {
                using (var lector = comando.ExecuteReader())
                {
                    var filas = new List<object>();
                    var valores = new object[lector.FieldCount];
                    while (lector.Read())
                    {
                        lector.GetValues(valores);
                        filas.Add(string.Join("|", valores));
                    }
                    return lector.FieldCount == 0 ? new object[] { lector.RecordsAffected } : filas.ToArray();
                }
            });
        }

        static string Xml(string sql, object[] parametros, int cuenta, out int filas)
        {
            var tabla = Ejecutar(sql, parametros, comando =>
            {
                var datos = new DataTable("Registro");
                datos.Load(comando.ExecuteReader());
                return datos;
            });
            while (cuenta >= 0 && tabla.Rows.Count > cuenta)
                tabla.Rows.RemoveAt(cuenta);
            filas = tabla.Rows.Count;
            var texto = new StringWriter();
            tabla.WriteXml(texto);
            return texto.ToString();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var dato = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (dato == "")
            {
                pDataOUT = new object[0];
                pStError = "Debe indicar el usuario";
                return 1;
            }
            usuario = dato;
            pDataOUT = new object[] { usuario, DateTime.Now };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = Convert.ToString(pDataIN[0]);
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("Debe indicar el código del programa");
            Filas("insert into salidas values (?, ?, ?, ?)", pStCodProg, usuario, empresa, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(programa => Filas("select ruta from programas where codigo = ?", programa).FirstOrDefault() ?? "").ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return Ejecutar("insert into rmt values (?, ?); select last_insert_rowid()", new object[] { string.Join("|", pDataIN), usuario }, comando => Convert.ToInt32(comando.ExecuteScalar()));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return 0;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            try
            {
                pDataOUT = Filas(Convert.ToString(pDataIN[0]), pDataIN.Skip(1).ToArray());
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", Filas("select name from sqlite_master where type = 'table'"));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return string.Join(",", Filas("select name from pragma_table_info(?)", ProviderName));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            return Xml(string.IsNullOrEmpty(CommandText) ? "select * from " + ProviderName : CommandText, Params, Count, out RecsOut);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            int filas;
            return Xml("select * from " + ProviderName + " where rowid = ?", new[] { Row }, -1, out filas);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Ejecutar(Convert.ToString(Data[0]), Data.Skip(1).ToArray(), comando => comando.ExecuteScalar());
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Ejecutar(CommandText, Convert.ToString(Params) == "" ? new object[0] : new[] { Params }, comando => comando.ExecuteNonQuery());
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ErrorCount = 0;
            var errores = new List<string>();
            foreach (var sentencia in Convert.ToString(Delta).Split(';').Where(texto => texto.Trim() != ""))
            {
                if (MaxErrors >= 0 && ErrorCount > MaxErrors)
                    break;
                try
                {
                    Filas(sentencia);
                }
                catch (SqliteException ex)
                {
                    ErrorCount++;
                    errores.Add(ex.Message);
                }
            }
            return errores.Count == 0 ? null : string.Join("\n", errores);
        }
    }
}
