/*
 * Logs in to the application server through KGnDnive with the host, port, user and password given
 * on the command line, then prints the server date, the provider names, the rows of programas and
 * the result of one parameterized query. A failed login prints the returned text and ends with
 * exit code 1; otherwise the program ends with 0.
 */
using System;
using System.Linq;
using KGnDniveBD;

namespace Client
{
    /// <summary>
    /// Plays the COM client's part. Start: Client.exe HOST PORT USUARIO CLAVE
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // There is no COM here: new stands for CreateObject("KGnDniveBD.KGnDnive").
            KGnDnive servidor = new KGnDnive();
            servidor.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // A result of 1 means the login failed, and error then holds the text to show.
            if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
            {
                Console.WriteLine(error);
                return 1;
            }
            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            Console.WriteLine("Proveedores: " + servidor.AS_GetProviderNames());
            int registros;
            object parametros = DBNull.Value;
            object owner = null;
            object filas = servidor.AS_GetRecords("programas", -1, out registros, 0, "", ref parametros, ref owner);
            Console.WriteLine("programas (" + registros + "):");
            Imprimir(filas);
            // The user name from the command line binds to @p0; the query's rows replace the
            // programas rows in filas.
            servidor.EjecutarSQL(new object[] { "SELECT usuario, empresa FROM usuarios WHERE usuario = @p0", args[2] }, out filas, out error);
            Console.WriteLine("EjecutarSQL:");
            Imprimir(filas);
            servidor.Dispose();
            return 0;
        }

        private static void Imprimir(object filas)
        {
            // Each row comes as an object[] inside the outer object[], and a null value prints as
            // NULL.
            foreach (object[] fila in (object[])filas)
                Console.WriteLine("  " + string.Join(" | ", fila.Select(v => v ?? "NULL")));
        }
    }
}
