// DHGateServer: a stand-in for the DHGate open platform, which can't be had.
// A small console program listening on http://127.0.0.1:<port>/ that answers the calls the DHGate
// jobs make: the OAuth token service (/dop/oauth2/access_token: authorization_code and
// refresh_token grants) and the dop router (/dop/router, GET or form POST, "method" and "v" naming
// the call): dh.user.seller.get, dh.order.list.get (2.0), dh.order.get (2.0), dh.order.product.get
// (1.0), dh.order.delivery.save, dh.base.countrys.get, dh.base.measures.get, dh.shipping.typelist,
// and the online logistics: dh.online.channel.list, dh.online.order.place, dh.online.order.get,
// dh.online.label.get (the labels, one-page PDFs, at /dop/label/<tracking number>.pdf).
// It answers from what it holds in memory: sellers registered on its command line
// (supplierId:authorizationCode) or by a test, and the orders it is given.
//
//   DHGateServer <port> [supplierId:authorizationCode ...]
using System;
using System.Threading;

namespace DHGateServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: DHGateServer <port> [supplierId:authorizationCode ...]");
                return 2;
            }
            using (var server = new DHGateServer(port))
            {
                for (int i = 1; i < args.Length; i++)
                {
                    var pair = args[i].Split(new[] { ':' }, 2);
                    server.AddSeller(pair[0], pair.Length > 1 ? pair[1] : null);
                }
                server.Start();
                Console.WriteLine("DHGateServer listening on http://127.0.0.1:{0}/", port);
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
