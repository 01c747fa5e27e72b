/*
 * Talks to the logistics server chosen by the static Company field, and builds order data for it.
 * ServerUrl and PrintUrl map that company to a base address. BuildUri and DowmloadResponse turn an
 * address and parameters into a POSTed request, and CreateUrl or GetResult parse the JSON reply,
 * accepting it only when it has an "ack" key. GetPostData turns an order, its product lines, an
 * account and an optional sender address into a JSON order body, reading an upload flag from
 * IsUpload.txt. Account records are flat lists of strings: GetAccounts groups and deduplicates
 * them, WriteAccounts rewrites them six lines per account with one marked open, and
 * GetPrintLableUrl signs a label link with the open account's key. Company must be set before any
 * of these run, since each lookup branches on it.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.Qy6
{
    /// <summary>
    /// Static-only class; its fields are shared by every caller, so changing Company switches
    /// server, print host, config file and stored accounts for all later calls.
    /// </summary>
    class Helper
    {
        /// <summary>
        /// Base address of the current Company's server; every case ends with a slash, so a
        /// relative page name can be appended directly. A Company value with no case here throws an
        /// exception that carries the company's display name, so a new enum member needs a case
        /// here and in PrintUrl.
        /// </summary>
        public static string ServerUrl
        {
            get
            {
                switch (Helper.Company)
                {
                    case LogisticsCompany.QingYangQY5:
                        return @"http://www.carrier01.example:8082/";
                    case LogisticsCompany.QingYangDey: return @"http://203.0.113.2:8082/";
                    case LogisticsCompany.LiangYaoHQC: return @"http://203.0.113.3:8082/";
                    case LogisticsCompany.AiyilueYMYT: return @"http://www.carrier04.example:8082/";
                    case LogisticsCompany.QingYangGTI: return @"http://www.carrier05.example:8082/";
                    case LogisticsCompany.QingYangQQWL: return @"http://www.carrier06.example:8082/";
                    case LogisticsCompany.QingYangYUXING: return @"http://203.0.113.7:8082/";
                    case LogisticsCompany.QingYangYLHJJ: return @"http://203.0.113.8:8082/";
                    case LogisticsCompany.QingYangYHGJWL: return @"http://www.carrier09.example:8082/";
                    case LogisticsCompany.QingYangTAIJIN: return @"http://203.0.113.10:8082/";
                    case LogisticsCompany.QingYangYouTu: return @"http://203.0.113.11:20001/pos-web/";
                    case LogisticsCompany.QingYangEast: return @"http://203.0.113.12:8082/";
                    case LogisticsCompany.QingYangEasyLink: return @"http://203.0.113.13:8082/";
                    case LogisticsCompany.QingYangCSD: return @"http://203.0.113.14:8082/";
                    case LogisticsCompany.QingYangHe: return @"http://203.0.113.15:8082/";
                    case LogisticsCompany.QingYangShenlong: return @"http://203.0.113.16:8082/";
                    case LogisticsCompany.QingYangUnion: return @"http://203.0.113.17:8082/";
                    case LogisticsCompany.QingyangYinong: return @"http://203.0.113.18:8082/";
                    case LogisticsCompany.QingYangZJRB: return @"http://203.0.113.19:8082/";
                    case LogisticsCompany.QingYangZL: return @"http://203.0.113.20:8082/";
                    case LogisticsCompany.QingYangQiyun: return @"http://203.0.113.21:8082/";
                    case LogisticsCompany.QingYangYuanda: return @"http://www.carrier22.example:8082/";
                    case LogisticsCompany.PuJingHuiTong: return @"http://www.carrier23.example:8082/";
                    case LogisticsCompany.QingYangZLDZ: return @"http://www.carrier24.example:8082/";
                    case LogisticsCompany.QingYangTHQL: return @"http://203.0.113.25:8082/";
                    case LogisticsCompany.QingYangYuexingEx: return @"http://203.0.113.26:8082/";
                    case LogisticsCompany.QingYangJYL: return @"http://203.0.113.27:8082/";
                    case LogisticsCompany.QingYangGreatest: return @"http://203.0.113.28:8082/";
                    case LogisticsCompany.QingYangShenlongWl: return @"http://203.0.113.29:8082/";
                    case LogisticsCompany.QingYangTaishunkangda: return @"http://203.0.113.30:8082/";
                    case LogisticsCompany.QingYangJinYingYi: return @"http://203.0.113.31:8082/";
                    case LogisticsCompany.QingYangBeauty: return @"http://203.0.113.32:8082/";
                    case LogisticsCompany.QingYangMY: return @"http://203.0.113.33:8082/";
                    case LogisticsCompany.QingYangSL: return @"http://www.carrier34.example:8082/";
                    case LogisticsCompany.QingYangGuju: return @"http://203.0.113.35:8082/";
                    case LogisticsCompany.QingYangSJWL: return @"http://203.0.113.36:8082/";
                    case LogisticsCompany.YuanCheng: return @"http://203.0.113.37:8082/";
                    case LogisticsCompany.Zhongchuang: return @"http://203.0.113.38:8082/";
                    case LogisticsCompany.QingYangLingyun: return @"http://203.0.113.39:8082/";
                    case LogisticsCompany.QingYangSJH: return @"http://203.0.113.40:8082/";
                    case LogisticsCompany.QingYangShengye: return @"http://203.0.113.41:8082/";
                    case LogisticsCompany.QingYangWLKJ: return @"http://203.0.113.42:8082/";
                    case LogisticsCompany.QingYangChengfeng: return @"http://203.0.113.43:8082/";
                    case LogisticsCompany.QingYangJST: return @"http://www.carrier44.example:8082/"; 
                    case LogisticsCompany.YangYanGJYYK: return @"http://www.carrier45.example:8082/";
                    case LogisticsCompany.XiaoYaWL: return @"http://www.carrier46.example:8082/";
                    case LogisticsCompany.XyLogistics: return @"http://203.0.113.47:8082/";
                    case LogisticsCompany.JiayouGYLSC: return @"http://www.carrier48.example:8082/";
                    case LogisticsCompany.QingYangHC: return @"http://www.carrier49.example:8082/";
                    case LogisticsCompany.QingYangTT: return @"http://203.0.113.50:8082/";
                    case LogisticsCompany.QingYangLMR: return @"http://203.0.113.51:8082/";
                    case LogisticsCompany.QingYangXYSCM: return @"http://www.carrier52.example:8082/";
                    case LogisticsCompany.QingYangNZ: return @"http://203.0.113.53:8082/";
                    case LogisticsCompany.QingYangYusheng: return @"http://203.0.113.54:8082/";
                    case LogisticsCompany.QingYangJYLogistictcs: return @"http://carrier55.example:8082/";
                    case LogisticsCompany.QingYangFangaoWL: return @"http://203.0.113.56:8082/";
                    case LogisticsCompany.QingYangShengaoCY: return @"http://203.0.113.57:8082/";
                    case LogisticsCompany.QingYangFXS: return @"http://www.carrier58.example:8082/";
                    case LogisticsCompany.QingYangSZKY: return @"http://203.0.113.59:8082/";
                    case LogisticsCompany.QingYangFengxiangWL: return @"http://203.0.113.60:8082/";
                    case LogisticsCompany.QingYangHusonWL: return @"http://203.0.113.61:8082/";
                    case LogisticsCompany.QingYangGZFBZ: return @"http://203.0.113.62:8082/";
                    case LogisticsCompany.QingYangNZRYL: return @"http://203.0.113.63:8082/";
                    case LogisticsCompany.QingYangSDK: return @"http://www.carrier64.example:8082/";
                    case LogisticsCompany.QingYangXR: return @"http://203.0.113.65:8082/";
                    case LogisticsCompany.QingYangAoshi: return @"http://203.0.113.66:8082/";
                    case LogisticsCompany.QingYangTengRui: return @"http://203.0.113.67:8082/";
                    case LogisticsCompany.QingYangSJHL: return @"http://www.carrier68.example:8082/";
                    case LogisticsCompany.QingYangGreng: return @"http://203.0.113.69:8082/";
                    case LogisticsCompany.QingYangYuanTong: return @"http://203.0.113.70:8082/";
                    case LogisticsCompany.QingYangSLWL: return @"http://203.0.113.71:8082/";
                    case LogisticsCompany.QingYangYinhe: return @"http://www.carrier72.example:8082/";
                    case LogisticsCompany.QingYangZhongKang: return @"http://203.0.113.73:8082/";
                    case LogisticsCompany.QingYangKuaisu: return @"http://203.0.113.74:8082/";
                    case LogisticsCompany.QingYangBangLi: return @"http://203.0.113.75:8082/";
                    case LogisticsCompany.YxExpress: return @"http://203.0.113.76:8082/";
                    case LogisticsCompany.QingYangBook: return @"http://203.0.113.77:8082/";
                    case LogisticsCompany.QingYangZJCM: return @"http://203.0.113.78:8082/";
                    case LogisticsCompany.QingYangHuaDian: return @"http://203.0.113.79:8082/";
                    case LogisticsCompany.QingYangJingRui: return @"http://203.0.113.80:8082/";
                    case LogisticsCompany.QingYangJuJu: return @"http://203.0.113.81:8082/";
                    case LogisticsCompany.QingYangBlack: return @"http://203.0.113.82:8082/";
                    case LogisticsCompany.QingYangKyh: return @"http://203.0.113.83:8082/";

                    default:
                        throw new Exception(string.Format("未实现该物流公司的对接{0}", Helper.Company.GetDisplayName()));
                }
            }
        }
        /// <summary>
        /// Returns a composite format string rather than a finished link: {0}, {1} and {2} are
        /// filled by GetPrintLableUrl with label format, print type and order ids. The host and
        /// port often differ from ServerUrl for the same company, and some hosts have no port at
        /// all. An enum member without a case throws just as in ServerUrl.
        /// </summary>
        public static string PrintUrl
        {
            get
            {
                // The suffix already starts with a slash and carries the three placeholders; hosts
                // that end in a slash therefore produce a double slash before it.
                string suffix = "/order/FastRpt/PDF_NEW.aspx?Format={0}&PrintType={1}&order_id={2}";
                switch (Helper.Company)
                {
                    case LogisticsCompany.QingYangQY5:
                        return @"http://www.carrier01.example" + suffix;
                    case LogisticsCompany.QingYangDey: return @"http://203.0.113.2" + suffix;
                    case LogisticsCompany.LiangYaoHQC: return @"http://203.0.113.3" + suffix;
                    case LogisticsCompany.AiyilueYMYT: return @"http://www.carrier04.example:8089/" + suffix;
                    case LogisticsCompany.QingYangGTI: return @"http://www.carrier05.example:8090/" + suffix;
                    case LogisticsCompany.QingYangQQWL: return @"http://www.carrier06.example:80/" + suffix;
                    case LogisticsCompany.QingYangYUXING: return @"http://203.0.113.7:8088/" + suffix;
                    case LogisticsCompany.QingYangYLHJJ: return @"http://203.0.113.8:8089/" + suffix;
                    case LogisticsCompany.QingYangYHGJWL: return @"http://www.carrier09.example:8089/" + suffix;
                    case LogisticsCompany.QingYangTAIJIN: return @"http://203.0.113.10:8089/" + suffix;
                    case LogisticsCompany.QingYangEast: return @"http://203.0.113.12" + suffix;
                    case LogisticsCompany.QingYangYouTu: return @"http://203.0.113.11:20001/pos-web/" + suffix;
                    case LogisticsCompany.QingYangEasyLink: return @"http://203.0.113.13:80/" + suffix;
                    case LogisticsCompany.QingYangCSD: return @"http://203.0.113.14/" + suffix;
                    case LogisticsCompany.QingYangHe: return @"http://203.0.113.15/" + suffix;
                    case LogisticsCompany.QingYangShenlong: return @"http://203.0.113.16/" + suffix;
                    case LogisticsCompany.QingYangUnion: return @"http://203.0.113.17:80" + suffix;
                    case LogisticsCompany.QingyangYinong: return @"http://203.0.113.18:80" + suffix;
                    case LogisticsCompany.QingYangZJRB: return @"http://203.0.113.19" + suffix;
                    case LogisticsCompany.QingYangZL: return @"http://203.0.113.20/" + suffix;
                    case LogisticsCompany.QingYangQiyun: return @"http://203.0.113.21:8089" + suffix;
                    case LogisticsCompany.QingYangYuanda: return @"http://www.carrier22.example:8089" + suffix;
                    case LogisticsCompany.PuJingHuiTong: return @"http://lable.carrier23.example" + suffix;
                    case LogisticsCompany.QingYangZLDZ: return @"http://www.carrier24.example:8080" + suffix;
                    case LogisticsCompany.QingYangTHQL: return @"http://203.0.113.25:8089" + suffix;
                    case LogisticsCompany.QingYangYuexingEx: return @"http://203.0.113.26:8089" + suffix;
                    case LogisticsCompany.QingYangJYL: return @"http://203.0.113.27" + suffix;
                    case LogisticsCompany.QingYangGreatest: return @"http://203.0.113.28" + suffix;
                    case LogisticsCompany.QingYangShenlongWl: return @"http://203.0.113.29" + suffix;
                    case LogisticsCompany.QingYangTaishunkangda: return @"http://203.0.113.30:8089" + suffix;
                    case LogisticsCompany.QingYangJinYingYi: return @"http://203.0.113.31:8089" + suffix;
                    case LogisticsCompany.QingYangBeauty: return @"http://203.0.113.32:8089" + suffix;
                    case LogisticsCompany.QingYangMY: return @"http://203.0.113.33:8089/" + suffix;
                    case LogisticsCompany.QingYangSL: return @"http://www.carrier34.example:8089/" + suffix;
                    case LogisticsCompany.QingYangGuju: return @"http://203.0.113.35/" + suffix;
                    case LogisticsCompany.QingYangSJWL: return @"http://203.0.113.36:8089" + suffix;
                    case LogisticsCompany.YuanCheng: return @"http://203.0.113.37" + suffix;
                    case LogisticsCompany.Zhongchuang: return @"http://203.0.113.38:8089/" + suffix;
                    case LogisticsCompany.QingYangLingyun: return @"http://203.0.113.39:8089/" + suffix;
                    case LogisticsCompany.QingYangSJH: return @"http://203.0.113.40" + suffix;
                    case LogisticsCompany.QingYangShengye: return @"http://203.0.113.41:8089/" + suffix;
                    case LogisticsCompany.QingYangWLKJ: return @"http://203.0.113.42:8089/" + suffix;
                    case LogisticsCompany.QingYangChengfeng: return @"http://203.0.113.43:8089/" + suffix;
                    case LogisticsCompany.QingYangJST: return @"http://www.carrier44.example:8089/" + suffix;
                    case LogisticsCompany.YangYanGJYYK: return @"http://www.carrier45.example" + suffix;
                    case LogisticsCompany.XiaoYaWL: return @"http://www.carrier46.example:8980/" + suffix;
                    case LogisticsCompany.XyLogistics: return @"http://203.0.113.47:8089/" + suffix;
                    case LogisticsCompany.JiayouGYLSC: return @"http://www.carrier48.example:8089/" + suffix;
                    case LogisticsCompany.QingYangHC: return @"http://www.carrier49.example/" + suffix;
                    case LogisticsCompany.QingYangTT: return @"http://203.0.113.50:80/" + suffix;
                    case LogisticsCompany.QingYangLMR: return @"http://203.0.113.51:8089/" + suffix;
                    case LogisticsCompany.QingYangXYSCM: return @"http://203.0.113.152:8089/" + suffix;
                    case LogisticsCompany.QingYangNZ: return @"http://203.0.113.53:8089/" + suffix;
                    case LogisticsCompany.QingYangYusheng: return @"http://203.0.113.54:8089/" + suffix;
                    case LogisticsCompany.QingYangJYLogistictcs: return @"http://carrier55.example:8089/" + suffix;
                    case LogisticsCompany.QingYangFangaoWL: return @"http://203.0.113.56:8089/" + suffix;
                    case LogisticsCompany.QingYangShengaoCY: return @"http://203.0.113.57:8089/" + suffix;
                    case LogisticsCompany.QingYangFXS: return @"http://www.carrier58.example:8089/" + suffix;
                    case LogisticsCompany.QingYangSZKY: return @"http://203.0.113.59:8089" + suffix;
                    case LogisticsCompany.QingYangFengxiangWL: return @"http://203.0.113.60:8089/" + suffix;
                    case LogisticsCompany.QingYangHusonWL: return @"http://203.0.113.61:8089/" + suffix;
                    case LogisticsCompany.QingYangGZFBZ: return @"http://203.0.113.62:8089/" + suffix;
                    case LogisticsCompany.QingYangNZRYL: return @"http://203.0.113.63:8089/" + suffix;
                    case LogisticsCompany.QingYangSDK: return @"http://www.carrier64.example:8089/" + suffix;
                    case LogisticsCompany.QingYangXR: return @"http://203.0.113.65:8089/" + suffix;
                    case LogisticsCompany.QingYangAoshi: return @"http://203.0.113.66:8089/" + suffix;
                    case LogisticsCompany.QingYangTengRui: return @"http://203.0.113.67:8089/" + suffix;
                    case LogisticsCompany.QingYangSJHL: return @"http://www.carrier68.example:8089/" + suffix;
                    case LogisticsCompany.QingYangGreng: return @"http://203.0.113.69:8089/" + suffix;
                    case LogisticsCompany.QingYangYuanTong: return @"http://203.0.113.70:8089/" + suffix;
                    case LogisticsCompany.QingYangSLWL: return @"http://203.0.113.71:8089/" + suffix;
                    case LogisticsCompany.QingYangYinhe: return @"http://www.carrier72.example:8089/" + suffix;
                    case LogisticsCompany.QingYangZhongKang: return @"http://203.0.113.73:8089/" + suffix;
                    case LogisticsCompany.QingYangKuaisu: return @"http://203.0.113.74:8089/" + suffix;
                    case LogisticsCompany.QingYangBangLi: return @"http://203.0.113.75:8089/" + suffix;
                    case LogisticsCompany.YxExpress: return @"http://203.0.113.76:8089/" + suffix;
                    case LogisticsCompany.QingYangBook: return @"http://203.0.113.77:8089/" + suffix;
                    case LogisticsCompany.QingYangZJCM: return @"http://203.0.113.78:8089/" + suffix;
                    case LogisticsCompany.QingYangHuaDian: return @"http://203.0.113.79:8089/" + suffix;
                    case LogisticsCompany.QingYangJingRui: return @"http://203.0.113.80:8089/" + suffix;
                    case LogisticsCompany.QingYangJuJu: return @"http://203.0.113.81:8089/" + suffix;
                    case LogisticsCompany.QingYangBlack: return @"http://203.0.113.82:8089/" + suffix;
                    case LogisticsCompany.QingYangKyh: return @"http://203.0.113.83:8089/" + suffix;

                    default:
                        throw new Exception(string.Format("未实现该物流公司的对接{0}", Helper.Company.GetDisplayName()));
                }
            }
        }

        /// <summary>
        /// Page names with no scheme or host, meant to be joined to a base address.
        /// </summary>
        public const string ChannelUrl = "getProductList.htm";
        public const string SubmitUrl = "createOrderApi.htm";
        public const string LonginUrl = "selectAuth.htm";
        public const string ForecastUrl = "postOrderApi.htm";
        public const string TrackUrl = "getOrderTrackingNumber.htm";
        public const string PrintTypes = "selectLabelType.htm";

        /// <summary>
        /// Selects server, print host, config file and stored credentials for every method in this
        /// class; it must be set before any of them are called.
        /// </summary>
        public static LogisticsCompany Company;
        public static bool IsForecast;
        /// <summary>
        /// GetPostData compares this with the exact string "True"; any other value, including null,
        /// takes the other branch.
        /// </summary>
        public static string IsPushID;
        /// <summary>
        /// Returns true at once when at least three stored entries exist for the current Company;
        /// otherwise it opens the login window and returns whatever that window reports.
        /// </summary>
        public static bool ValidationLogin(ViewModels viewModels)
        {
            var datas = LogisticsClientHelper.Read(Helper.Company);
            if (datas != null && datas.Length >= 3)
                return true;
            return LoginWindow.ShowWindow(viewModels, null);
        }

        /// <summary>
        /// Parses an already downloaded reply; a reply without an "ack" key is treated as unknown
        /// and raises the localized API error, and invalid JSON throws from the parser.
        /// </summary>
        public static JObject GetResult(string datas)
        {
            var xxx = JObject.Parse(datas);
            if (xxx["ack"] != null)
                return xxx;
            throw new Exception(Lang.ApiUnknownExceptionMessage);
        }

        /// <summary>
        /// Builds the query string with BuildUri, sends it through DowmloadResponse and applies the
        /// same "ack" check as GetResult, so callers get either a JObject with "ack" or an
        /// exception.
        /// </summary>
        public static JObject CreateUrl(string url, NameValueCollection datas)
        {
            var result = JObject.Parse(DowmloadResponse(BuildUri(url, datas)));
            if (result["ack"] != null)
                return result;
            throw new Exception(Lang.ApiUnknownExceptionMessage);
        }

        /// <summary>
        /// Sends the request with no body, so all parameters must already be in the query string,
        /// and reads the whole reply as UTF-8. Network or HTTP errors thrown by GetResponse
        /// propagate to the caller; both the response and the reader are disposed.
        /// </summary>
        public static string DowmloadResponse(string Uri)
        {
            WebRequest wReq = WebRequest.Create(Uri);
            wReq.Method = "Post";
            using (WebResponse wRes = wReq.GetResponse())
            using (StreamReader reader = new StreamReader(wRes.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        ///     获取订单post数据
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public static string GetPostData(Qy6Order order, SHType sHType, SendAddressInfo address = null, string channelId = null)
        {
            // The stored login data is read only to decide, further down, whether the account's
            // customer ids are copied into the body.
            var datas = LogisticsClientHelper.Read(Helper.Company);
            HualeiOrderForJson rqjson = new HualeiOrderForJson();
            rqjson.consignee_address = order.BuyerAddress;//收件人详细地址，不能含有标点符号
            rqjson.consignee_city = order.BuyerCity;
            rqjson.consignee_mobile = order.BuyerPhone;
            rqjson.consignee_name = order.BuyerName;
            // Trade type is always this fixed value, whatever the order holds.
            rqjson.trade_type = "QQZS";
            rqjson.consignee_postcode = order.BuyerPostCode;
            rqjson.consignee_state = order.BuyerState;
            // A blank landline falls back to the mobile number, so the telephone field is filled
            // whenever a mobile exists.
            rqjson.consignee_telephone = string.IsNullOrWhiteSpace(order.BuyerTelePhone) ? order.BuyerPhone : order.BuyerTelePhone;
            rqjson.consignee_passportno = order.Passportno;
            rqjson.order_customerinvoicecode = order.CustomerInvoiceCode;
            // The return sign is set only when Untread's text is exactly "退回"; otherwise the field
            // is left unset.
            if (order.Untread.ToString() == "退回")
            {
                rqjson.order_returnsign = "Y";
            }
            if (!string.IsNullOrWhiteSpace(order.BuyerID))
                rqjson.order_salerecordnumber = order.BuyerID;
            // A zero insurance amount is sent as an empty string instead of "0"; for example 12.5
            // becomes "12.5".
            rqjson.order_insurance = order.OrderInsurance == 0 ? string.Empty : order.OrderInsurance.ToString();//保险金额
            // An explicit channelId wins; otherwise the order's channel id is used, and it is null
            // when the order has no channel.
            if (string.IsNullOrWhiteSpace(channelId))
                rqjson.product_id = order.Channel?.Id;//邮寄类型，由用户和物流商单独约定"21991180","21990904"
            else
                rqjson.product_id = channelId;//邮寄类型，由用户和物流商单独约定

            // Uses the same threshold of three stored entries as ValidationLogin; with fewer, both
            // customer fields are sent as null, so sHType's values are ignored.
            if (datas != null && datas.Length >= 3)
            {
                rqjson.customer_id = sHType.customer_id;
                rqjson.customer_userid = sHType.customer_userid;
            }
            else
            {
                rqjson.customer_id = null;
                rqjson.customer_userid = null;
            }
            rqjson.country = order.BuyerCountry.Code;
            // Only for QingYangQY5, the country code "KS" is sent as "KV"; every other company
            // receives the order's code unchanged.
            if (Helper.Company == LogisticsCompany.QingYangQY5 && order.BuyerCountry.Code == "KS")
            {
                rqjson.country = "KV";
            }

            //重量取产品重量相加
            double weight = 0;


            // Image and product links are collected per product line and later joined with ";"
            // into single order fields.
            List<string> ImageUrlLists = new List<string>();
            List<string> ProductUrlLists = new List<string>();
            List<HualeiOrderProductForJson> jsons = new List<HualeiOrderProductForJson>();
            var IsPushIds = string.Empty;
            // The push flag comes from the text of IsUpload.txt; when that file does not exist it
            // defaults to "True". GetReadLine lets read errors propagate.
            if (File.Exists(path))
            {
                IsPushIds = GetReadLine();
            }
            else
            {
                IsPushIds = "True";
            }
            if (order.OrderProduct != null && order.OrderProduct.Count != 0)
            {
                foreach (var op in order.OrderProduct)
                {
                    HualeiOrderProductForJson rqjson2 = new HualeiOrderProductForJson();
                    // Total weight sums unit weight times piece count and skips lines with no
                    // weight; for example 0.5 × 3 plus 0.2 × 2 gives 1.9.
                    weight += op.InvoiceWeight == null ? 0 : (double)op.InvoiceWeight * op.InvoicePcs;
                    // item_id is left unset only when IsPushID is not "True" and Company is
                    // QingYangYinhe; in every other case it gets the product id.
                    if (Helper.IsPushID =="True")
                    {
                        rqjson2.item_id = op.ProductID;//OrderProduct类里面的ProductID对应调用接口需要传递skuid，请用户填写与物流商的skuid对应的值
                    }
                    else if(Company != LogisticsCompany.QingYangYinhe)
                    {
                        rqjson2.item_id = op.ProductID;
                    }
                    rqjson2.invoice_amount = op.InvoiceAmount;//报关金额  （申报金额）
                    rqjson2.invoice_pcs = op.InvoicePcs;//报关数量
                    rqjson2.invoice_title = op.InvoiceTitle;//报关品名（中文品名）
                    rqjson2.invoice_weight = op.InvoiceWeight;//报关单件重量
                    rqjson2.sku = op.Sku;//sku编码？
                    rqjson2.sku_code = op.SkuCode;

                    rqjson2.invoice_purpose = op.Invoice_purpose;//物品用途
                    rqjson2.invoice_material = op.Invoice_material;//内装材料
                    rqjson2.invoice_attribute1 = op.Invoice_attribute1;//物品类型，商业品/非商业品
                    // Declared currency is always USD, whatever the order's amounts are in.
                    rqjson2.invoice_currency = "USD";//报关货币类型
                    if (!string.IsNullOrEmpty(op.HsCode))
                    {
                        rqjson2.hs_code = op.HsCode;//HsCode
                    }
                   

                    // Links are collected only when the file text is exactly "True"; trailing
                    // whitespace or a newline written by Writes would stop collection for every
                    // line.
                    if (IsPushIds == "True")
                    {
                        ImageUrlLists.Add(op.ImageUrl);//三方平台商品图片
                        ProductUrlLists.Add(op.ProductUrl);//三方平台商品链接
                    }
                    jsons.Add(rqjson2);
                }
            }
            else
            {
                // An order with no product lines still sends one invoice line, built from the
                // order-level fields; weight stays 0 on this path, so order.Weight is used below.
                HualeiOrderProductForJson rqjson2 = new HualeiOrderProductForJson();
                rqjson2.invoice_amount = order.InvoiceAmount;//报关金额  （申报金额）
                rqjson2.invoice_pcs = order.InvoicePcs;//报关数量
                rqjson2.invoice_title = order.InvoiceTitle;//报关品名（中文品名）
                rqjson2.invoice_weight = order.InvoiceWeight;//报关单件重量
                rqjson2.sku = order.Skus;//sku编码？
                jsons.Add(rqjson2);
            }
            rqjson.orderInvoiceParam = jsons;
            // Images go to every company except QingYangYouTu, which is detected by comparing
            // display names rather than enum values.
            if ((ImageUrlLists.Count > 0) && (Helper.Company.GetDisplayName() != LogisticsCompany.QingYangYouTu.GetDisplayName()))
            {
                rqjson.product_imagepath = string.Join(";", ImageUrlLists.ToArray());
            }
            if (ProductUrlLists.Count > 0)
            {
                rqjson.order_transactionurl = string.Join(";", ProductUrlLists.ToArray());
            }
            rqjson.consignee_email = order.Mailbox;
            if (!string.IsNullOrWhiteSpace(order.HouseNumber))
                rqjson.consignee_doorno = order.HouseNumber;
            // A non-zero product sum takes priority over order.Weight; a sum of exactly 0, such as
            // when all unit weights are null, falls back to the order weight.
            if (weight != 0)
                rqjson.weight = weight;//重量
            else
                rqjson.weight = order.Weight;//重量
            rqjson.order_serveinvoicecode = order.Epcode;
            rqjson.consignee_taxno = order.CpfId;
            rqjson.order_customnote = order.Customnote;

            rqjson.shipper_taxnotype = order.ShipperTaxnotype;
            rqjson.shipper_taxno = order.ShipperTaxno;
            // Sender fields are filled only when an address is passed; otherwise they stay at the
            // object's defaults.
            if (address != null)
            {
                rqjson.shipper_address1 = address.SendAddress;
                rqjson.shipper_city = address.SendCity;
                rqjson.shipper_companyname = address.SendCompany;
                rqjson.shipper_country = address.SendCountry;
                rqjson.shipper_name = address.SendContact;
                rqjson.shipper_postcode = address.SendPostCode;
                rqjson.shipper_state = address.SendProvince;
                rqjson.shipper_telephone = address.SendTel;
                rqjson.shipper_suburb = address.SendCounty;
            }

            // The body is returned as a JSON string and is not sent from here.
            return rqjson.Serialize(SerializeType.Json);
        }

        /// <summary>
        /// Appends the collection as a query string, encoding each key and value with
        /// UrlEncodeUnicode. For example base "x/" with a=1 and b=2 gives "x/?a=1&amp;b=2".
        /// </summary>
        public static string BuildUri(string uri, NameValueCollection datas)
        {
            if (datas != null && datas.Count > 0)
            {
                var builder = new StringBuilder(uri);
                if (datas != null && datas.Count > 0)
                    for (int i = 0; i < datas.Count; i++)
                    {
                        // Entries whose value is null or whitespace are left out entirely, key
                        // included.
                        if (!string.IsNullOrWhiteSpace(datas[i]))
                        {
                            // The separator depends on the entry's index, not on whether anything
                            // was appended before it.
                            if (i == 0) { builder.Append("?"); }
                            else { builder.Append("&"); }
                            builder.AppendFormat("{0}={1}", HttpUtility.UrlEncodeUnicode(datas.Keys[i]), HttpUtility.UrlEncodeUnicode(datas[i]));
                        }
                    }
                return builder.ToString();

            }
            // A null or empty collection returns the address unchanged.
            return uri;
        }

        /// <summary>
        /// Takes the text between the first "&lt;return …&gt;" tag that has something after the
        /// word return and its closing tag, then decodes HTML entities. With no match, Groups[1] is
        /// empty and an empty string is returned.
        /// </summary>
        public static string GetContent(string result)
        {
            var re = new Regex("<return[^>]+>([^<]+)</return>");
            return HttpUtility.HtmlDecode(re.Match(result).Groups[1].ToString());
        }


        /// <summary>
        /// Holds the push flag text read in GetPostData and written by Writes, under the
        /// application's Logistics folder.
        /// </summary>
        public static string path = Path.Combine(AppUtility.ExecPath, "Logistics", "IsUpload.txt");
        /// <summary>
        /// Replaces one known English server message with a localized one about the customs Chinese
        /// product name needing Chinese characters; null and any other text pass through unchanged.
        /// </summary>
        public static string ErrorParsing(string str)
        {
            if (str?.Contains("Good native description must contain Chinese characters Submit") == true)
            {
                str = "异常:报关中文名称最少需要包含2个汉字";
            }
            return str;
        }
        /// <summary>
        /// Returns the whole file text, newlines included; the catch rethrows, so a missing or
        /// locked file surfaces as the original exception.
        /// </summary>
        public static string GetReadLine()
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Overwrites the flag file with exactly the given text; GetPostData enables links only for
        /// the exact value "True".
        /// </summary>
        public static void Writes(string content)
        {
            File.WriteAllText(path, content);
        }
        /// <summary>
        /// Requires an account marked open in GetAccounts; without one, account is null and reading
        /// its Key throws.
        /// </summary>
        public static string GetPrintLableUrl(string labelSize, string printType, string[] orderIds)
        {
            var account = GetAccounts().FirstOrDefault(t => t.IsOpen);
            // The key is appended before formatting, so labelSize, printType and the comma-joined
            // ids fill {0}, {1} and {2}; for ids "A" and "B" the order_id part becomes "A,B".
            return string.Format(PrintUrl + string.Format("&key={0}", account.Key), labelSize, printType, string.Join(",", orderIds));
        }


        /// <summary>
        /// Reads the current Company's stored entries and groups them into accounts by count. Fewer
        /// than four entries yields an empty collection, even though ValidationLogin accepts three.
        /// </summary>
        public static ObservableCollection<SHType> GetAccounts()
        {

            var datas = LogisticsClientHelper.Read(Helper.Company);
            List<SHType> shTypeList = new List<SHType>();
            List<SHType> shTypeList2;
            if (datas != null && datas.Length >= 4)
            {
                // A four-entry layout is one account marked open: entries 2 and 3 come first in
                // the constructor, then 0 and 1, and it has no key.
                if (datas.Length == 4)
                {
                    shTypeList.Add(new SHType(datas[2], datas[3], datas[0], datas[1], true, null));
                }
                else if (datas.Length == 5)
                {
                    // Five entries form a single record whose fifth entry is parsed as a boolean
                    // open flag; bool.Parse throws on anything but true or false text.
                    for (int i = 0; i < datas.Length / 5; i++)
                    {
                        shTypeList.Add(new SHType(datas[i * 5], datas[i * 5 + 1], datas[i * 5 + 2], datas[i * 5 + 3], bool.Parse(datas[i * 5 + 4]), null));
                    }
                }
                else
                {
                    // Any other count is read as six-entry records in the order WriteAccounts
                    // writes them; leftover entries are ignored, so 13 entries give two accounts.
                    for (int i = 0; i < datas.Length / 6; i++)
                    {
                        shTypeList.Add(new SHType(datas[i * 6], datas[i * 6 + 1], datas[i * 6 + 2], datas[i * 6 + 3], bool.Parse(datas[i * 6 + 4]), datas[i * 6 + 5]));
                    }
                }
            }
            // Keeps the first account for each pair of name and password and drops later
            // duplicates, so a repeated pair keeps its first open flag and key.
            shTypeList2 = new List<SHType>();
            foreach (var item in shTypeList)
            {
                if ((shTypeList2 == null) || (shTypeList2.Count == 0))
                {
                    shTypeList2.Add(item);

                }
                else
                {
                    if (shTypeList2.FirstOrDefault(t => t.AccountName == item.AccountName && t.AccountPwd == item.AccountPwd) == null)
                    {
                        shTypeList2.Add(item);
                    }
                }


            }
            return new ObservableCollection<SHType>(shTypeList2);
        }

        /// <summary>
        /// Rewrites the company's config file as six lines per account: name, password,
        /// customer_userid, customer_id, open flag and key. When the file does not exist, datas is
        /// written as is, one entry per line.
        /// </summary>
        public static void WriteAccounts(LogisticsCompany company, bool isAdd, params string[] datas)
        {
            string configPath = GetConfigPath(company);

            if (File.Exists(configPath))
            {
                List<string> list = new List<string>();
                // Existing accounts come from GetAccounts, which reads Helper.Company's entries
                // rather than the company argument's.
                foreach (var item in GetAccounts())
                {
                    // The account whose name equals datas[0] is rewritten from datas in the order
                    // name, password, datas[3], datas[4], then datas[2] as the key, and marked
                    // open. Every other account is written with its flag as "false", so after a
                    // match it is the only open account.
                    if (datas != null && item.AccountName == datas[0])
                    {
                        list.Add(datas[0]);
                        list.Add(datas[1]);
                        list.Add(datas[3]);
                        list.Add(datas[4]);
                        list.Add("true");
                        list.Add(datas[2]);
                    }
                    else
                    {
                        list.Add(item.AccountName);
                        list.Add(item.AccountPwd);
                        list.Add(item.customer_userid);
                        list.Add(item.customer_id);
                        list.Add("false");
                        list.Add(item.Key);
                    }
                }
                // On add, datas[0] to datas[5] are appended in the given order, so datas must hold
                // six entries already in record order.
                if (isAdd)
                {
                    list.Add(datas[0]);
                    list.Add(datas[1]);
                    list.Add(datas[2]);
                    list.Add(datas[3]);
                    list.Add(datas[4]);
                    list.Add(datas[5]);
                }
                File.WriteAllLines(configPath, list);
            }
            else
                File.WriteAllLines(configPath, datas);
        }

        /// <summary>
        /// Deletes the current Company's config file and returns false only if deletion throws; a
        /// file that does not exist still returns true, since File.Delete does not throw for a
        /// missing file.
        /// </summary>
        public static bool DeleteFile()
        { 
            try
            {
                File.Delete(GetConfigPath(Helper.Company));
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Creates the Logistics/Config folder under the application path if needed and names the
        /// file after the enum member, for example QingYangQY5.config.
        /// </summary>
        public static string GetConfigPath(LogisticsCompany company)
        {
            string folder = Path.Combine(AppUtility.ExecPath, "Logistics", "Config");
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);
            return Path.Combine(folder, company.ToString() + ".config");
        }
    }
}
