// WishServer: a stand-in for the Wish merchant server, which can't be had.
// A small console program listening on http://127.0.0.1:<port>/ that answers the calls the Wish
// jobs make: OAuth (authorization-code exchange, refresh, token test), v3 orders (get, bulk
// download job and its file, shipping carriers, ship/update tracking), v3 products (get, create,
// update, add variation, bulk download job, categories, attributes), v3 merchant settings
// (warehouses, shipping countries, currency) and the v2 tickets. It answers from what it holds in
// memory: merchants registered on its command line (merchantId:authorizationCode) or by a test,
// and the orders, products and tickets it is given or that the calls create.
//
//   WishServer <port> [merchantId:authorizationCode ...]
using System;
using System.Threading;

namespace WishServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: WishServer <port> [merchantId:authorizationCode ...]");
                return 2;
            }
            using (var server = new WishServer(port))
            {
                for (int i = 1; i < args.Length; i++)
                {
                    var pair = args[i].Split(new[] { ':' }, 2);
                    server.AddMerchant(pair[0], pair.Length > 1 ? pair[1] : null);
                }
                server.Start();
                Console.WriteLine("WishServer listening on http://127.0.0.1:{0}/", port);
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
