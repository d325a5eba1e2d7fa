// Stand-in for the Kactus application server: hosts IKFdPgeneWCF on net.tcp and starts it from the command line.
using KFdPgeneBD.ServiceReference;
using System;
using System.ServiceModel;

namespace AppServer
{
    public static class Program
    {
        public static ServiceHost Abrir(int puerto)
        {
            var host = new ServiceHost(typeof(KFdPgeneWCF));
            host.AddServiceEndpoint(typeof(IKFdPgeneWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/IKFdPgeneWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            var puerto = args.Length > 0 ? int.Parse(args[0]) : 8740;
            var host = Abrir(puerto);
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://localhost:" + puerto + "/IKFdPgeneWCF (Enter para terminar)");
            Console.ReadLine();
            host.Close();
        }
    }
}
