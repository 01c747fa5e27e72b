// EbayServer: a stand-in for the eBay trading API server and the PayPal NVP server, which can't be had.
// A small console program listening on http://127.0.0.1:<port>/. It answers, from what it holds in memory,
// the calls the eBay part makes: GetOrders, GeteBayDetails (shipping services), CompleteSale, GetSellerList, GetItem, AddFixedPriceItem,
// ReviseItem/ReviseFixedPriceItem, EndItem/EndFixedPriceItem, UploadSiteHostedPictures (XML POST, call name in
// the X-EBAY-API-CALL-NAME header or the callname query), FetchToken/GetUser, and PayPal's GetTransactionDetails
// (form POST with METHOD=...). Only the tokens it knows are accepted. Orders come from an XML file of <Order>
// elements given on its command line (or AddOrder, tests only).
//
//   EbayServer <port> <token> [orders.xml]
using System;
using System.IO;
using System.Threading;
using System.Xml.Linq;

namespace EbayServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: EbayServer <port> <token> [orders.xml]");
                return 2;
            }
            using (var server = new TradingServer(port, args[1]))
            {
                if (args.Length > 2)
                    foreach (var order in XDocument.Load(args[2]).Root.Elements())
                        server.AddOrder(order);
                server.Start();
                Console.WriteLine("EbayServer listening on http://127.0.0.1:{0}/", port);
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
