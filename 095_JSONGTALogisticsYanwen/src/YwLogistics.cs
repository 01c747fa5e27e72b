/*
 * Connects the shared logistics interfaces to the Yanwen service. Order submission posts an XML
 * document built from a YwOrder, and tracking lookup and label download post JSON to URLs from
 * Helper.GetUrL. Each network call reads the accounts from Helper.GetAccounts and picks one, by
 * default the first flagged IsOpen. A successful submission stores a PostAccountId of the form
 * "epcode-accountname" on the order. QueryLogisticsInfo later splits that value to reach the same
 * account, and label calls use it as the number when a package has no tracking number. Order
 * creation, label printing and login are done through dialogs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Xml;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Logistics.Yanwen.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics.Yanwen
{
    class YwLogistics : ILogistics2, IDisposable, ILogistics5, ILogistics4
    {
        public LogisticsCompany Company
        {
            get
            {
                return LogisticsCompany.Yw;
            }
        }
        /// <summary>
        /// The class name is written in full because, inside this class, a bare CreateOrders would
        /// refer to this method rather than to the dialog class.
        /// </summary>
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            return JSON.GTA.Logistics.Yanwen.CreateOrders.ShowDialog(datas, type);
        }

        /// <summary>
        /// Picks an account, posts the package's PostAccountId to "express.order.getlist", and
        /// turns the first returned record into a result carrying its waybill number. It returns
        /// null when the response has no data array, and throws when the service reports failure.
        /// </summary>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            var ywAccounts = JSON.GTA.Logistics.Yanwen.Helper.GetAccounts();
            YWType ywAccount = null;
            if (ywAccounts != null && ywAccounts.Count > 0)
            {
                // The value is split on '-' with empty parts dropped. For "YW123-acct1" this gives
                // ["YW123", "acct1"], and the account named "acct1" is used; if no account has
                // that name, the first account is used.
                var biz = package.PostAccountId?.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                if (biz != null && biz.Length == 2)
                {
                    ywAccount = ywAccounts.FirstOrDefault(t => t.AccountName == biz[1]);
                    if (ywAccount == null)
                        ywAccount = ywAccounts[0];
                }
                else
                {
                    // A PostAccountId with no '-' or more than one part falls back to the first
                    // account flagged IsOpen, and then to the first account of all.
                    ywAccount = ywAccounts.FirstOrDefault(t => t.IsOpen);
                    if (ywAccount == null)
                        ywAccount = ywAccounts[0];
                }
            }
            else
            {
                // With no stored accounts the method throws before any request is sent.
                throw new Exception("请先填写账号信息!");
            }
            if (ywAccounts != null && ywAccounts.Count > 0)
            {
                // The full PostAccountId, including any "-accountname" suffix, is sent as the only
                // entry of yanwenNumbers.
                string str = JsonConvert.SerializeObject(new { yanwenNumbers = new ArrayList() { package.PostAccountId } });
                using (NewWebClient wc = new NewWebClient(6000))
                {
                    wc.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                    var xm = JObject.Parse(Encoding.UTF8.GetString(wc.UploadData(Helper.GetUrL(ywAccount, "express.order.getlist", str), Encoding.UTF8.GetBytes(str))));
                    // This endpoint signals success through the "success" field, whose string form
                    // is compared case-sensitively with "True"; any other value throws with the
                    // "msg" text.
                    if (xm.Value<string>("success").Equals("True"))
                    {
                        JArray array = xm.Value<JArray>("data");
                        if (array != null)
                        {
                            // Only the first record of the returned data is read; any further
                            // records are ignored.
                            JObject je = array[0].Value<JObject>();
                            if (je != null)
                            {
                                string wayBillNumber = je.Value<string>("waybillNumber");//E物流单号
                                string referenceNumber = je.Value<string>("referenceNumber");
                                string yanwenNumber = je.Value<string>("yanwenNumber");
                                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("获取成功");
                                // The waybill number becomes the result's first value, and the
                                // queried PostAccountId is passed through unchanged as the last
                                // one.
                                return new LogisticsResult2(wayBillNumber, null, null, null, package.PostAccountId);
                            }
                        }
                        return null;
                    }
                    else
                    {
                        throw new Exception(xm["msg"].Value<string>());
                    }
                }
            }
            else
            {
                throw new UnlicensedException("无效的授权，请重试");
            }
        }
        /// <summary>
        /// Returns string.Empty rather than null when the XPath matches no node, so callers can
        /// test the result with string checks.
        /// </summary>
        private string GetElementInnerText(XmlNode rootNode, string xPath)
        {
            XmlNode node = rootNode.SelectSingleNode(xPath);
            if (node == null)
            {
                return string.Empty;
            }
            return node.InnerText;
        }
        /// <summary>
        /// Collects one number per package, the tracking number if it is not blank and otherwise
        /// the PostAccountId, and opens the print dialog with them. The dialog's nullable result
        /// counts as true only when it is exactly true.
        /// </summary>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            var ls = new List<string>();
            foreach (var item in packageList)
            {
                if (!string.IsNullOrWhiteSpace(item.TrackingNumber))
                {
                    ls.Add(item.TrackingNumber);
                }
                else
                {
                    ls.Add(item.PostAccountId);
                }
            }
            return (new PrintLabels(ls.ToArray()).ShowDialog() == true);
        }

        /// <summary>
        /// Downloads one label through "express.order.label.get" and decodes it from the base64
        /// text in data.base64String.
        /// </summary>
        private byte[] GetLable(string numberList)
        {
            try
            {
                var ywAccounts = JSON.GTA.Logistics.Yanwen.Helper.GetAccounts();
                if (ywAccounts == null || ywAccounts.Count == 0)
                {
                    throw new Exception("请输入账号密码!");
                }
                // ywAccount is null when no account is flagged IsOpen, and that null is what gets
                // passed to Helper.GetUrL.
                YWType ywAccount = ywAccounts.FirstOrDefault(t => t.IsOpen);

                string str = JsonConvert.SerializeObject(new { yanwenNumber = numberList });
                using (NewWebClient wc = new NewWebClient(6000))
                {
                    wc.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                    var xm = JObject.Parse(Encoding.UTF8.GetString(wc.UploadData(Helper.GetUrL(ywAccount, "express.order.label.get", str), Encoding.UTF8.GetBytes(str))));
                    // This endpoint reports success with a "code" of "0" and puts errors in
                    // "message", unlike the "success" and "msg" fields read by QueryLogisticsInfo.
                    if (xm.Value<string>("code").Equals("0"))
                    {
                        var lable = xm.Value<JObject>("data");
                        var labelstr = lable.Value<string>("base64String");
                        return Convert.FromBase64String(labelstr);
                    }
                    else
                        throw new Exception(xm.Value<string>("message"));
                }
            }
            catch
            {
                throw;
            }
        }

        public void Dispose()
        {

        }

        /// <summary>
        /// Prefers the package's tracking number and uses the PostAccountId only when the tracking
        /// number is blank, the same choice GetPrintLabels makes.
        /// </summary>
        public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
        {
            if (!string.IsNullOrWhiteSpace(package.TrackNumber))
            {
                return GetLable(package.TrackNumber);
            }
            else
                return GetLable(package.PostAccountId);
        }
        /// <summary>
        /// Submits only after Helper.ValidationLogin succeeds. Otherwise it writes a message naming
        /// the carrier's display name onto the source order and returns null.
        /// </summary>
        public LogisticsResult2 SubmitSingle(LogisticsOrder2 order, ShopType shopType)
        {
            if (Helper.ValidationLogin(null))
            {
                return submit(new YwOrder(order));
            }
            order.Message = string.Format("{0}用户验证出错，请检查", Company.GetDisplayName());
            return null;
        }

        /// <summary>
        /// Posts the order XML and, on success, records the new tracking data on the source order.
        /// Every failure path returns null; the reason is left either on the YwOrder's ErrorMessage
        /// or on the source order's Message.
        /// </summary>
        private LogisticsResult2 submit(YwOrder order)
        {
            // Orders already marked IsSubmited on the source are skipped, so they return null
            // without sending any request.
            if (!order.Source.IsSubmited && string.IsNullOrWhiteSpace(string.Empty))
            {
                var account = Helper.GetAccounts().FirstOrDefault(t => t.IsOpen);
                var allYw = JSON.GTA.Logistics.Yanwen.Helper.GetAccounts();
                try
                {
                    using (System.Net.WebClient wc = new System.Net.WebClient())
                    {
                        wc.Headers[HttpRequestHeader.Accept] = "application/xml";
                        var xml = BuildDataForCreateOrder(order, allYw, account);
                        string result = null;
                        if (allYw != null && allYw.Count > 0)
                        {
                            // With stored accounts, the open account's name goes into the URL path
                            // and its stored password follows "basic " in the Authorization
                            // header.
                            wc.Headers[HttpRequestHeader.Authorization] = "basic " + account.AccountPwd;
                            wc.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                            result = Encoding.UTF8.GetString(wc.UploadData(string.Format("{0}/Users/{1}/OnlineData", JSON.GTA.Logistics.Yanwen.Helper.GetServiceUri(), account.AccountName), Encoding.UTF8.GetBytes(xml)));

                        }
                        else
                        {
                            // With no stored accounts, the request goes to the Expresses path with
                            // an empty user segment and no credential after "basic ".
                            wc.Headers[HttpRequestHeader.Authorization] = "basic " ;
                            wc.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                            result = Encoding.UTF8.GetString(wc.UploadData(string.Format("{0}/Users/{1}/Expresses", JSON.GTA.Logistics.Yanwen.Helper.GetServiceUri(), ""), Encoding.UTF8.GetBytes(xml)));
                        }
                        XmlDocument doc = new XmlDocument();
                        // Setting XmlResolver to null stops the parser from fetching any external
                        // DTD or entity that the response refers to.
                        doc.XmlResolver = null;
                        doc.LoadXml(result);
                        // "Success" is compared with "true" ignoring case, so "True" and "TRUE"
                        // also count as success.
                        if (string.Compare(doc.GetElementInnerText("Success"), "true", true) == 0)
                        {
                            var epCode = doc.GetElementInnerText("Epcode");
                            var notifyCode = doc.GetElementInnerText("ReferenceNo");
                            // The ReferenceNo is preferred as the tracking number, and the Epcode
                            // is used when the ReferenceNo is empty.
                            if (string.IsNullOrEmpty(notifyCode))
                            {
                                notifyCode = epCode;
                            }
                            double fee = 0;
                            // The fee is always 0 here. The last value is the "epcode-accountname"
                            // pair that QueryLogisticsInfo later splits to find the account again.
                            order.Source.NewLogistics = new LogisticsResult2(notifyCode, order.Source.ThirdChannel?.ChannelName, null, fee,
                                epCode + "-" + account.AccountName);
                            // Setting IsSubmited makes any later call for this order return null
                            // at the first check.
                            order.Source.IsSubmited = true;
                            return order.Source.NewLogistics;
                        }
                        else
                        {
                            // A rejected order keeps the service's ReasonMessage on the YwOrder,
                            // which also updates its HasErrorMessage.
                            order.ErrorMessage = doc.GetElementInnerText("ReasonMessage");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Network, parse and other exceptions are caught and their text is stored on
                    // the source order instead of being thrown.
                    order.Source.Message = ex.Message;
                }

            }
            return null;
        }

        /// <summary>
        /// Leaves the element out entirely when the value is null or whitespace, so optional fields
        /// produce no empty tags.
        /// </summary>
        private void WriteElement(XmlWriter writer, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }

        /// <summary>
        /// Writes the OnlineDataType document: Epcode, Userid, ChannelType, Country, SendDate,
        /// Postcode and a GoodNames section. Elements with blank values are left out.
        /// </summary>
        private string BuildDataForCreateOrder(YwOrder order, ObservableCollection<YWType> Accounts, YWType Account)
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(sb))
            {
                writer.WriteProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
                writer.WriteStartElement("OnlineDataType");

                WriteElement(writer, "Epcode", order.Epcode);

                LogisticsClientHelper.Read(LogisticsCompany.Yw);
                if (Accounts != null && Accounts.Count > 0)
                {
                    WriteElement(writer, "Userid", Account.AccountName);
                }
                else
                {
                    // WriteElement skips blank values, so with no accounts the document has no
                    // Userid element at all.
                    WriteElement(writer, "Userid", "");
                }
                // Unlike submit, this line reads ThirdChannel without a null check, so the source
                // order must have a channel by this point.
                WriteElement(writer, "ChannelType", order.Source.ThirdChannel.ChannelName);
                WriteElement(writer, "Country", order.Receiver.Country.Code);
                // SendDate is the local time in 24-hour form, with a literal 'T' between date and
                // time and no time-zone offset.
                WriteElement(writer, "SendDate", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));
                WriteElement(writer, "Postcode", order.Receiver.Postcode);

                writer.WriteStartElement("GoodNames");
                writer.WriteStartElement("OnlineCustomDataType");
                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }
            return sb.ToString();
        }
        /// <summary>
        /// Opens the Yanwen login window, the dialog through which accounts are entered.
        /// </summary>
        public void SetAccouct(Window owner)
        {
            JSON.GTA.Logistics.Yanwen.LoginWindow.Login(null, null);
        }

        /// <summary>
        /// Uses the same Helper.ValidationLogin check that SubmitSingle runs before submitting.
        /// </summary>
        public bool ValidationLogin()
        {
            return JSON.GTA.Logistics.Yanwen.Helper.ValidationLogin(null);
        }
    }
}
