// Part of GtaApiServer, the stand-in for the program's own API server, which can't be had (see Program.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GtaApiServer
{
    /// <summary>
    /// An error answered to the client as {"Code":code,"Message":message}.
    /// </summary>
    public class ApiError : Exception
    {
        public ApiError(int code, string message)
            : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    /// <summary>
    /// The signed-in caller of one request: its account and the tables of its main account.
    /// </summary>
    public class Session
    {
        public JObject Account;
        public int MemberId;
        public Dictionary<string, List<JObject>> Tables;

        public List<JObject> Table(string name)
        {
            List<JObject> table;
            if (!Tables.TryGetValue(name, out table))
                Tables[name] = table = new List<JObject>();
            return table;
        }
    }

    /// <summary>
    /// HttpListener on 127.0.0.1 that dispatches api/{Service}/{Method} to the route table (Routes.cs).
    /// </summary>
    public sealed partial class ApiServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Func<Session, JObject, JToken>> _routes = new Dictionary<string, Func<Session, JObject, JToken>>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _public = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly object _sync = new object();
        private readonly Dictionary<string, List<JObject>> _global = new Dictionary<string, List<JObject>>();
        private readonly Dictionary<int, Dictionary<string, List<JObject>>> _members = new Dictionary<int, Dictionary<string, List<JObject>>>();
        private readonly Dictionary<string, JObject> _tokens = new Dictionary<string, JObject>();
        private long _nextId;

        public ApiServer(int port)
        {
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            AddRoutes();
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "GtaApiServer" }.Start();
        }

        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }

        /// <summary>
        /// Registers an account whose password is given in plain text.
        /// </summary>
        public JObject RegisterAccount(string account, string password)
        {
            lock (_sync)
            {
                return AddAccount(account, Md5(password), 0);
            }
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            int status = 200;
            JObject reply;
            try
            {
                var path = context.Request.Url.AbsolutePath.Trim('/');
                if (!path.StartsWith("api/", StringComparison.OrdinalIgnoreCase))
                    throw new ApiError(404, "没有这个接口：" + path);
                var key = path.Substring(4);
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var args = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                Func<Session, JObject, JToken> route;
                if (!_routes.TryGetValue(key, out route))
                    throw new ApiError(404, "没有这个接口：" + key);
                JToken data;
                lock (_sync)
                {
                    var session = _public.Contains(key) ? null : Authenticate(context.Request.Headers["Token"]);
                    data = route(session, args);
                }
                reply = new JObject { ["Code"] = 0, ["Message"] = null, ["Data"] = data == null ? JValue.CreateNull() : data.DeepClone() };
            }
            catch (ApiError ex)
            {
                reply = new JObject { ["Code"] = ex.Code, ["Message"] = ex.Message };
            }
            catch (Exception ex)
            {
                status = 500;
                reply = new JObject { ["Code"] = 500, ["Message"] = ex.Message };
            }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(reply.ToString(Formatting.None));
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
            }
        }

        private Session Authenticate(string token)
        {
            JObject account;
            if (string.IsNullOrEmpty(token) || !_tokens.TryGetValue(token, out account))
                throw new ApiError(401, "未登录或登录已失效，请重新登录");
            return SessionOf(account);
        }

        private Session SessionOf(JObject account)
        {
            var memberId = MainId(account);
            Dictionary<string, List<JObject>> tables;
            if (!_members.TryGetValue(memberId, out tables))
                _members[memberId] = tables = new Dictionary<string, List<JObject>>();
            return new Session { Account = account, MemberId = memberId, Tables = tables };
        }

        private static int MainId(JObject account)
        {
            var parentId = (int)account["ParentId"];
            return parentId > 0 ? parentId : (int)account["Id"];
        }

        private List<JObject> Global(string name)
        {
            List<JObject> table;
            if (!_global.TryGetValue(name, out table))
                _global[name] = table = new List<JObject>();
            return table;
        }

        private long NextId()
        {
            return ++_nextId;
        }

        private JObject AddAccount(string account, string passwordMd5, int parentId)
        {
            if (string.IsNullOrWhiteSpace(account))
                throw new ApiError(1, "账号不能为空");
            if (FindAccount(account) != null)
                throw new ApiError(1, "账号已存在：" + account);
            var item = new JObject
            {
                ["Id"] = (int)NextId(),
                ["ParentId"] = parentId,
                ["Account"] = account,
                ["Password"] = passwordMd5,
                ["IsEnable"] = true,
                ["IsEnableShare"] = false,
            };
            Global("accounts").Add(item);
            return item;
        }

        private JObject FindAccount(string account)
        {
            return Global("accounts").FirstOrDefault(a => string.Equals((string)a["Account"], account, StringComparison.OrdinalIgnoreCase));
        }

        internal static string Md5(string text)
        {
            using (var md5 = MD5.Create())
            {
                var builder = new StringBuilder();
                foreach (var b in md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty)))
                    builder.Append(b.ToString("x2"));
                return builder.ToString();
            }
        }
    }
}
