using Newtonsoft.Json.Linq;
using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Text;

namespace JSON.GTA.Logistics.Dordara
{
    /// <summary>
    /// Dordara's account (client id and token, Logistics/Config/Dordara.config) and its JSON service.
    /// The service address is the setting DordaraServiceUri; the code names no host of its own.
    /// </summary>
    static class Helper
    {
        public static string ServiceUri
        {
            get
            {
                var uri = ConfigurationManager.AppSettings["DordaraServiceUri"];
                if (string.IsNullOrWhiteSpace(uri)) { throw new NotFoundServiceException(); }
                return uri.EndsWith("/") ? uri : uri + "/";
            }
        }

        public static string[] GetClientAccount()
        {
            return LogisticsClientHelper.Read(LogisticsCompany.Dordara);
        }

        /// <summary>
        /// True when an account is saved, else asks for one.
        /// </summary>
        public static bool ValidationLogin()
        {
            var account = GetClientAccount();
            if (account != null && account.Length == 2 && account.All(a => !string.IsNullOrWhiteSpace(a)))
            {
                return true;
            }
            return InputClientAccount.ShowWindow();
        }

        /// <summary>
        /// Posts {"clientId","token", ...data} to the named service; a reply whose "success" is not true
        /// throws its "message" (an unknown account as UnlicensedException).
        /// </summary>
        public static JObject Post(string[] account, string service, JObject data)
        {
            data = data ?? new JObject();
            data["clientId"] = account[0];
            data["token"] = account[1];
            string result;
            using (var client = new WebClient())
            {
                client.Headers.Add("Content-Type", "application/json");
                try
                {
                    result = Encoding.UTF8.GetString(client.UploadData(ServiceUri + service, "POST", Encoding.UTF8.GetBytes(data.ToString())));
                }
                catch
                {
                    throw new NotFoundServiceException();
                }
            }
            var reply = JObject.Parse(result);
            if (reply.Value<bool>("success")) { return reply; }
            if (reply.Value<int>("code") == 401) { throw new UnlicensedException(reply.Value<string>("message")); }
            throw new Exception(reply.Value<string>("message"));
        }

        /// <summary>
        /// The carrier's services (ServCode): name and code.
        /// </summary>
        public static MyTypes[] GetServices(string[] account)
        {
            return Post(account, "api/services", null)["data"].Select(s => new MyTypes(s.Value<string>("name"), s.Value<string>("code"))).ToArray();
        }

        /// <summary>
        /// Checks one order and sends it; the waybill number goes back to the source order.
        /// </summary>
        public static bool Submit(string[] account, DordaraOrder order)
        {
            if (order.IsSubmitted) { return true; }
            var error = order.ServCode == null ? Properties.Resources.ServCodeNotNull
                : string.IsNullOrWhiteSpace(order.CName) ? Properties.Resources.ReceiverNotNull
                : order.ContainProduct == null ? null
                : order.ContainProduct.Select(p => p.Error).FirstOrDefault(e => !string.IsNullOrEmpty(e));
            if (!string.IsNullOrEmpty(error))
            {
                order.ErrorMessage = error;
                return false;
            }
            var data = new JObject
            {
                { "haswbno", order.HaswbNo }, { "servcode", order.ServCode.Value }, { "cname", order.CName }, { "ctel", order.CTel },
                { "phone", order.Phone }, { "caddress1", order.Caddress1 }, { "city", order.City }, { "cstate", order.Cstate },
                { "ccode", order.Ccode }, { "country", order.Country == null ? null : order.Country.Code }, { "wt", order.Wt },
                { "name1", order.Name1 }, { "namecn", order.NameCn }, { "svalue", order.SValue }, { "webpage", order.WebPage.Value },
                { "isreturn", order.IsRetrun.Value }, { "remark", order.Remark },
                { "items", new JArray((order.ContainProduct ?? new System.Collections.ObjectModel.ObservableCollection<OrderProduct>()).Select(p => new JObject {
                    { "name", p.CustomsTitleEn }, { "namecn", p.CustomsTitleCn }, { "value", p.DeclareValue }, { "quantity", p.Quantity } })) }
            };
            try
            {
                var reply = Post(account, "api/orders", data);
                order.Source.NewLogistics = new LogisticsResult2(reply["data"].Value<string>("waybillNo"), order.ServCode.Name, order.SValue, order.Wt, order.HaswbNo);
                order.ErrorMessage = null;
                order.IsSubmitted = true;
                return true;
            }
            catch (Exception ex)
            {
                order.ErrorMessage = ex.Message;
                return false;
            }
        }
    
        /// <summary>
        /// The labels of the given waybill numbers, as one PDF.
        /// </summary>
        public static byte[] GetLabels(string[] account, string[] numbers)
        {
            var reply = Post(account, "api/labels", new JObject { { "numbers", new JArray(numbers) } });
            return Convert.FromBase64String(reply.Value<string>("data"));
        }
    }
}
