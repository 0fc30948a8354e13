// Stand-in for the application server, which can't be had here: a plain IKGnDniveWCF service
// over one in-memory SQLite database created from datos.sql. One instance per session holds
// the session's user.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using KactusDiscovery;
using KGnDniveBD.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    // Mono's WCF sends a FaultException's text only when exception details are included.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKGnDniveWCF
    {
        private static SqliteConnection conexion;
        private string usuario;

        public static ServiceHost CrearHost(int puerto)
        {
            if (conexion == null)
            {
                conexion = new SqliteConnection("Data Source=:memory:");
                conexion.Open();
                Consultar(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "datos.sql")));
            }
            ServiceHost host = new ServiceHost(typeof(ServidorAplicacion));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKGnDniveWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + puerto + "/IKGnDniveWCF");
            KnownTypesOperationBehavior.Aplicar(endpoint);
            return host;
        }

        /// <summary>
        /// Runs sql with args as @p0, @p1, ... and returns the rows it reads, NULLs as null. Rows
        /// go on the wire as an object[] (ToArray&lt;object&gt;): an object[][] fails to serialize.
        /// </summary>
        private static List<object[]> Consultar(string sql, params object[] args)
        {
            lock (conexion)
            {
                using (SqliteCommand comando = new SqliteCommand(sql, conexion))
                {
                    for (int i = 0; args != null && i < args.Length; i++)
                        comando.Parameters.AddWithValue("@p" + i, args[i]);
                    List<object[]> filas = new List<object[]>();
                    using (SqliteDataReader lector = comando.ExecuteReader())
                    {
                        while (lector.Read())
                        {
                            object[] fila = new object[lector.FieldCount];
                            lector.GetValues(fila);
                            filas.Add(fila.Select(v => v is DBNull ? null : v).ToArray());
                        }
                    }
                    return filas;
                }
            }
        }

        private static string Identificador(string nombre)
        {
            return "\"" + nombre.Replace("\"", "\"\"") + "\"";
        }

        private void Validar()
        {
            if (usuario == null)
                throw new FaultException("Sesión no iniciada");
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Validar();
            List<string> errores = new List<string>();
            foreach (object[] fila in (object[])Delta)
            {
                try
                {
                    string valores = string.Join(", ", fila.Select((v, i) => "@p" + i));
                    Consultar("INSERT OR REPLACE INTO " + Identificador(ProviderName) + " VALUES (" + valores + ")", fila);
                }
                catch (SqliteException ex)
                {
                    errores.Add(ex.Message);
                }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : errores.ToArray<object>();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Validar();
            List<object[]> filas = Consultar(CommandText == "" ? "SELECT * FROM " + Identificador(ProviderName) : CommandText, Params);
            if (Count != -1)
                filas = filas.Take(Count).ToList();
            RecsOut = filas.Count;
            return filas.ToArray<object>();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Validar();
            return Data;
        }

        /// <summary>
        /// The contract gives this operation no known types, so the names travel as one string,
        /// separated by commas.
        /// </summary>
        public object AS_GetProviderNames()
        {
            Validar();
            return string.Join(",", Consultar("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name").Select(f => f[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Validar();
            return Consultar("SELECT name FROM pragma_table_info(@p0)", ProviderName).Select(f => f[0]).ToArray();
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            object columna = ((object[])AS_GetParams(ProviderName, ref OwnerData))[0];
            return Consultar("SELECT * FROM " + Identificador(ProviderName) + " WHERE " + Identificador((string)columna) + " = @p0", ((object[])Row)[0]).FirstOrDefault();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Validar();
            Consultar(CommandText, Params as object[]);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            List<object[]> filas = Consultar("SELECT usuario, empresa FROM usuarios WHERE usuario = @p0 AND clave = @p1", pDataIN[0], pDataIN[1]);
            if (filas.Count == 0)
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            usuario = (string)filas[0][0];
            pDataOUT = filas[0];
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Validar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Validar();
            Consultar("INSERT INTO salidas VALUES (@p0, @p1, @p2)", pStCodProg, usuario, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = pArrPrograma.Select(codigo => Consultar("SELECT ruta FROM programas WHERE codigo = @p0", codigo)
                .Select(f => f[0]).FirstOrDefault() ?? "").ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Validar();
            foreach (object valor in pDataIN)
                Consultar("INSERT INTO rmt VALUES (@p0, @p1)", valor, usuario);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Validar();
            Consultar("UPDATE usuarios SET empresa = @p0 WHERE usuario = @p1", pDataIN[0], usuario);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Validar();
            try
            {
                pDataOUT = Consultar((string)pDataIN[0], pDataIN.Skip(1).ToArray()).ToArray<object>();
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
    }
}
