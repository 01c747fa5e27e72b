using System;

namespace AliExpressServer
{
    /// <summary>
    /// AliExpressServer &lt;port&gt; [shops.json] [appSecret]: the stand-in AliExpress gateway on
    /// 127.0.0.1:port; point the program's appSettings AliGatewayUri at http://127.0.0.1:port/.
    /// Enter stops it.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: AliExpressServer <port> [shops.json] [appSecret]");
                return 1;
            }
            using (var server = new AliServer(port, args.Length > 2 ? args[2] : AliServer.DefaultAppSecret))
            {
                if (args.Length > 1)
                    server.Load(args[1]);
                server.Start();
                Console.WriteLine("AliExpress stand-in listening on http://127.0.0.1:{0}/ (Enter stops it)", port);
                Console.ReadLine();
            }
            return 0;
        }
    }
}
