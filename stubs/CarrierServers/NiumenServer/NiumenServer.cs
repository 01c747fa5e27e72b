using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CarrierServers
{
    /// <summary>
    /// Stand-in for the Niumen carriers' server: JSON requests posted to cgi-bin/EmsData.dll?DoApp,
    /// signed with icID, TimeStamp and MD5(icID + TimeStamp + key) (RequestName EmsKindList, DoGetNo,
    /// PreInputSet, RecList, sGetLabel, EPostPdf; TimeStamp unsigned), answered with ReturnValue
    /// (negative: the system's error codes); GET cgi-bin/EmsData.dll?LabelList lists the label kinds.
    /// Labels are PDF files.
    /// </summary>
    public class NiumenServer : StandInServer
    {
        private readonly string _clientId;
        private readonly string _key;

        public readonly string[] EmsKinds = { "E邮宝", "中邮小包" };

        public readonly Dictionary<string, string> LabelKinds = new Dictionary<string, string> { { "FILE_STORE_PDF", "面单池标签" }, { "LABEL_10_10", "10*10标签" } };

        /// <summary>
        /// Orders by their number (cNo), as they were sent.
        /// </summary>
        public readonly Dictionary<string, JObject> Orders = new Dictionary<string, JObject>();

        private int _lastNumber = 100;

        public NiumenServer(string clientId, string key)
        {
            _clientId = clientId;
            _key = key;
        }

        public static void Main(string[] args)
        {
            Run(new NiumenServer(args.Length > 2 ? args[1] : "1", args.Length > 2 ? args[2] : "demo"), args);
        }

        protected override void Handle(HttpListenerContext context)
        {
            if (context.Request.Url.Query.Contains("LabelList"))
            {
                Reply(context, new JObject { { "ReturnValue", 1 }, { "RecList", new JArray(LabelKinds.Select(k => new JObject { { "iID", k.Key }, { "cName", k.Value } })) } }.ToString(), "application/json");
                return;
            }
            var request = JObject.Parse(ReadBody(context));
            string name = (string)request["RequestName"];
            if (name == "TimeStamp")
            {
                Reply(context, Result(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).Ticks / 10000).ToString(), "application/json");
                return;
            }
            int refused = Verify(request);
            JObject reply;
            if (refused < 0)
            {
                reply = Result(refused);
            }
            else
            {
                switch (name)
                {
                    case "EmsKindList":
                        reply = Result(EmsKinds.Length);
                        reply["List"] = new JArray(EmsKinds.Select(k => new JObject { { "oName", k } }));
                        break;
                    case "DoGetNo":
                        reply = EmsKinds.Contains((string)request["cEmsKind"]) ? Result(1) : Result(-14);
                        if ((int)reply["ReturnValue"] == 1)
                        {
                            reply["cNo"] = NextNumber();
                        }
                        break;
                    case "PreInputSet":
                        reply = PreInput((JArray)request["RecList"]);
                        break;
                    case "RecList":
                        var found = Orders.Values.Where(o => (string)o["cNum"] == (string)request["cqNum"] || (string)o["cNo"] == (string)request["cqNum"]).ToArray();
                        reply = Result(found.Length);
                        reply["RecList"] = new JArray(found.Select(o => new JObject { { "cNo", o["cNo"] }, { "cNum", o["cNum"] }, { "cEmsKind", o["cEmsKind"] } }));
                        break;
                    case "sGetLabel":
                    case "EPostPdf":
                        var numbers = name == "EPostPdf" ? ((string)request["cqNo"] ?? string.Empty).Split(',') : ((JArray)request["aNo"] ?? new JArray()).Select(n => (string)n).ToArray();
                        if (numbers.Length > 0 && numbers.All(Orders.ContainsKey) && (name == "EPostPdf" || LabelKinds.ContainsKey((string)request["cLabelKind"] ?? string.Empty)))
                        {
                            Reply(context, Pdf.Create(new[] { "Label " + (string)request["cLabelKind"] }.Concat(numbers.Select(n => n + " " + (string)Orders[n]["cReceiver"])).ToArray()), "application/pdf");
                            return;
                        }
                        reply = Result(-2);
                        reply["cMess"] = "记录不存在，操作失败";
                        break;
                    default:
                        reply = Result(-4);
                        break;
                }
            }
            Reply(context, reply.ToString(Formatting.None), "application/json");
        }

        /// <summary>
        /// -711 for another customer, -731 for a wrong signature
        /// </summary>
        private int Verify(JObject request)
        {
            if ((string)request["icID"] != _clientId)
            {
                return -711;
            }
            using (var md5 = MD5.Create())
            {
                string sign = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(_clientId + (string)request["TimeStamp"] + _key)).Select(b => b.ToString("x2")));
                return string.Equals(sign, (string)request["MD5"], StringComparison.OrdinalIgnoreCase) ? 0 : -731;
            }
        }

        /// <summary>
        /// Checks each record as the carrier does and keeps the good ones under their number (given
        /// one when they bring none); ErrList holds every record's outcome.
        /// </summary>
        private JObject PreInput(JArray records)
        {
            var outcomes = new JArray();
            int ok = 0;
            foreach (JObject record in records ?? new JArray())
            {
                var goods = record["GoodsList"] as JArray ?? new JArray();
                string error = null;
                if (!EmsKinds.Contains((string)record["cEmsKind"]))
                {
                    error = "快递类别不存在";
                }
                else if (string.IsNullOrWhiteSpace((string)record["cReceiver"]) || string.IsNullOrWhiteSpace((string)record["cRAddr"]))
                {
                    error = "收件人和地址不能为空";
                }
                else if (goods.Count == 0 || goods.Any(g => string.IsNullOrWhiteSpace((string)g["cxGoodsA"]) || (double?)g["fxPrice"] <= 0))
                {
                    error = "申报信息不完整";
                }
                string number = (string)record["cNo"];
                if (error == null)
                {
                    if (string.IsNullOrWhiteSpace(number))
                    {
                        record["cNo"] = number = NextNumber();
                    }
                    Orders[number] = record;
                    ok++;
                }
                outcomes.Add(new JObject { { "cNum", record["cNum"] }, { "cNo", error == null ? number : null }, { "cMess", error ?? "成功" } });
            }
            var reply = Result(outcomes.Count);
            reply["OK"] = ok;
            reply["ErrList"] = outcomes;
            return reply;
        }

        private string NextNumber()
        {
            return "NM" + (++_lastNumber).ToString("D9") + "CN";
        }

        private static JObject Result(long returnValue)
        {
            return new JObject { { "ReturnValue", returnValue } };
        }
    }
}
