/*
 * Each test starts its own host on a free loopback port and points a fresh KGnDnive at it; Dispose
 * tears that host down. Most tests call Login first, because the server refuses every call except
 * ProgramLogin on a session without a user. The Login and Sql helpers assert success, so a test
 * only checks results. Together the tests pin down the wire conventions: DBNull.Value going out,
 * null coming back, server faults surfacing as COMException, and the client logging in again after
 * the host restarts.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KGnDniveBD.Tests
{
    /// <summary>
    /// Goes through KGnDnive as the COM client does, against the stand-in application server
    /// hosted in this process on a loopback port. The stand-in's database lives as long as the
    /// process, so each test uses values of its own.
    /// </summary>
    public class KGnDniveTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own client
        /// and host.
        /// </summary>
        private readonly KGnDnive cliente = new KGnDnive();

        public KGnDniveTests()
        {
            // Port 0 makes the system choose a free port; the listener is stopped at once so the
            // host can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            // CrearHost keeps its SQLite connection in a static field, so only the first host in
            // the process loads datos.sql and later hosts see the rows earlier tests wrote.
            host = ServidorAplicacion.CrearHost(puerto);
            host.Open();
            cliente.Set_Appserver("127.0.0.1", puerto.ToString());
        }

        public void Dispose()
        {
            // Abort drops open sessions at once instead of waiting for them; after Reconexion it
            // aborts the latest host.
            host.Abort();
        }

        private object[] Login()
        {
            object datos;
            string error;
            // Succeeds only if usuarios holds admin with clave secreto; a 0 result and an empty
            // error mean the session now has a user.
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "admin", "secreto" }, out datos, out error));
            Assert.Equal("", error);
            // datos is the user's row from usuarios: usuario, then empresa.
            return (object[])datos;
        }

        private object[] Sql(params object[] datos)
        {
            object filas;
            string error;
            // The SQL text goes first and its @p0, @p1, ... values after it; filas is an object[]
            // of object[] rows.
            Assert.Equal(0, cliente.EjecutarSQL(datos, out filas, out error));
            return (object[])filas;
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuarioYEmpresa()
        {
            Assert.Equal(new object[] { "admin", "001" }, Login());
        }

        [Fact]
        public void ProgramLogin_ClaveErrada_Devuelve1YElTexto()
        {
            object datos;
            string error;
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "admin", "otra" }, out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);
            // A failed login still fills datos, with an empty array.
            Assert.Empty((object[])datos);
        }

        [Fact]
        public void LlamadaSinLogin_DaCOMExceptionConElTextoDelServidor()
        {
            // This session never logged in, so the server's session check raises a fault, and its
            // text becomes the exception message.
            COMException ex = Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
            Assert.Equal("Sesión no iniciada", ex.Message);
        }

        [Fact]
        public void LecturasMidas()
        {
            Login();
            // The table names come back as one comma-separated string, sorted by name.
            Assert.Equal("programas,rmt,salidas,usuarios", cliente.AS_GetProviderNames());
            object owner = null;
            // AS_GetParams gives the table's column names in column order.
            Assert.Equal(new object[] { "codigo", "ruta" }, (object[])cliente.AS_GetParams("programas", ref owner));

            int recs;
            object parametros = new object[] { "CON01" };
            // With a CommandText the server runs that text instead of SELECT *, binding parametros
            // as @p0; a Count of -1 keeps every row.
            object filas = cliente.AS_GetRecords("programas", -1, out recs, 0, "SELECT * FROM programas WHERE codigo = @p0", ref parametros, ref owner);
            Assert.Equal(new object[] { new object[] { "CON01", "contabilidad/balance.exe" } }, (object[])filas);
            Assert.Equal(1, recs);
            // Params comes back from the call unchanged.
            Assert.Equal(new object[] { "CON01" }, (object[])parametros);
            parametros = DBNull.Value;
            // Count 1 keeps only the first row, and recs counts the rows returned, not the rows in
            // the table.
            Assert.Single((object[])cliente.AS_GetRecords("programas", 1, out recs, 0, null, ref parametros, ref owner));
            Assert.Equal(1, recs);

            // The row is looked up by its first column, codigo, using the first element of Row.
            Assert.Equal(new object[] { "NOM01", "nomina/liquidacion.exe" }, (object[])cliente.AS_RowRequest("programas", new object[] { "NOM01" }, 0, ref owner));
            // AS_DataRequest returns Data as it was sent.
            Assert.Equal(new object[] { 1, "a" }, (object[])cliente.AS_DataRequest("programas", new object[] { 1, "a" }));
        }

        [Fact]
        public void DBNull_ViajaComoArregloConCadenaVacia()
        {
            Login();
            // Both operations echo their input, so the result shows what DBNull.Value became on
            // the way out; Generic's 1 is that array's length.
            Assert.Equal(new object[] { "" }, (object[])cliente.AS_DataRequest("programas", DBNull.Value));
            object salida;
            Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
        }

        [Fact]
        public void EscriturasMidas()
        {
            Login();
            int errores;
            object owner = null;
            object delta = new object[] { new object[] { "VEN01", "ventas/pedidos.exe" } };
            // With no failed rows the server returns null, which reaches the caller as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("programas", delta, 0, out errores, ref owner));
            Assert.Equal(0, errores);
            object parametros = new object[] { "ventas/facturas.exe", "VEN01" };
            // ruta binds to @p0 and codigo to @p1, in the order of parametros.
            cliente.AS_Execute("programas", "UPDATE programas SET ruta = @p0 WHERE codigo = @p1", ref parametros, ref owner);
            Assert.Equal(new object[] { "ventas/facturas.exe" }, (object[])Sql("SELECT ruta FROM programas WHERE codigo = @p0", "VEN01")[0]);

            // programas has two columns, so SQLite rejects a row with three values; the error is
            // counted and its message returned in a one-element array.
            delta = new object[] { new object[] { "X", "Y", "Z" } };
            object resultado = cliente.AS_ApplyUpdates("programas", delta, 0, out errores, ref owner);
            Assert.Equal(1, errores);
            Assert.Single((object[])resultado);
        }

        [Fact]
        public void Generic_DevuelveLoEnviado()
        {
            Login();
            object salida;
            // Generic returns the number of values sent and echoes them.
            Assert.Equal(2, cliente.Generic(new object[] { "a", 7 }, out salida));
            Assert.Equal(new object[] { "a", 7 }, (object[])salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            Login();
            // Client and server run in the same process, so the server's clock is this one; the
            // one-minute window allows for call time.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_RegistraLaSalidaDelUsuario()
        {
            Login();
            cliente.ActualizarSalidas("SAL01");
            // The salidas row records the program code, the logged-in user and the time of the
            // call.
            Assert.Equal(new object[] { "admin" }, (object[])Sql("SELECT usuario FROM salidas WHERE programa = @p0", "SAL01")[0]);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLasRutas()
        {
            Login();
            object rutas;
            cliente.BuscarPathProgramaArreglo(new object[] { "NOM01", "NOEXISTE" }, "", "A", "admin", out rutas);
            // An unknown code gives "" instead of null, so each path stays at the same index as
            // its code.
            Assert.Equal(new object[] { "nomina/liquidacion.exe", "" }, (object[])rutas);
        }

        [Fact]
        public void GenerarRMT_InsertaCadaValor()
        {
            Login();
            Assert.Equal(2, cliente.GenerarRMT(new object[] { "rmt-a", "rmt-b" }));
            // Each value becomes one rmt row for the session's user; the LIKE keeps rows from
            // other tests out of the count.
            Assert.Equal(2, Sql("SELECT valor FROM rmt WHERE valor LIKE 'rmt-%' AND usuario = 'admin'").Length);
        }

        [Fact]
        public void ArgumentoNoArreglo_DaCOMExceptionConInvalidCast()
        {
            Login();
            // A plain string where an array is expected comes back as a COMException whose message
            // starts with the .NET exception's type name.
            COMException ex = Assert.Throws<COMException>(() => cliente.GenerarRMT("rmt-c"));
            Assert.StartsWith("System.InvalidCastException", ex.Message);
        }

        [Fact]
        public void AsignaEmpresa_CambiaLaEmpresaDelUsuario()
        {
            Login();
            cliente.AsignaEmpresa(new object[] { "002" });
            Assert.Equal(new object[] { "002" }, (object[])Sql("SELECT empresa FROM usuarios WHERE usuario = 'admin'")[0]);
            // Puts 001 back, because the database is shared and
            // ProgramLogin_DevuelveUsuarioYEmpresa expects 001 whatever order the tests run in.
            cliente.AsignaEmpresa(new object[] { "001" });
        }

        [Fact]
        public void EjecutarSQL_DevuelveFilasOElError()
        {
            Login();
            // @p0 is 2, so 2 + 1 gives SQLite integer 3, which comes back as the long 3L; @p1 is
            // null and comes back as null.
            Assert.Equal(new object[] { new object[] { 3L, null } }, Sql("SELECT @p0 + 1, @p1", 2, null));
            object filas;
            string error;
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT * FROM noexiste" }, out filas, out error));
            // A query that fails returns 1, and the SQLite message in error names the missing
            // table.
            Assert.Contains("noexiste", error);
        }

        [Fact]
        public void Reconexion_ReenviaElUltimoLogin()
        {
            Login();
            // The new host has no session for this client, and its instance has no user, so the
            // next call succeeds only if the client reconnects and sends the admin login again.
            host.Abort();
            host = ServidorAplicacion.CrearHost(puerto);
            host.Open();
            int recs;
            object owner = null;
            object parametros = DBNull.Value;
            Assert.Equal(2, ((object[])cliente.AS_GetRecords("programas", 2, out recs, 0, "", ref parametros, ref owner)).Length);

            host.Abort();
            host = ServidorAplicacion.CrearHost(puerto);
            host.Open();
            // A second restart checks that EjecutarSQL, with its out parameters, reconnects the
            // same way.
            Assert.Equal(new object[] { "admin" }, (object[])Sql("SELECT usuario FROM usuarios")[0]);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login();
            // Any call after Dispose reaches the caller as a COMException.
            cliente.Dispose();
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        }
    }
}
