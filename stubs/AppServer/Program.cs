// Stand-in for the application server, which can't be had here: it hosts IKGnDniveWCF until
// it is stopped. Start: AppServer.exe PORT
using System;
using System.ServiceModel;
using System.Threading;

namespace AppServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            ServiceHost host = ServidorAplicacion.CrearHost(int.Parse(args[0]));
            host.Open();
            Console.WriteLine("AppServer escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
