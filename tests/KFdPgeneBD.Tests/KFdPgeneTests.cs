/*
 * Runs KFdPgene end to end against an in-process host, checking each server operation and how
 * faults and lost sessions reach the caller. xUnit builds a new instance for every test, so every
 * test gets its own host, client and login, and Dispose closes the host. The SQLite database is
 * static in the server class, so it lasts for the whole process and survives host restarts. That
 * is why each test uses its own table names and program codes.
 */
using KFdPgeneBD;
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KFdPgeneBD.Tests
{
    // Cada clase abre el servidor sustituto en su propio puerto y conecta un KFdPgene como lo haría el cliente COM.
    public abstract class PruebaConServidor : IDisposable
    {
        /// <summary>
        /// Kept so ReiniciarServidor can reopen the host on the same port the client is pointed at.
        /// </summary>
        protected readonly int Puerto;
        protected ServiceHost Host;
        protected readonly KFdPgene Servidor = new KFdPgene();

        protected PruebaConServidor(int puerto, string usuario)
        {
            Puerto = puerto;
            Host = AppServer.Program.Abrir(puerto);
            Servidor.Set_Appserver("localhost", puerto.ToString());
            object datos;
            string error;
            // The result is not checked here. Later calls depend on this user: ActualizarSalidas,
            // for one, stores it in salidas.
            Servidor.ProgramLogin(new object[] { usuario }, out datos, out error);
        }

        protected object[] Sql(params object[] datos)
        {
            object salida;
            string error;
            // A nonzero status fails the test at this call. The output is an array of rows joined
            // with "|", or the affected-row count for a statement that returns no rows.
            Assert.Equal(0, Servidor.EjecutarSQL(datos, out salida, out error));
            return (object[])salida;
        }

        protected void ReiniciarServidor()
        {
            // Closing the host drops the client's session, and the new host starts sessions with
            // no user or company. The static database and its rows remain.
            Host.Close();
            Host = AppServer.Program.Abrir(Puerto);
        }

        public void Dispose()
        {
            Host.Close();
        }
    }

    public class KFdPgeneTests : PruebaConServidor
    {
        /// <summary>
        /// Never assigned, so every provider call passes a null OwnerData by reference.
        /// </summary>
        object propietario;

        public KFdPgeneTests() : base(8751, "ana")
        {
        }

        [Fact]
        public void ConectaEIniciaSesion()
        {
            object datos;
            string error;
            Assert.Equal(0, Servidor.ProgramLogin(new object[] { "ana" }, out datos, out error));
            Assert.Equal("ana", ((object[])datos)[0]);
            // An empty user gives status 1 and a message. Once the host is closed, login is
            // expected to return 1 rather than throw.
            Assert.Equal(1, Servidor.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Debe indicar el usuario", error);
            Host.Close();
            Assert.Equal(1, Servidor.ProgramLogin(new object[] { "ana" }, out datos, out error));
        }

        [Fact]
        public void EjecutaSqlEnElServidor()
        {
            Sql("create table sql_t (a, b)");
            // Four parameters fill two rows, so the reply is the count 2 in a one-element array.
            Assert.Equal(new object[] { 2 }, Sql("insert into sql_t values (?, ?), (?, ?)", 1, "x", 2, "y"));
            // The integer column comes back as text, because each row is joined into a string.
            Assert.Equal(new object[] { "1|x", "2|y" }, Sql("select a, b from sql_t order by a"));
            object salida;
            string error;
            // A misspelled keyword gives status 1 with SQLite's message, not an exception.
            Assert.Equal(1, Servidor.EjecutarSQL(new object[] { "selec 1" }, out salida, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void LeePorElProveedorMidas()
        {
            Sql("create table leer_t (a, b)");
            Sql("insert into leer_t values (1, 'uno'), (2, 'dos')");
            int filas;
            object parametros = DBNull.Value;
            // A null command text reads the whole table by name, and a count of -1 keeps every
            // row.
            var xml = (string)Servidor.AS_GetRecords("leer_t", -1, out filas, 0, null, ref parametros, ref propietario);
            Assert.Equal(2, filas);
            Assert.Contains("<b>dos</b>", xml);
            parametros = new object[] { 2 };
            xml = (string)Servidor.AS_GetRecords("leer_t", -1, out filas, 0, "select b from leer_t where a = ?", ref parametros, ref propietario);
            Assert.Equal(1, filas);
            Assert.Contains("<b>dos</b>", xml);
            Assert.Contains("leer_t", ((string)Servidor.AS_GetProviderNames()).Split(','));
            Assert.Equal("a,b", Servidor.AS_GetParams("leer_t", ref propietario));
            // Row 1 is the rowid of the first inserted row, 'uno'.
            Assert.Contains("<b>uno</b>", (string)Servidor.AS_RowRequest("leer_t", 1, 0, ref propietario));
            // count(*) comes back as a long (2L), not an int.
            Assert.Equal(2L, Servidor.AS_DataRequest("leer_t", new object[] { "select count(*) from leer_t where a > ?", 0 }));
        }

        [Fact]
        public void EscribePorElProveedorMidas()
        {
            Sql("create table escribir_t (a)");
            object parametros = 5;
            Servidor.AS_Execute("escribir_t", "insert into escribir_t values (?)", ref parametros, ref propietario);
            // After the call, Params holds the affected-row count, 1, in place of the input 5.
            Assert.Equal(1, parametros);
            int errores;
            // With no failing statement the expected result is DBNull.Value.
            Assert.Equal(DBNull.Value, Servidor.AS_ApplyUpdates("escribir_t", "insert into escribir_t values (6)", -1, out errores, ref propietario));
            // Delta is split on ';'. The first statement fails and counts as one error, and a
            // MaxErrors of -1 sets no limit, so the second statement still inserts 7.
            var mensajes = (string)Servidor.AS_ApplyUpdates("escribir_t", "insert into nada values (1); insert into escribir_t values (7)", -1, out errores, ref propietario);
            Assert.Equal(1, errores);
            Assert.Contains("nada", mensajes);
            // The stored numbers read back as strings; "order by a" gives 5, 6, 7.
            Assert.Equal(new object[] { "5", "6", "7" }, Sql("select a from escribir_t order by a"));
        }

        [Fact]
        public void BuscaLaFechaDelServidor()
        {
            // The one-minute window allows for call latency.
            Assert.InRange(Servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void LlevaLasSalidasYLasRutasDeLosProgramas()
        {
            Servidor.AsignaEmpresa(new object[] { "emp1" });
            // The row gets the user from login ("ana") and the company set just before, both held
            // in the server session.
            Servidor.ActualizarSalidas("PRG6");
            Assert.Equal(new object[] { "ana|emp1" }, Sql("select usuario, empresa from salidas where programa = 'PRG6'"));
            // The server fault is expected as a COMException with the same message.
            var ex = Assert.Throws<COMException>(() => Servidor.ActualizarSalidas(""));
            Assert.Equal("Debe indicar el código del programa", ex.Message);
            Sql("insert into programas values ('P6A', '/ruta/a')");
            object rutas;
            // A code with no row in programas yields "" in its slot. The output keeps the input
            // order.
            Servidor.BuscarPathProgramaArreglo(new object[] { "P6A", "P6X" }, "", "", "", out rutas);
            Assert.Equal(new object[] { "/ruta/a", "" }, rutas);
        }

        [Fact]
        public void GeneraRmtYLlamadaGenerica()
        {
            var primero = Servidor.GenerarRMT(new object[] { "a", 1 });
            // Ids come from last_insert_rowid, so each call returns a larger one.
            Assert.True(Servidor.GenerarRMT(new object[] { "b" }) > primero);
            object salida;
            // DBNull.Value is expected to come back as { "" }, while a real array is echoed
            // unchanged.
            Assert.Equal(0, Servidor.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
            Servidor.Generic(new object[] { "x", 3 }, out salida);
            Assert.Equal(new object[] { "x", 3 }, salida);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Servidor.Dispose();
            // Once the client is disposed, any call is expected to fail with a COMException.
            Assert.Throws<COMException>(() => Servidor.BuscarFechaServidor());
        }
    }

    public class ReconexionTests : PruebaConServidor
    {
        public ReconexionTests() : base(8752, "luis")
        {
        }

        [Fact]
        public void VuelveAConectarseEIniciarSesionAlPerderLaSesion()
        {
            // The restart drops the session. The client is expected to reconnect and log in again
            // as "luis" on its own, so the query succeeds and salidas records "luis".
            ReiniciarServidor();
            Assert.Equal(new object[] { "1" }, Sql("select 1"));
            Servidor.ActualizarSalidas("PRG8");
            Assert.Equal(new object[] { "luis" }, Sql("select usuario from salidas where programa = 'PRG8'"));
        }

        [Fact]
        public void SinSesionLlevaElMensajeAlClienteCom()
        {
            object datos;
            string error;
            // This failed login leaves no valid user. After the restart, the automatic re-login is
            // expected to fail and pass the server's message to the caller.
            Servidor.ProgramLogin(new object[] { "" }, out datos, out error);
            ReiniciarServidor();
            var ex = Assert.Throws<COMException>(() => Sql("select 1"));
            Assert.Equal("Debe indicar el usuario", ex.Message);
            ReiniciarServidor();
            // After a second restart a different message is expected, the one about inactivity.
            ex = Assert.Throws<COMException>(() => Servidor.BuscarFechaServidor());
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }
    }
}
