using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KGnDniveBD.Tests
{
    public class KGnDniveTests : IDisposable
    {
        private readonly int puerto;
        private ServiceHost host;
        private readonly KGnDnive cliente = new KGnDnive();

        public KGnDniveTests()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorAplicacion.CrearHost(puerto);
            host.Open();
            cliente.Set_Appserver("127.0.0.1", puerto.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        private object[] Login(string clave = "secreto")
        {
            object datos;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "admin", clave }, out datos, out error));
            return (object[])datos;
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuarioYEmpresa()
        {
            Assert.Equal(new object[] { "admin", "001" }, Login());
        }

        [Fact]
        public void AS_GetProviderNames_DevuelveTablas()
        {
            Login();
            Assert.Equal("programas,rmt,salidas,usuarios", cliente.AS_GetProviderNames());
        }
    }
}
