// MagentoServer: a stand-in for a Magento shop's SOAP v2 API (index.php/api/v2_soap/index/), which
// can't be had. A small console program listening on http://127.0.0.1:<port>/ that answers the SOAP
// 1.1 calls the Magento jobs make (namespace urn:Magento, document/literal): login, the catalog
// (category tree, product list/info/create/update/delete, attribute sets, stores), sales orders
// (list, info, hold, unhold, cancel, addComment), invoices, shipments and their tracks, credit memos,
// customer groups and the directory lists. It answers from what it holds in memory: the API users
// on its command line (user:apiKey) or a test's, and the products and orders it is given or that the
// calls create.
//
//   MagentoServer <port> [user:apiKey ...]
using System;
using System.Threading;

namespace MagentoServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: MagentoServer <port> [user:apiKey ...]");
                return 2;
            }
            using (var server = new MagentoServer(port))
            {
                for (int i = 1; i < args.Length; i++)
                {
                    var pair = args[i].Split(new[] { ':' }, 2);
                    server.AddUser(pair[0], pair.Length > 1 ? pair[1] : string.Empty);
                }
                server.Start();
                Console.WriteLine("MagentoServer listening on {0}", server.ShopUri);
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
