// Stand-in for the licence and user web service (abo_funcs): starts the SOAP server on 127.0.0.1.
//   AboFuncsServer.exe <start data .xml> [port]
// It runs until Enter is pressed or the process is ended.
using System;
using System.Threading;

namespace AboFuncsServer
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: AboFuncsServer <start data .xml> [port]");
                return 2;
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 8731;
            using (var server = new Server(StartData.Load(args[0]), port))
            {
                server.Start();
                Console.WriteLine("listening on " + server.Url);
                if (Console.IsInputRedirected)
                    Thread.Sleep(Timeout.Infinite);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
