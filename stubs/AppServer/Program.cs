// Stand-in for the application server: hosts AppServerService on the port given as argument
// until it is stopped.
namespace AppServer
{
    using System;
    using System.Threading;

    class Program
    {
        static void Main(string[] args)
        {
            AppServerService.Abrir(args[0]);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + args[0] + "/IAppServerService");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
