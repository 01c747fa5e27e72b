// GtaApiServer: a stand-in for the program's own API server, which can't be had.
// It is a small console program: it listens on http://127.0.0.1:<port>/ and answers every call that
// JSON.GTA.ApiClient's clients make (POST api/<Service>/<Method> with a JSON object of named
// arguments, reply {"Code":0,"Message":null,"Data":...}). It keeps what it is sent in memory, per
// member, and answers from what it holds. Sign-in accepts only the accounts registered with it
// (on its command line or through Login/Register). Licences, module purchases and shop purchases
// stay unlicensed/unpaid unless a caller sets them through the Admin service (tests only).
//
//   GtaApiServer <port> [account:password ...]
using System;
using System.Threading;

namespace GtaApiServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: GtaApiServer <port> [account:password ...]");
                return 2;
            }
            using (var server = new ApiServer(port))
            {
                for (int i = 1; i < args.Length; i++)
                {
                    var pair = args[i].Split(new[] { ':' }, 2);
                    server.RegisterAccount(pair[0], pair.Length > 1 ? pair[1] : string.Empty);
                }
                server.Start();
                Console.WriteLine("GtaApiServer listening on http://127.0.0.1:{0}/", port);
                new ManualResetEvent(false).WaitOne();
            }
            return 0;
        }
    }
}
