// Hace la parte del cliente Delphi que carga KFdPgene por COM: conecta, inicia sesión, escribe y lee una tabla.
using KFdPgeneBD;
using System;

namespace Cliente
{
    static class Program
    {
        /// <summary>
        /// Expects three arguments: server host, port and user name; with fewer, indexing args
        /// throws before any connection is made.
        /// </summary>
        static int Main(string[] args)
        {
            var servidor = new KFdPgene();
            servidor.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // A return of 1 means the login failed, so the server's message is printed and the
            // process exits with 1.
            if (servidor.ProgramLogin(new object[] { args[2] }, out datos, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            // The status and error of these two calls are not checked; "if not exists" lets the
            // program run again against the same server without the create failing.
            servidor.EjecutarSQL(new object[] { "create table if not exists ejemplo (nombre, cargo)" }, out datos, out error);
            servidor.EjecutarSQL(new object[] { "insert into ejemplo values (?, ?), (?, ?)", "Ana", "Gerente", "Luis", "Analista" }, out datos, out error);
            int filas;
            object parametros = DBNull.Value, propietario = null;
            Console.WriteLine(servidor.AS_GetRecords("ejemplo", -1, out filas, 0, "", ref parametros, ref propietario));
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            servidor.Dispose();
            return 0;
        }
    }
}
