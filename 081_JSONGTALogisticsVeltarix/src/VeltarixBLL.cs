/*
 * Wraps a carrier's web API for a logistics client. Parcel listing and id lookup, freight quotes,
 * the customer profile, funds and balance, parcel deletion, pickup notices, login and credential
 * checks all go to JSON endpoints under ServiceUri. Order creation, shipping-method listing and
 * tracking-number lookup instead post hand-built SOAP envelopes to SoapUri. Most methods put the
 * client id and password into the request, then read a success flag and a msg text from the reply;
 * a msg containing pwdError or userError becomes UnlicensedException, and other failures become a
 * plain Exception with the message. SubmitOrder chains into QueryLogistics to attach the new
 * tracking number to the order, and several builders read channel settings from the global
 * GlobContext.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using JSON.GTA.Controls;
using System.Collections.ObjectModel;
using JSON.GTA.BLL;
using JSON.Veltarix.API.Contract;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// Calls are independent of each other: an instance holds only the configured addresses and the
    /// two message texts, so one instance can serve repeated calls.
    /// </summary>
    public class VeltarixBLL
    {
        /// <summary>
        /// 服务地址：appSettings VeltarixServiceUri，否则为物流公司的地址
        /// </summary>
        private static readonly string ServiceUri = System.Configuration.ConfigurationManager.AppSettings["VeltarixServiceUri"] ?? "http://sys.carrier.example";
        /// <summary>
        /// 运单WebService地址：appSettings VeltarixSoapUri，否则为物流公司的地址
        /// </summary>
        private static readonly string SoapUri = System.Configuration.ConfigurationManager.AppSettings["VeltarixSoapUri"] ?? "http://sys.carrier.example:8880/wb_lc/cxf/ParcelOprWebService?wsdl";
        /// <summary>
        /// Instance copy of ServiceUri. QueryCusInfo and QueryCustomerbalance declare a local named
        /// url that hides this field, so they reach it as this.url.
        /// </summary>
        private readonly string url = ServiceUri;
        /// <summary>
        /// pwdError and userError are the substrings searched for in a failed reply's msg. A match
        /// turns the failure into UnlicensedException, so callers can tell bad credentials apart
        /// from other errors.
        /// </summary>
        private readonly string userError = "客户不存在";
        private readonly string pwdError = "密码错误";
        /// <summary>
        /// Base for the one-key quote endpoint. Optimality and VerfyWays append a query string that
        /// starts with '?' to it.
        /// </summary>
        private readonly string optimalityUrl = ServiceUri + "/apiLabelPrint/oneKey";
        /// <summary>
        /// 订单查询
        /// </summary>
        /// <param name="userInfo"></param>
        /// <param name="queryCondition"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListResult<OrderItem> LogisitcsQuery(UserInfo userInfo, QueryCondition queryCondition, int pageIndex, int pageSize)
        {
            // Fetches one page of the customer's parcels through showParcel.do. Every filter in
            // queryCondition goes into the query string even when empty. The page window comes
            // from pageIndex, pageSize and queryCondition.Start/Limit, and each returned row is
            // mapped by GetOrderItemInstance.
            string result = null;
            JObject resultObj = null;

            using (WebClient webClient = new WebClient())
            {
                StringBuilder strPar = new StringBuilder();
                // Query values are inserted as they are by string.Format. Dates are written as
                // yyyy-MM-dd, and a missing date becomes an empty parameter.
                string refPar = string.Format("{0}/apiLabelPrint/showParcel.do?clientId={1}&pwd={2}&refNo={3}",
                    url, userInfo.ClientId, userInfo.Pwd, queryCondition.RefNumber);
                strPar.AppendFormat(refPar);
                strPar.AppendFormat("&apMethod={0}", queryCondition.Channel);
                strPar.AppendFormat("&apName={0}", queryCondition.ApName);
                strPar.AppendFormat("&apBuyerID={0}", queryCondition.ApBuyerID);
                strPar.AppendFormat("&status={0}", queryCondition.Status);
                strPar.AppendFormat("&beginDate={0}", queryCondition.BeginDate.HasValue ? queryCondition.BeginDate.Value.ToString("yyyy-MM-dd") : "");
                strPar.AppendFormat("&endDate={0}", queryCondition.EndDate.HasValue ? queryCondition.EndDate.Value.ToString("yyyy-MM-dd") : "");
                strPar.AppendFormat("&ebayId={0}", queryCondition.EbayId);
                strPar.AppendFormat("&vsnumber={0}", queryCondition.Number);
                strPar.AppendFormat("&keyword={0}", queryCondition.TrackingNumber);
                // Offset of the page: Start plus the rows of all earlier pages. With Start 0,
                // pageIndex 3 and pageSize 20, the request starts at row 40.
                strPar.AppendFormat("&start={0}", queryCondition.Start + ((pageIndex - 1) * pageSize));
                // Clips the last page so that no more than queryCondition.Limit rows are requested
                // in total. With Limit 50, pageSize 20 and pageIndex 3, 3*20=60 exceeds 50, so
                // limit is 50-40=10. On page 2, 40 does not exceed 50 and the limit stays 20.
                strPar.AppendFormat("&limit={0}", pageIndex * pageSize > queryCondition.Limit ? queryCondition.Limit - (pageSize * (pageIndex - 1)) : pageSize);

                try
                {
                    // The reply bytes are decoded as UTF-8 whatever charset the server declares.
                    result = Encoding.UTF8.GetString(webClient.DownloadData(strPar.ToString()));
                    if (result != null)
                    {
                        resultObj = JObject.Parse(result);

                        if (resultObj.Value<bool>("success"))
                        {
                            // total is the server's count of all matches, not the number of rows
                            // in this page. Zero matches are reported as an exception rather than
                            // as an empty list.
                            int queryCount = resultObj.Value<int>("total");
                            if (queryCount > 0)
                            {
                                JArray data = resultObj.Value<JArray>("rows");
                                List<OrderItem> list = new List<OrderItem>();
                                foreach (JToken items in data)
                                {
                                    list.Add(this.GetOrderItemInstance(items));
                                }

                                // The total passed to ListResult is the smaller of Limit and the
                                // server total, so paging never goes past Limit. For example,
                                // total 120 with Limit 50 gives 50, and total 30 with Limit 50
                                // gives 30.
                                return new ListResult<OrderItem>(list.ToArray(), pageIndex, pageSize, queryCondition.Limit > queryCount ? queryCount : queryCondition.Limit);
                            }
                            else
                                throw new Exception("没有查询到对应订单的物流信息");
                        }
                        else
                        {
                            // On success=false the msg text decides the exception type. When msg
                            // is absent, the raw reply text becomes the message.
                            string date = resultObj.Value<string>("msg");
                            if (date.Contains(pwdError) || date.Contains(userError))
                                throw new UnlicensedException(date);
                            else
                                throw new Exception(date ?? result);
                        }
                    }
                    else
                        throw new Exception("执行LogisitcsQuery方法是出现未知错误");
                }
                catch (UnlicensedException ue)
                {
                    // UnlicensedException is caught first so its type survives. The general catch
                    // below turns every other exception, including those thrown inside this try,
                    // into a plain Exception that carries only the message.
                    throw new UnlicensedException(ue.Message);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 查询物流Id  by 追单号
        /// </summary>
        /// <param name="userInfo"></param>
        /// <param name="refNo"></param>
        /// <returns></returns>
        public int LogisitcsQuery(UserInfo userInfo, string refNo)
        {
            // Looks up the carrier's numeric parcel id for one reference number. It sends the same
            // showParcel.do parameters as the paged overload, but with every filter empty and a
            // fixed window of rows 0 to 49.
            string result = null;
            JObject resultObj = null;

            using (WebClient webClient = new WebClient())
            {
                StringBuilder strPar = new StringBuilder();
                string refPar = string.Format("{0}/apiLabelPrint/showParcel.do?clientId={1}&pwd={2}&refNo={3}",
                    url, userInfo.ClientId, userInfo.Pwd, refNo);
                strPar.AppendFormat(refPar);
                strPar.AppendFormat("&apMethod={0}", "");
                strPar.AppendFormat("&apName={0}", "");
                strPar.AppendFormat("&apBuyerID={0}", "");
                strPar.AppendFormat("&status={0}", "");
                strPar.AppendFormat("&beginDate={0}", "");
                strPar.AppendFormat("&endDate={0}", "");
                strPar.AppendFormat("&ebayId={0}", "");
                strPar.AppendFormat("&vsnumber={0}", "");
                strPar.AppendFormat("&keyword={0}", "");
                strPar.AppendFormat("&start={0}", 0);
                strPar.AppendFormat("&limit={0}", 50);

                try
                {
                    result = Encoding.UTF8.GetString(webClient.DownloadData(strPar.ToString()));
                    if (result != null)
                    {
                        resultObj = JObject.Parse(result);

                        if (resultObj.Value<bool>("success"))
                        {
                            int queryCount = resultObj.Value<int>("total");
                            if (queryCount > 0)
                            {
                                JArray data = resultObj.Value<JArray>("rows");
                                int id = 0;
                                foreach (JToken items in data)
                                {
                                    // Each row overwrites id, so when several rows share the
                                    // reference number, the id of the last row returned wins.
                                    id = items.Value<int>("id");
                                }
                                return id;
                            }
                            else
                                throw new Exception("没有查询到对应订单的物流信息");
                        }
                        else
                        {
                            string date = resultObj.Value<string>("msg");
                            if (date.Contains(pwdError) || date.Contains(userError))
                                throw new UnlicensedException(date);
                            else
                                throw new Exception(date ?? result);
                        }
                    }
                    else
                        throw new Exception("执行LogisitcsQuery方法是出现未知错误");
                }
                catch (UnlicensedException ue)
                {
                    throw new UnlicensedException(ue.Message);
                }
                catch (Exception ex)
                {
                    // Same error translation as the paged overload: UnlicensedException keeps its
                    // type, and everything else is rewrapped as Exception.
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 获取订单详情实例
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private OrderItem GetOrderItemInstance(JToken items)
        {
            // The indexer form items["x"].Value<T>() throws when the key is missing from the row.
            // The items.Value<T>("x") calls used below for actualWeight, charge, status and online
            // instead fall back to the type's default.
            string refNo = items["refNo"].Value<string>();
            int id = items["id"].Value<int>();
            string vNumber = items["vnumber"].Value<string>();
            string vsNumber = items["vsnumber"].Value<string>();
            string shipName = items["shipName"].Value<string>();
            DateTime createDate = items["apdate"].Value<DateTime>();
            decimal actWeight = items.Value<decimal>("actualWeight");
            decimal charge = items.Value<decimal>("charge");
            int status = items.Value<int>("status");

            // Status 4 is offset by the row's online value before conversion. With online 1 the
            // status becomes 5; with online missing it stays 4.
            if (status == 4) //如果状态是背妥运单，那么就加上上网状态
                status += items.Value<int>("online");  //上网状态

            string desName = items["desName"].Value<string>();
            string apnote = items["apnote"].Value<string>();
            string apTrackingNumber = items["aptrackingnumber"].Value<string>();
            string apName = items["apName"].Value<string>();
            string apAddress = items["apAddress"].Value<string>();
            // unitPrice arrives as text. A null value gives 0; otherwise decimal.Parse uses the
            // current culture and throws on text that is not a number.
            decimal unitPrice = items["unitPrice"].Value<string>() == null ? 0 : decimal.Parse(items["unitPrice"].Value<string>());
            string apTel = items["apTel"].Value<string>();
            string apFromEmail = items["apFromEmail"].Value<string>();
            string apEbayUserId = items["zipCode"].Value<string>();

            // Enum.Parse receives the numeric status as a string, so the OrderStatus value is that
            // number itself, including the online offset added above.
            return new OrderItem(id, vNumber, createDate, (OrderStatus)Enum.Parse(typeof(OrderStatus), status.ToString()), apTrackingNumber,
                shipName, desName, apName, actWeight, charge, unitPrice, 0, "", "", null, null, refNo)
            {
                // An object initializer runs after the constructor, so Vnumber ends up holding the
                // vsnumber field even though vnumber was passed positionally.
                Vnumber = vsNumber
            };
        }

        /// <summary>
        /// 运费试算
        /// </summary>
        /// <param name="userInfo"></param>
        /// <param name="condition"></param>
        /// <returns></returns>
        public ChannelDetails[] InquiryQuote(UserInfo userInfo, QueryFreightCondition condition)
        {
            // Asks inquiryQuote.do for the price of every channel to one destination and turns
            // each returned row into a ChannelDetails. A reply counts as successful only when the
            // success flag is true and msg also contains the success text.
            try
            {
                string result = null;
                JObject resultObj = null;

                using (WebClient webClient = new WebClient())
                {
                    // Montenegro and Serbia are sent as their ISO alpha-2 codes ME and RS, and any
                    // other code is sent unchanged. The same mapping is repeated in
                    // BuildDataForCreateOrder, BuildOptimalityData and BuildVerfyWaysData.
                    string formatCountry = condition.Country;
                    if (formatCountry.CompareTo("MNE") == 0)
                    {
                        formatCountry = "ME";
                    }
                    if (formatCountry.CompareTo("SRB") == 0)
                    {
                        formatCountry = "RS";
                    }
                    string quoteUrl = string.Format("{0}/apiLabelPrint/inquiryQuote.do?clientId={1}&pwd={2}&actWeight={3}&des={4}",
                                    url, userInfo.ClientId, userInfo.Pwd, condition.Weight, formatCountry);

                    //当重量为0时，只需要返回总价，不需要在网址后面添加重量参数
                    if (condition.Weight == 0)
                    {
                        // The removed text is formatted from the same Weight value as the URL, so
                        // the Replace matches exactly. With weight 0 the request carries only
                        // clientId, pwd and des.
                        quoteUrl = quoteUrl.Replace(string.Format("&actWeight={0}", condition.Weight), "");
                    }
                    result = Encoding.UTF8.GetString(webClient.DownloadData(quoteUrl));
                    if (result != null)
                    {
                        resultObj = JObject.Parse(result);
                        bool success = resultObj.Value<bool>("success");
                        string msg = resultObj.Value<string>("msg");
                        if (success && msg.Contains("操作成功"))
                        {
                            // In this reply the rows sit under map.data, not at the top level as
                            // in showParcel.do replies.
                            JArray data = resultObj.Value<JObject>("map").Value<JArray>("data");
                            List<ChannelDetails> list = new List<ChannelDetails>();
                            foreach (JToken items in data)
                            {
                                ChannelDetails details = null;
                                string formula = "运费计算公式：\r\n";
                                // A blank or missing minDay or maxDay becomes 0; any other value
                                // is converted to byte.
                                byte minDay = string.IsNullOrWhiteSpace(items.Value<string>("minDay")) ? (byte)0 : items.Value<byte>("minDay");
                                byte maxDay = string.IsNullOrWhiteSpace(items.Value<string>("maxDay")) ? (byte)0 : items.Value<byte>("maxDay");

                                // backFlag "1" marks refund support; anything else, including a
                                // missing flag, means none. The formula text is prefixed with a
                                // heading line that ends in CRLF.
                                details = new ChannelDetails(items.Value<string>("shipName"), "", minDay, maxDay,
                                                             items.Value<double>("amt"), items.Value<double>("oriAmt"), items.Value<string>("backFlag") == "1" ? true : false,
                                                             GetBatteryStatus(items.Value<string>("batteryFlag")), formula + items.Value<string>("formula"));
                                list.Add(details);
                            }
                            return list.ToArray();
                        }
                        else
                        {
                            if (msg.Contains(pwdError) || msg.Contains(userError))
                                throw new UnlicensedException(msg);
                            else
                                throw new Exception(msg ?? result);
                        }
                    }
                    else
                        throw new Exception("执行InquiryQuote方法是出现未知错误");
                }
            }
            catch (UnlicensedException ue)
            {
                throw new UnlicensedException(ue.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 电池状态
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private BatteryStatus GetBatteryStatus(string value)
        {
            // Maps the quote's batteryFlag code to BatteryStatus. Unknown codes and null fall to
            // the default branch and are treated like ALL, giving PureBattery.
            switch (value)
            {
                case "NO":
                    return BatteryStatus.NoBattery;
                case "IN":
                    return BatteryStatus.InternalBattery;
                case "WITH":
                    return BatteryStatus.Battery;
                case "ALL":
                    return BatteryStatus.PureBattery;
                default:
                    return BatteryStatus.PureBattery;
            }
        }

        /// <summary>
        /// 查询用户信息
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        public UserDetails QueryCusInfo(UserInfo userInfo)
        {
            // Loads the customer profile from queryCus.do. Success is judged by a non-blank
            // clientName rather than by the success flag. Without a clientName, a false flag is
            // classified by msg, and a true flag still ends in an exception carrying msg or the
            // raw reply.
            string result = null;
            JObject resultObj = null;

            using (WebClient webClient = new WebClient())
            {
                try
                {
                    // This local url hides the field of the same name, which is why the base
                    // address is read as this.url.
                    string url = string.Format("{0}/apiLabelPrint/queryCus.do?clientId={1}&pwd={2}", this.url, userInfo.ClientId, userInfo.Pwd);
                    result = Encoding.UTF8.GetString(webClient.DownloadData(url));
                    if (result != null)
                    {
                        resultObj = JObject.Parse(result);
                        if (!string.IsNullOrWhiteSpace(resultObj.Value<string>("clientName")))
                        {
                            // creditLimit is read with Value<decimal>, so a missing key yields 0
                            // instead of an error.
                            return new UserDetails(resultObj.Value<string>("clientId"), resultObj.Value<string>("clientName"),
                                                   resultObj.Value<string>("clientAddr"), resultObj.Value<string>("tel"), resultObj.Value<string>("qq"),
                                                   resultObj.Value<decimal>("creditLimit"), resultObj.Value<string>("email"));
                        }
                        else
                        {
                            if (!resultObj.Value<bool>("success"))
                            {
                                string msg = resultObj.Value<string>("msg");
                                if (msg.Contains(pwdError) || msg.Contains(userError))
                                    throw new UnlicensedException(msg);
                                else
                                    throw new Exception(msg ?? result);
                            }
                            else
                                throw new Exception(resultObj.Value<string>("msg") ?? result);
                        }
                    }
                    else
                        throw new Exception("执行QueryCusInfo方法是出现未知错误");
                }
                catch (UnlicensedException ue)
                {
                    throw new UnlicensedException(ue.Message);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 修改用户信息
        /// </summary>
        /// <returns></returns>
        public bool UpdateUserInfo(UserInfo userInfo, string info)
        {
            // This deserialization runs before the try block, so any exception it raises is not
            // rewrapped by the catches below.
            var model = JSON.GTA.Utilities.SerializeHelper.DeserializeString<ChangeUserViewModel>(info, Utilities.SerializeType.JSONSerializer);
            try
            {
                string result = null;
                JObject resultObj = null;

                using (WebClient webClient = new WebClient())
                {
                    StringBuilder strPar = new StringBuilder();
                    strPar.AppendFormat("{0}/apiLabelPrint/updateCus.do?clientId={1}&pwd={2}", url, userInfo.ClientId, userInfo.Pwd);
                    // Only non-blank fields are sent. With a null model, or with all fields blank,
                    // the request carries just the credentials, which is the same request
                    // UserVerfy sends.
                    if (model != null)
                    {
                        if (!string.IsNullOrWhiteSpace(model.Address))
                        {
                            strPar.AppendFormat("&clientAddr={0}", model.Address);
                        }
                        if (!string.IsNullOrWhiteSpace(model.Tel))
                        {
                            strPar.AppendFormat("&tel={0}", model.Tel);
                        }
                        if (!string.IsNullOrWhiteSpace(model.QQ))
                        {
                            strPar.AppendFormat("&qq={0}", model.QQ);
                        }
                        if (!string.IsNullOrWhiteSpace(model.Email))
                        {
                            strPar.AppendFormat("&email={0}", model.Email);
                        }
                    }

                    string sar = strPar.ToString();

                    result = Encoding.UTF8.GetString(webClient.DownloadData(sar));
                    if (result != null)
                    {
                        resultObj = JObject.Parse(result);
                        // Both keys are read through the indexer, so a reply lacking success or
                        // msg throws here, and the general catch rewraps it.
                        bool flag = resultObj["success"].Value<bool>();
                        string msg = resultObj["msg"].Value<string>();
                        // A true flag alone is not enough: msg must also contain the success text,
                        // or the reply is handled as a failure.
                        if (flag && msg.Contains("操作成功"))
                            return true;
                        else
                        {
                            msg = resultObj.Value<string>("msg");
                            if (msg.Contains(pwdError) || msg.Contains(userError))
                                throw new UnlicensedException(msg);
                            else
                                throw new Exception(msg ?? result);
                        }
                    }
                    else
                        throw new Exception("UpdateUserInfo方法有未知错误");
                }
            }
            catch (UnlicensedException ue)
            {
                throw new UnlicensedException(ue.Message);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 用户充值
        /// </summary>
        /// <param name="user"></param>
        /// <param name="amt"></param>
        public string AddFund(UserInfo user, decimal amt)
        {
            // Arguments are checked before any request is made. An amount of zero or below is
            // refused locally with ArgumentOutOfRangeException.
            if (user == null) throw new ArgumentNullException("user");
            if (amt <= 0) throw new ArgumentOutOfRangeException("amt");

            string result = null;
            using (WebClient webClient = new WebClient())
            {
                try
                {
                    StringBuilder strPar = new StringBuilder();
                    // amt is formatted with the current culture, so the decimal separator in the
                    // URL follows the machine's settings.
                    strPar.AppendFormat("{0}/apiLabelPrint/addFund.do?clientId={1}&pwd={2}&amt={3}", url, user.ClientId, user.Pwd, amt);
                    string req = strPar.ToString();
                    result = Encoding.UTF8.GetString(webClient.DownloadData(req));

                    if (result != null)
                    {
                        JObject resultObj = JObject.Parse(result);
                        if (resultObj.Value<bool>("success"))
                        {
                            // On success the return value is the server's msg text, not a fixed
                            // confirmation.
                            return resultObj.Value<string>("msg");
                        }
                        else
                        {
                            string msg = resultObj.Value<string>("msg");
                            if (msg.Contains(pwdError) || msg.Contains(userError))
                                throw new UnlicensedException(msg);
                            else
                                throw new Exception(msg ?? result);
                        }
                    }
                    else
                        throw new Exception("执行addFund方法是出现未知错误");
                }
                catch (UnlicensedException ue)
                {
                    throw new UnlicensedException(ue.Message);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 查询款项记录
        /// </summary>
        /// <returns></returns>
        public ListResult<QueryFundViewModel> QueryFund(UserInfo userInfo, int pageIndex, int pageSize)
        {
            // Pages through the customer's fund records via queryFund.do. The window is capped at
            // 50 rows in total, the same way the paged LogisitcsQuery caps at
            // queryCondition.Limit.
            ObservableCollection<QueryFundViewModel> list = new ObservableCollection<QueryFundViewModel>();
            string result = null;
            JObject resultObj = null;

            using (WebClient webClient = new WebClient())
            {
                try
                {
                    StringBuilder strPar = new StringBuilder();
                    strPar.AppendFormat("{0}/apiLabelPrint/queryFund.do?clientId={1}&pwd={2}", url, userInfo.ClientId, userInfo.Pwd, pageIndex, pageSize);
                    strPar.AppendFormat("&start={0}", (pageIndex - 1) * pageSize);
                    // With pageSize 20, page 1 asks for 20 rows, page 2 for 20, and page 3 for
                    // 50-40=10.
                    strPar.AppendFormat("&limit={0}", (pageIndex * pageSize > 50 ? 50 - (pageSize * (pageIndex - 1)) : pageSize));
                    string req = strPar.ToString();
                    result = Encoding.UTF8.GetString(webClient.DownloadData(req));

                    if (result != null)
                    {
                        resultObj = JObject.Parse(result);
                        if (resultObj.Value<bool>("success"))
                        {
                            int queryCount = resultObj.Value<int>("total");
                            if (queryCount > 0)
                            {
                                foreach (JToken items in resultObj.Value<JArray>("data"))
                                {
                                    list.Add(GetFundItemInstance(items));
                                }
                                // The reported total is the server total or pageSize, whichever is
                                // larger. With total 7 and pageSize 20, the result claims 20.
                                return new ListResult<QueryFundViewModel>(list.ToArray(), pageIndex, pageSize, queryCount > pageSize ? queryCount : pageSize);
                            }
                        }
                        else
                        {
                            string msg = resultObj.Value<string>("msg");
                            if (msg.Contains(pwdError) || msg.Contains(userError))
                                throw new UnlicensedException(msg);
                            else
                                throw new Exception(msg ?? result);
                        }
                    }
                    // Reached both when a successful reply reports total 0 and when the reply text
                    // is null, so an empty fund history surfaces as this exception.
                    throw new Exception("执行QueryFund(查询款项)方法是出现未知错误");
                }
                catch (UnlicensedException ue)
                {
                    throw new UnlicensedException(ue.Message);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 款项记录初始化实例
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        private QueryFundViewModel GetFundItemInstance(JToken items)
        {
            // Maps one fund row. Every field is read through the indexer, so a row missing any of
            // these keys throws. A status of "0" shows as pending and every other value as
            // confirmed, and billNo gets a label prefix.
            return new QueryFundViewModel()
            {
                ClientName = items["clientName"].Value<string>(),
                AccountNo = items["accountNo"].Value<string>(),
                PayStatus = items["status"].Value<string>() == "0" ? "待确认" : "已确认",
                AccountName = items["accountName"].Value<string>(),
                BillNo = "单据号：" + items["billNo"].Value<string>(),
                Tm = items["tm"].Value<DateTime>(),
                FundDate = items["fundDate"].Value<DateTime>(),
                BillAmount = items["billAmount"].Value<double>(),
                Amount = items["amount"].Value<decimal>(),
                Amount1 = items["amount1"].Value<decimal>(),
                FundType = items["fundType"].Value<string>(),
                FundUse = items["fundUse"].Value<string>(),
                ChangeRate = items["changeRate"].Value<decimal>(),
                Uuid = items["uuid"].Value<string>()
            };
        }

        /// <summary>
        /// 查询余额
        /// </summary>
        /// <returns></returns>
        public decimal QueryCustomerbalance(UserInfo userInfo)
        {
            // Reads the account balance from map.totalAmt of the queryCustomerbalance reply. A
            // success reply without a map object is treated as an error rather than as a zero
            // balance.
            string result = null;
            JObject resultObj = null;
            using (WebClient webClient = new WebClient())
            {
                try
                {
                    string url = string.Format("{0}/apiLabelPrint/queryCustomerbalance?clientId={1}&pwd={2}", this.url, userInfo.ClientId, userInfo.Pwd);
                    result = Encoding.UTF8.GetString(webClient.DownloadData(url));
                    if (result != null)
                    {
                        resultObj = JObject.Parse(result);
                        // msg is read before the success check, but only the failure branch uses
                        // it, to classify the error.
                        string msg = resultObj.Value<string>("msg");
                        if (resultObj.Value<bool>("success"))
                        {
                            JObject map = resultObj.Value<JObject>("map");
                            if (map != null)
                                return map.Value<decimal>("totalAmt");
                            else
                                throw new Exception("没有查到对应的余额");
                        }
                        else
                        {
                            if (msg.Contains(pwdError) || msg.Contains(userError))
                                throw new UnlicensedException(msg);
                            else
                                throw new Exception(msg ?? result);
                        }
                    }
                    else
                        throw new Exception("执行QueryCusInfo方法是出现未知错误");
                }
                catch (UnlicensedException ue)
                {
                    throw new UnlicensedException(ue.Message);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 充值确认
        /// </summary>
        public bool ConfirmFund(string uuid, string amt)
        {
            // Confirms a recharge by uuid and amount. Unlike the other calls it sends no client
            // credentials; the request carries a sign parameter computed with
            // StringUtility.StringToMD5Hash over the uuid and amt pair.
            string result = null;
            JObject resultObj = null;
            using (WebClient webClient = new WebClient())
            {
                try
                {
                    StringBuilder strPar = new StringBuilder();
                    // The signed text repeats the uuid and amt exactly as they appear in the URL
                    // below, in the same order.
                    string str1 = string.Format("uuid={0}&amt={1}{2}", uuid, amt, "");
                    string md5 = StringUtility.StringToMD5Hash(str1);
                    strPar.AppendFormat("{0}/apiLabelPrint/confirmFund.do?uuid={1}&amt={2}&sign={3}", url, uuid, amt, md5);
                    result = Encoding.UTF8.GetString(webClient.DownloadData(strPar.ToString()));
                    if (result != null)
                    {
                        resultObj = JObject.Parse(result);
                        // A false flag raises the server's msg as the message. No credentials are
                        // involved, so there is no UnlicensedException path here.
                        if (resultObj["success"].Value<bool>())
                            return true;
                        else
                            throw new Exception(resultObj["msg"].Value<string>());
                    }
                    else
                        return false;
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 删除运单
        /// </summary>
        /// <param name="userInfo"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool DelParcel(UserInfo userInfo, int id)
        {
            // Deletes one parcel by its numeric carrier id, the kind the reference-number overload
            // of LogisitcsQuery returns. Any reply with a true success flag returns true.
            string result = null;
            using (WebClient webClient = new WebClient())
            {
                try
                {
                    StringBuilder strPar = new StringBuilder();
                    strPar.AppendFormat("{0}/apiLabelPrint/delParcel.do?clientId={1}&pwd={2}&id={3}", url, userInfo.ClientId, userInfo.Pwd, id);
                    result = Encoding.UTF8.GetString(webClient.DownloadData(strPar.ToString()));
                    if (result != null)
                    {
                        //订单字符串转成对象
                        JObject resultObj = JObject.Parse(result);
                        string msg = resultObj.Value<string>("msg");
                        if (resultObj.Value<bool>("success"))
                            return true;
                        else
                        {
                            if (msg.Contains(pwdError) || msg.Contains(userError))
                                throw new UnlicensedException(msg);
                            else
                                throw new Exception(msg ?? result);
                        }
                    }
                    else
                        throw new Exception("DelParcel方法出现未知错误");
                }
                catch (UnlicensedException ue)
                {
                    throw new UnlicensedException(ue.Message);
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);
                }
            }
        }
        /// <summary>
        /// 提交订单
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        public bool SubmitOrder(UserInfo userInfo, GlobOrder order, out string error)
        {
            // Creates a parcel over SOAP and, once the carrier accepts it, immediately fetches its
            // tracking number. The method never throws: every failure returns false with the
            // reason in error.
            error = string.Empty;
            try
            {
                using (var wc = new WebClient())
                {
                    string args = BuildDataForCreateOrder(userInfo, order);
                    string xml = null;

                    // Headers are set before UploadData because a WebClient applies them to the
                    // next request it sends.
                    wc.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
                    wc.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    xml = Encoding.UTF8.GetString(
                        wc.UploadData(
                            SoapUri,
                                "POST",
                                Encoding.UTF8.GetBytes(args)));
                    var doc = new XmlDocument();
                    doc.LoadXml(xml);

                    // The text of the success element is compared with "true" ignoring case.
                    if (string.Compare(doc.GetElementInnerText("success").ToLower(), "true", true) == 0)
                    {
                        // The reply's refNo drives the tracking lookup. QueryLogistics throws when
                        // no tracking number comes back, and the outer catch then returns false
                        // even though the parcel was already accepted.
                        string ordnum = doc.GetElementInnerText("refNo");
                        string tracknum = QueryLogistics(userInfo, ordnum);
                        // The tracking number is written onto the order's Source, so the caller
                        // sees the result through the order object it passed in.
                        order.Source.NewLogistics = new LogisticsResult2(tracknum, order.Channel);

                        return true;
                    }
                    else
                    {
                        // The message comes first, with the error code in parentheses after it.
                        error = error + string.Format("{1}({0})", doc.GetElementInnerText("errorCode"), doc.GetElementInnerText("errorMsg"));
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // The error text carries both the message and the full exception text, including
                // the stack trace.
                error = string.Format("错误信息：{0}，错误堆栈{1}", ex.Message, ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// 构建订单添加的XML
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private string BuildDataForCreateOrder(UserInfo userInfo, GlobOrder order)
        {
            // Produces the SOAP envelope for addParcelService: the credentials, then a parcelList
            // holding the address, weight and per-product fields. It also renames one channel on
            // order.Channel, so this call changes the caller's order.
            string args = string.Empty;
            try
            {
                using (StringWriter sw = new StringWriter())
                {
                    XmlTextWriter w = new XmlTextWriter(sw);
                    w.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");//<s:Envelope
                    w.WriteStartElement("s", "Body", null); //<s:Body
                    w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");//xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance"
                    w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");//xmlns:xsd="http://www.w3.org/2001/XMLSchema"
                    w.WriteStartElement("addParcelService", "http://cxf.pl/");//<addParcelService 

                    w.WriteStartElement("companyID", "");//<companyID>
                    w.WriteValue(userInfo.ClientId);
                    w.WriteEndElement();//</companyID>

                    w.WriteStartElement("pwd", "");//<pwd>
                    w.WriteValue(userInfo.Pwd);
                    w.WriteEndElement();//</pwd>

                    w.WriteStartElement("parcelList", "");

                    // WriteElement skips blank values, so fields given an empty string, such as
                    // vsnumber and apTdate, are left out of the XML rather than sent empty.
                    WriteElement(w, "vsnumber", "");
                    WriteElement(w, "apTdate", "");
                    // This channel name is renamed before the lookup, so the key of the renamed
                    // channel is what gets sent, and the change stays on the order object.
                    if (order.Channel == "俄特快专线")
                    {
                        order.Channel = "俄罗斯专线";
                    }
                    // The channel key comes from GlobContext.Current.Channels, matched by display
                    // name. If no channel matches, FirstOrDefault yields null, reading Key throws,
                    // and the catch below rewraps the error.
                    WriteElement(w, "apmethod", GlobContext.Current.Channels.FirstOrDefault(o => o.Name == order.Channel).Key);
                    WriteElement(w, "apname", order.ContactName);
                    WriteElement(w, "apaddress", order.Street);
                    WriteElement(w, "address2", order.Street2);
                    WriteElement(w, "city", order.City);
                    WriteElement(w, "province", order.Province);
                    string format = order.Country.Code;
                    if (format.CompareTo("MNE") == 0)
                    {
                        format = "ME";
                    }
                    if (format.CompareTo("SRB") == 0)
                    {
                        format = "RS";
                    }
                    WriteElement(w, "apdestination", format);
                    WriteElement(w, "aplabel", "");
                    WriteElement(w, "apnote", order.Remark);
                    WriteElement(w, "apBuyerID", "");
                    WriteElement(w, "apItemurl", "");
                    WriteElement(w, "actualWeight", order.Weight.ToString());
                    WriteElement(w, "apItemTitle", order.SkuCodes);
                    WriteElement(w, "apTransactionID", "");
                    WriteElement(w, "apFromEmail", order.Email);
                    WriteElement(w, "ebayID", "");
                    WriteElement(w, "apTel", order.Phone);
                    WriteElement(w, "apTel2", "");
                    WriteElement(w, "zipCode", order.Postcode);
                    WriteElement(w, "refNo", order.Number);
                    WriteElement(w, "apinsurance", "");
                    WriteElement(w, "aptype", "");

                    //产品
                    {
                        // The product lists are filled in parallel, one entry per product in the
                        // same order, and each list is sent as a single semicolon-joined string.
                        // Position n in every list therefore refers to the same product; two
                        // products with counts 2 and 1 give apquantitys "2;1".
                        List<string> productNames = new List<string>(),
                            counts = new List<string>(),
                            values = new List<string>(),
                            weights = new List<string>(),
                            enName = new List<string>(),
                            skuProperties = new List<string>(), imageUrl = new List<string>();
                        foreach (var prd in order.ContainProduct)
                        {
                            if (!string.IsNullOrWhiteSpace(prd.Sku))
                            {
                                // When a SKU is present the description is "CnName(Sku)";
                                // otherwise it is the CnName value alone.
                                productNames.Add(string.Format("{0}({1})", prd.CnName, prd.Sku));
                            }
                            else
                            {
                                productNames.Add(prd.CnName);
                            }

                            counts.Add(prd.Count.ToString());
                            values.Add(prd.DelcareValue.ToString());
                            weights.Add(prd.Weigth.ToString());
                            enName.Add(prd.EnName);
                            skuProperties.Add(prd.SkuProperties);
                            imageUrl.Add(prd.ImagUrl);
                        }
                        WriteElement(w, "apdescriptions", string.Join(";", productNames.ToArray()));
                        //报关品名（英文）
                        WriteElement(w, "customsArticleNames", string.Join(";", enName.ToArray()));
                        WriteElement(w, "apquantitys", string.Join(";", counts.ToArray()));
                        WriteElement(w, "apweights", string.Join(";", weights.ToArray()));
                        WriteElement(w, "apvalues", string.Join(";", values.ToArray()));
                        WriteElement(w, "sku", string.Join(";", skuProperties.ToArray()));
                        WriteElement(w, "imageUrl", string.Join(";", imageUrl.ToArray()));
                    }


                    w.WriteEndElement();//</parcelList>

                    w.WriteEndElement(); //</addParcelService
                    w.WriteEndElement();//</S:Body
                    w.WriteEndElement();//</S:Envelope>
                    // The writer is flushed before the StringWriter is read, so all written XML is
                    // in its buffer. Any failure in building is rewrapped by the catch below, with
                    // the full exception text as the message.
                    w.Flush();
                    w.Close();
                    args = sw.ToString();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.ToString());
            }

            return args;
        }

        /// <summary>
        /// 快捷写入XML节点的方法（因为在构建XML节点的过程中需要重复部分代码，为了减轻代码的冗余所以整理一个快捷方法）
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        private void WriteElement(XmlTextWriter writer, string name, string value)
        {
            // Blank values (null, empty or whitespace) produce no element at all, not an empty
            // one.
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }

        /// <summary>
        /// 查询运输方式
        /// </summary>
        /// <param name="userInfo">当前的用户</param>
        /// <returns></returns>
        public ChannelBasic[] QueryShipType(UserInfo userInfo)
        {
            // Lists the shipping methods available to the user through the queryShipType SOAP
            // call. A null user yields null instead of an array.
            List<ChannelBasic> list = new List<ChannelBasic>();
            try
            {
                if (userInfo == null)
                {
                    return null;
                }
                string args = GetWaydata(userInfo);

                using (var wc = new WebClient())
                {
                    wc.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
                    wc.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    string xml = Encoding.UTF8.GetString(wc.UploadData(SoapUri, "POST", Encoding.UTF8.GetBytes(args)));
                    if (xml != null)
                    {
                        XmlDocument docInfo = new XmlDocument();
                        docInfo.LoadXml(xml);
                        // The response is queried with XPath, so the envelope and service
                        // namespaces need prefixes registered here. These prefixes only have to
                        // match the XPath expression below, not the prefixes used in the reply.
                        XmlNamespaceManager nsmgr = new XmlNamespaceManager(docInfo.NameTable);
                        nsmgr.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                        nsmgr.AddNamespace("ns2", "http://cxf.pl/");

                        XmlNode shippingMethods = docInfo.SelectSingleNode("/soap:Envelope/soap:Body/ns2:queryShipTypeResponse", nsmgr);

                        // Each child of queryShipTypeResponse is one shipping method. Its own
                        // children are read by position into a five-slot array, and the first
                        // three become the ChannelBasic, so the order of those elements in the
                        // reply matters.
                        foreach (XmlNode childNode in shippingMethods.ChildNodes)
                        {
                            string[] data = new string[5];
                            int index = 0;
                            foreach (XmlNode node in childNode)
                            {
                                data[index] = node.InnerText;
                                index++;
                            }
                            list.Add(new ChannelBasic(data[0], data[1], data[2]));
                        }
                        return list.ToArray();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return list.ToArray();
        }

        /// <summary>
        /// 构建查询运输方式的XML
        /// </summary>
        /// <param name="userInfo"></param>
        /// <returns></returns>
        private string GetWaydata(UserInfo userInfo)
        {
            // Envelope for queryShipType, carrying only companyID and pwd. The three final closing
            // calls end the operation element, then Body, then Envelope.
            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter w = new XmlTextWriter(sw);
                w.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                w.WriteStartElement("s", "Body", null);
                w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                w.WriteStartElement("queryShipType", "http://cxf.pl/");
                w.WriteStartElement("companyID", "");
                w.WriteValue(userInfo.ClientId);
                w.WriteEndElement();
                w.WriteStartElement("pwd", "");
                w.WriteValue(userInfo.Pwd);
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
                return sw.ToString();
            }
        }

        /// <summary>
        /// 查询追踪号
        /// </summary>
        /// <param name="userInfo"></param>
        /// <param name="number"></param>
        public string QueryLogistics(UserInfo userInfo, string number)
        {
            // Fetches the tracking number for one reference number through forecastByRefNoService.
            // A blank trackingNo is turned into an exception carrying the reply's errorMsg, and
            // every failure is rewrapped as a plain Exception.
            try
            {
                string args = BuildLogisticsQueryData(userInfo, number);

                using (var wc = new WebClient())
                {
                    wc.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
                    wc.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    string xml = Encoding.UTF8.GetString(
                        wc.UploadData(
                            SoapUri,
                                "POST",
                                Encoding.UTF8.GetBytes(args)));

                    if (xml != null)
                    {
                        var doc = new XmlDocument();
                        doc.LoadXml(xml);

                        if (!string.IsNullOrWhiteSpace(doc.GetElementInnerText("trackingNo").Trim()))
                            return doc.GetElementInnerText("trackingNo") ?? "";
                        else
                            throw new Exception(doc.GetElementInnerText("errorMsg"));
                    }
                    else
                        throw new Exception(string.Format("订单{0}更新物流失败", number));
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        /// <summary>
        /// Builds the forecastByRefNoService envelope with one arrayOfString entry under refNos. A
        /// blank number leaves refNos empty, because WriteElement skips it.
        /// </summary>
        private string BuildLogisticsQueryData(UserInfo userInfo, string number)
        {
            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter w = new XmlTextWriter(sw);
                w.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                w.WriteStartElement("s", "Body", null);
                w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                w.WriteStartElement("forecastByRefNoService", "http://cxf.pl/");

                w.WriteStartElement("companyID", "");
                w.WriteValue(userInfo.ClientId);
                w.WriteEndElement();

                w.WriteStartElement("pwd", "");
                w.WriteValue(userInfo.Pwd);
                w.WriteEndElement();

                w.WriteStartElement("refNos", "");
                WriteElement(w, "arrayOfString", number);
                w.WriteEndElement();

                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
                return sw.ToString();
            }
        }

        private enum ForecastType
        {
            ForecastService,
            ForecastByRefNoService
        }

        /// <summary>
        /// 根据数据到接口查询对应的物流
        /// </summary>
        /// <param name="usrInfo"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        public List<ChannelDetails> Optimality(UserInfo usrInfo, OrderOptimality param)
        {
            // Requests quotes from the one-key endpoint for the options in param. The reply is a
            // JSON array, and each element must report success together with the success text. The
            // first failing element aborts the whole call, and a successful element without data
            // is reported as a likely zero order weight.
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    List<ChannelDetails> list = new List<ChannelDetails>();
                    string strPar = BuildOptimalityData(usrInfo, param);
                    string req = this.optimalityUrl + strPar;
                    string result = Encoding.UTF8.GetString(webClient.DownloadData(req));

                    if (result != null)
                    {
                        foreach (var resultObj in JArray.Parse(result))
                        {
                            if (resultObj.Value<bool>("success") && resultObj.Value<string>("msg").Contains("操作成功!"))
                            {
                                // Each successful element holds one quote object under map.data,
                                // not an array as in InquiryQuote.
                                JObject data = resultObj.Value<JObject>("map").Value<JObject>("data");
                                if (data == null)
                                {
                                    throw new Exception("找不到对应的物流，请查看是否订单重量为0");
                                }
                                byte minDay = string.IsNullOrWhiteSpace(data.Value<string>("minDay")) ? (byte)0 : data.Value<byte>("minDay");
                                byte maxDay = string.IsNullOrWhiteSpace(data.Value<string>("maxDay")) ? (byte)0 : data.Value<byte>("maxDay");
                                // The country name and the refund and battery settings come from
                                // the request, not from the reply. The price goes in the sixth
                                // argument with 0 in the fifth, whereas InquiryQuote fills both
                                // from the reply.
                                list.Add(new ChannelDetails(data.Value<string>("shipName"), param.CountryCn,
                            minDay, maxDay, 0, data.Value<double>("amt"),
                                param.IsSupportRefund, param.BatteryStatus, data.Value<string>("formula")));
                            }
                            else
                            {
                                string msg = resultObj.Value<string>("msg");
                                // Besides the credential check, a "no quote found" message gets a
                                // hint about zero weight appended to it.
                                if (msg.Contains(pwdError) || msg.Contains(userError))
                                    throw new UnlicensedException(msg);
                                else if (msg.Contains("找不到报价"))
                                    throw new Exception(string.Format("{0},请查看是否订单重量为0", msg));
                                else
                                    throw new Exception(msg ?? result);
                            }
                        }
                        return list;
                    }
                }
            }
            catch (UnlicensedException ue)
            {
                throw new UnlicensedException(ue.Message);
            }
            catch (WebException webex)
            {
                // On an HTTP error status the response body is read. A non-blank body is parsed as
                // JSON, and its msg, or the raw body, becomes the message. Exceptions raised
                // inside this catch, including a parse failure on a non-JSON body, leave the
                // method directly and skip the general catch below.
                if (webex.Response != null)
                {
                    using (StreamReader sr = new StreamReader(webex.Response.GetResponseStream(), Encoding.UTF8))
                    {
                        string str = sr.ReadToEnd();
                        if (string.IsNullOrWhiteSpace(str))
                        {
                            throw webex;
                        }
                        else
                        {
                            throw new Exception(JObject.Parse(str).Value<string>("msg") ?? str);
                        }
                    }
                }
                else
                {
                    throw webex;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return null;
        }

        /// <summary>
        /// 构建数据
        /// </summary>
        /// <param name="usrInfo"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private string BuildOptimalityData(UserInfo usrInfo, OrderOptimality param)
        {
            // Builds the query string for the one-key endpoint, starting with '?'. The global
            // ChannelWay setting picks the mode: DESIGNATION sends one named channel's key as
            // shipCode with an empty optimalOption, and any other mode sends param.OptimalityWay
            // with an empty shipCode.
            StringBuilder strPar = new StringBuilder();
            strPar.AppendFormat("?clientId={0}", usrInfo.ClientId);
            strPar.AppendFormat("&pwd={0}", usrInfo.Pwd);
            strPar.AppendFormat("&shipOption={0}", GlobContext.Current.Package.ChannelWay);
            // Spaces are stripped from the enum text, so a combined value printed as "A, B" is
            // sent as "A,B".
            string kind = param.ChannelKind.ToString().Replace(" ", "");

            string formatCountry = param.Country;
            if (formatCountry.CompareTo("MNE") == 0)
            {
                formatCountry = "ME";
            }
            if (formatCountry.CompareTo("SRB") == 0)
            {
                formatCountry = "RS";
            }
            if (GlobContext.Current.Package.ChannelWay == GlobSelectChannelWays.DESIGNATION)
            {
                strPar.AppendFormat("&optimalOption={0}", "");
                // The key is looked up by param.Channel's display name in the global channel list;
                // an unmatched name makes reading Key throw.
                strPar.AppendFormat("&shipCode={0}", GlobContext.Current.Channels.FirstOrDefault(t => t.Name == param.Channel).Key);
                strPar.AppendFormat("&shipType={0}", kind);
                strPar.AppendFormat("&batteryFlag={0}", param.BatteryStatus);
                strPar.AppendFormat("&backFlag={0}", param.IsSupportRefund ? "1" : "0");
                // Weight and country go under the plural keys actWeights and destCodes, each with
                // a single value here.
                strPar.AppendFormat("&actWeights={0}", param.DeclareWeight);
                strPar.AppendFormat("&destCodes={0}", formatCountry);
            }
            else
            {
                strPar.AppendFormat("&optimalOption={0}", param.OptimalityWay);
                strPar.AppendFormat("&shipType={0}", kind);
                strPar.AppendFormat("&shipCode={0}", "");
                strPar.AppendFormat("&batteryFlag={0}", param.BatteryStatus);
                strPar.AppendFormat("&backFlag={0}", param.IsSupportRefund ? "1" : "0");
                strPar.AppendFormat("&actWeights={0}", param.DeclareWeight);
                strPar.AppendFormat("&destCodes={0}", formatCountry);
            }
            return strPar.ToString();
        }
        /// <summary>
        /// 根据指定方式验证的运输方式是否可行
        /// </summary>
        /// <param name="usrInfo"></param>
        /// <param name="orderBasic"></param>
        /// <returns></returns>
        public List<ChannelDetails> VerfyWays(UserInfo usrInfo, OrderBasic orderBasic)
        {
            // Checks one designated channel for an order through the same one-key endpoint. Unlike
            // Optimality, the success flag alone is enough, a success element without data is an
            // error, and there is no general catch, so other exceptions keep their original type.
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    List<ChannelDetails> list = new List<ChannelDetails>();
                    string strPar = BuildVerfyWaysData(usrInfo, orderBasic);
                    string req = this.optimalityUrl + strPar;
                    string result = Encoding.UTF8.GetString(webClient.DownloadData(req));
                    if (result != null)
                    {
                        foreach (var resultObj in JArray.Parse(result))
                        {
                            string msg = resultObj.Value<string>("msg");
                            if (resultObj.Value<bool>("success"))
                            {
                                JObject data = resultObj.Value<JObject>("map").Value<JObject>("data");
                                if (data != null)
                                {
                                    byte minDay = string.IsNullOrWhiteSpace(data.Value<string>("minDay")) ? (byte)0 : data.Value<byte>("minDay");
                                    byte maxDay = string.IsNullOrWhiteSpace(data.Value<string>("maxDay")) ? (byte)0 : data.Value<byte>("maxDay");
                                    list.Add(new ChannelDetails(data.Value<string>("shipName"), orderBasic.CountryCn,
                                minDay, maxDay, 0, data.Value<double>("amt"),
                                    orderBasic.IsSupportRefund, orderBasic.BatteryStatus, data.Value<string>("formula")));
                                }
                                else
                                {
                                    throw new Exception("该物流没有对应报价信息，请查看是否订单重量为0");
                                }
                            }
                            else
                            {
                                if (msg.Contains(pwdError) || msg.Contains(userError))
                                    throw new UnlicensedException(msg);
                                else
                                    throw new Exception(msg ?? result);
                            }
                        }
                        return list;
                    }
                    // Reached only when the decoded reply is null.
                    throw new Exception("VerfyWays验证物流渠道方法出现未知错误");
                }
            }
            catch (UnlicensedException ue)
            {
                throw new UnlicensedException(ue.Message);
            }
            catch (WebException webex)
            {
                // Same error-body handling as Optimality: when present, the body's msg, or the raw
                // body, replaces the WebException.
                if (webex.Response != null)
                {
                    using (StreamReader sr = new StreamReader(webex.Response.GetResponseStream(), Encoding.UTF8))
                    {
                        string str = sr.ReadToEnd();
                        if (string.IsNullOrWhiteSpace(str))
                        {
                            throw webex;
                        }
                        else
                        {
                            throw new Exception(JObject.Parse(str).Value<string>("msg") ?? str);
                        }
                    }
                }
                else
                {
                    throw webex;
                }
            }
        }

        /// <summary>
        /// 创建验证数据
        /// </summary>
        /// <param name="usrInfo"></param>
        /// <param name="param"></param>
        /// <returns></returns>
        private string BuildVerfyWaysData(UserInfo usrInfo, OrderBasic param)
        {
            // Always builds a DESIGNATION request. param.Channel is sent directly as shipCode
            // without the channel-list lookup that BuildOptimalityData performs, and shipType is
            // left empty.
            StringBuilder strPar = new StringBuilder();
            strPar.AppendFormat("?clientId={0}", usrInfo.ClientId);
            strPar.AppendFormat("&pwd={0}", usrInfo.Pwd);
            strPar.AppendFormat("&shipOption={0}", GlobSelectChannelWays.DESIGNATION);

            string formatCountry = param.Country;
            if (formatCountry.CompareTo("MNE") == 0)
            {
                formatCountry = "ME";
            }
            if (formatCountry.CompareTo("SRB") == 0)
            {
                formatCountry = "RS";
            }
            {
                strPar.AppendFormat("&optimalOption={0}", "");
                strPar.AppendFormat("&shipCode={0}", param.Channel);
                strPar.AppendFormat("&shipType={0}", "");
                strPar.AppendFormat("&batteryFlag={0}", param.BatteryStatus);
                strPar.AppendFormat("&backFlag={0}", param.IsSupportRefund ? "1" : "0");
                strPar.AppendFormat("&actWeights={0}", param.DeclareWeight);
                strPar.AppendFormat("&destCodes={0}", formatCountry);
            }
            return strPar.ToString();
        }

        /// <summary>
        /// 添加提货单
        /// </summary>
        public bool AddDeliveryNotice(UserInfo userInfo, Lading la)
        {
            // Submits a pickup request. The credentials travel in the URL and the pickup details
            // in a form-style body sent with UploadData, which uses POST when no method is given.
            string result = null;
            using (WebClient webClient = new WebClient())
            {
                try
                {
                    // PickUpDate is split into a yyyy-MM-dd date and a 24-hour HH:mm time, so 2:05
                    // pm becomes 14:05.
                    string date = la.PickUpDate.ToString("yyyy-MM-dd");
                    string time = la.PickUpDate.ToString("HH:mm");
                    StringBuilder strPar = new StringBuilder();
                    StringBuilder str = new StringBuilder();
                    strPar.AppendFormat("{0}/apiLabelPrint/addDeliveryNotice.do?clientId={1}&pwd={2}", url, userInfo.ClientId, userInfo.Pwd);
                    str.AppendFormat("deliveryDate={0}", date);
                    str.AppendFormat("&deliveryTm={0}", time);
                    str.AppendFormat("&concat={0}", la.Name);
                    str.AppendFormat("&tel={0}", la.Tel);
                    str.AppendFormat("&addr={0}", la.Addr);
                    str.AppendFormat("&deliveryNote={0}", la.Remark);
                    result = Encoding.UTF8.GetString(webClient.UploadData(strPar.ToString(), Encoding.UTF8.GetBytes(str.ToString())));
                    if (result != null)
                    {
                        JObject resultObj = JObject.Parse(result);
                        string msg = resultObj.Value<string>("msg");
                        if (resultObj.Value<bool>("success"))
                            return true;
                        else
                        {
                            if (msg.Contains(pwdError) || msg.Contains(userError))
                                throw new UnlicensedException(msg);
                            else
                                throw new Exception(msg ?? result);
                        }
                    }
                    else
                        throw new Exception("AddDeliveryNotice提交提货单出现未知错误");
                }
                catch (UnlicensedException ue)
                {
                    throw new UnlicensedException(ue.Message);
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 获取充值优惠页面的地址
        /// </summary>
        public string GetPreferentialURL(UserInfo userInfo)
        {
            // Returns the msg of a successful queryPreferential.do reply as the page address.
            // There is no try block, so network and JSON errors reach the caller with their own
            // types.
            using (WebClient webClient = new WebClient())
            {
                string result = Encoding.UTF8.GetString(webClient.DownloadData(string.Format("{0}/apiLabelPrint/queryPreferential.do?clientId={1}&pwd={2}", url, userInfo.ClientId, userInfo.Pwd)));
                JObject resultObj = JObject.Parse(result);
                string msg = resultObj.Value<string>("msg");
                if (resultObj.Value<bool>("success"))
                    return msg;
                if (msg.Contains(pwdError) || msg.Contains(userError))
                    throw new UnlicensedException(msg);
                throw new Exception(msg ?? result);
            }
        }

        /// <summary>
        /// 登陆，根据用户名和密码获取用户信息
        /// </summary>
        /// <param name="name"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public UserInfo Login(string name, string password)
        {
            // Exchanges a user name and password for a UserInfo. It is built from the values in
            // the reply's map (userName, password, clientSimpleName), not from the arguments
            // passed in.
            string result = null;
            JObject resultObj = null;
            using (WebClient webClient = new WebClient())
            {
                try
                {
                    StringBuilder strPar = new StringBuilder();
                    strPar.AppendFormat("{0}/apiLabelPrint/queryTokenInfo.do?userName={1}&pwd={2}", url, name, password);
                    result = Encoding.UTF8.GetString(webClient.DownloadData(strPar.ToString()));
                    if (result != null)
                    {
                        resultObj = JObject.Parse(result);
                        // Both the flag and the success text are required. Any failure here,
                        // including bad credentials, becomes a plain Exception, never
                        // UnlicensedException.
                        if (resultObj.Value<bool>("success") && resultObj.Value<string>("msg").Contains("操作成功"))
                        {
                            JObject data = resultObj["map"].Value<JObject>();
                            string clientSimpleName = data.Value<string>("clientSimpleName");
                            return new UserInfo(data.Value<string>("userName"), data.Value<string>("password"), clientSimpleName);
                        }
                        else
                            throw new Exception(resultObj["msg"].Value<string>());
                    }
                    else
                        throw new Exception("Login登陆方法出现未知错误");
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 用户认证
        /// </summary>
        /// <returns></returns>
        public bool UserVerfy(string clientId, string pwd)
        {
            // Checks credentials by calling updateCus.do with no fields to change and returning
            // the reply's success flag. Transport and parse failures are rewrapped as plain
            // Exception.
            string result = null;
            using (WebClient webClient = new WebClient())
            {
                try
                {
                    StringBuilder strPar = new StringBuilder();
                    strPar.AppendFormat("{0}/apiLabelPrint/updateCus.do?clientId={1}&pwd={2}", url, clientId, pwd);
                    string req = strPar.ToString();
                    result = Encoding.UTF8.GetString(webClient.DownloadData(req));
                    if (result != null)
                    {
                        JObject resultObj = JObject.Parse(result);
                        bool flag = resultObj["success"].Value<bool>();
                        string msg = resultObj["msg"].Value<string>();
                        if (flag)
                        {
                            if (msg.Contains("操作成功"))
                                return flag;
                            else
                                return flag;
                        }
                        else
                            return flag;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
            // Reached only when the decoded reply is null.
            return false;
        }
    }
}
