/*
 * Connects the order workflow to a carrier's XML-over-HTTP service. It reports fixed capabilities
 * and four fixed channels, checks an account by posting a probe order, submits orders and opens
 * shipping labels. Each request body is built with an XmlWriter into a UTF-8 stream, cut to start
 * at the first '<', and posted by a WebClient. The WebClient sends the URL-encoded secret key in
 * an authenticate header plus a fixed version header. Replies are loaded as XML and read by
 * element name. The Account stored by VeyifyAccount is the one Sumbit and GetOrderData read, so
 * verification has to happen before submission.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml;
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// E邮宝
    /// </summary>
    public class EUBLogisticsBLL : LogisticsBLL
    {

        /// <summary>
        ///  服务器地址
        /// </summary>
        public string ServiceUrl
        {
            // The account check and order submission both post to this endpoint; only the XML body
            // differs between them.
            get { return @"http://shipping2.ems.com.cn/partner/api/public/p/order/"; }
        }
        /// <summary>
        /// 打印地址
        /// </summary>
        public string PrintUrl
        {
            // Print posts an orders document of tracking numbers here and expects a reply carrying
            // a status and a label url.
            get { return @"http://shipping2.ems.com.cn/partner/api/public/p/print/downloadLabels"; }
        }
        /// <summary>
        /// 获取物流服务器是否支持获取揽件
        /// </summary>
        public override bool HasPackup
        {
            get { return true; }
        }
        /// <summary>
        /// 获取物流服务器是否支持获取寄件
        /// </summary>
        public override bool HasSender
        {
            get { return true; }
        }

        /// <summary>
        /// 获取物流是否是E邮宝
        /// </summary>
        public override bool IsEUB
        {
            get { return true; }
        }

        /// <summary>
        /// 获取物流物流轨迹
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {

            // Tracking lookup is not offered; the message comes from a resource format string
            // filled with the company's display name.
            throw (new NotImplementedException(string.Format(Resources.NotSupplyQuery, Company.GetDisplayName())));
        }

        public override LogisticsChannel[] GetChannels()
        {

            // The second argument of each channel is its code string; GetOrderData sends
            // order.LogisticsWay as operationtype and compares it with "3".
            return new LogisticsChannel[] { new LogisticsChannel("E邮宝", "0"), new LogisticsChannel("E包裹", "1"), new LogisticsChannel("E特快", "2"), new LogisticsChannel("E速宝", "3") };

        }

        /// <summary>
        /// 获取物流账号字段要求
        /// </summary>
        public override LogisticsClientAccountFields ClientAccountFields
        {
            get
            {
                // The name is later sent URL-encoded as customercode and the secret key as the
                // authenticate header.
                return (LogisticsClientAccountFields.Name |
                LogisticsClientAccountFields.SecretKey |
                LogisticsClientAccountFields.BigCustomer);
            }
        }

        #region 获取账号

        /// <summary>
        /// 真实验证账号
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            // A null account or a blank secret key fails by exception before any network call,
            // whereas a failed check only returns false.
            if (account == null)
            {
                throw (new ArgumentNullException("account"));
            }
            if (string.IsNullOrWhiteSpace(account.AccountSecretKey))
            {
                throw (new Exception("授权密钥不能为空"));
            }
            // A first account is kept even before the request, so the instance has one even if
            // this check then fails.
            if (this.Account == null)
            {
                this.Account = account;
            }
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    // The probe is an orders document holding only the URL-encoded customer code;
                    // the reply is inspected for a single description text and nothing else.
                    string s = GetVerfyData(account);
                    webClient.Headers["version"] = "international_eub_us_1.1";
                    // The key is URL-encoded as UTF-8 before going into the header, the same way
                    // Sumbit and Print send it.
                    webClient.Headers["authenticate"] = HttpUtility.UrlEncode(account.AccountSecretKey, Encoding.UTF8);
                    var s1 = Encoding.UTF8.GetString(webClient.UploadData(ServiceUrl, "POST", Encoding.UTF8.GetBytes(s)));
                    if (s1 != null)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(s1);
                        // Only this exact description marks the account as invalid; any other
                        // reply that parses replaces Account with the checked one and counts as
                        // valid.
                        if (doc.GetElementInnerText("description") == "用户不存在或身份标识错误")
                        {
                            return false;
                        }
                        else
                        {
                            this.Account = account;
                        }
                    }
                    return true;
                }
            }
            catch
            {
                // Network errors and unparsable replies both end here, so the caller sees them the
                // same as a rejected account.
                return false;
            }
        }

        /// <summary>
        /// The empty barcode is dropped by CreateXmlElement, so the single order element carries
        /// only customercode.
        /// </summary>
        private string GetVerfyData(LogisticsClientAccount account)
        {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            // UTF8Encoding(true) makes the writer emit a byte-order mark before the XML
            // declaration; the Substring from the first '<' removes the mark and keeps the
            // declaration.
            xmlWriterSettings.Encoding = new UTF8Encoding(true);
            xmlWriterSettings.Indent = true;
            // Disposing the writer flushes it into the stream, which is why stream.ToArray is read
            // only after the using block.
            using (XmlWriter writer = XmlWriter.Create(stream, xmlWriterSettings))
            {
                writer.WriteStartElement("orders");
                writer.WriteStartElement("order");
                CreateXmlElement(writer, "barcode", "");
                CreateXmlElement(writer, "customercode", HttpUtility.UrlEncode(account.AccountName, Encoding.UTF8));
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            string s = Encoding.UTF8.GetString(stream.ToArray());
            return s.Substring(s.IndexOf('<'));
        }

        #endregion

        #region 订单提交

        /// <summary>
        /// 创建提交参数实际
        /// </summary>
        /// <returns></returns>
        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new EUBSubmitParameter();
        }

        /// <summary>
        /// 根据json创建订单提交的参数实例
        /// </summary>
        /// <param name="jsonStr"></param>
        /// <returns></returns>
        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            // The JSON must describe an EUBSubmitParameter, since Sumbit casts SubmitParameters
            // back to that type.
            return JsonConvert.DeserializeObject<EUBSubmitParameter>(jsonStr);
        }

        /// <summary>
        ///  提交物流订单
        /// </summary>
        /// <param name="logisticsOrder"></param>
        /// <returns></returns>
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            string message = string.Empty;
            // An order without a product list skips the request; every path that does not return a
            // result ends in the exception at the bottom with the collected message.
            if (logisticsOrder != null && logisticsOrder.ProductList != null)
            {
                // Direct cast outside the try block: parameters of another type throw
                // InvalidCastException straight to the caller instead of becoming the message.
                EUBSubmitParameter eubParan = (EUBSubmitParameter)logisticsOrder.SubmitParameters;

                if (string.IsNullOrWhiteSpace(message))
                {
                    try
                    {
                        using (WebClient webClient = new WebClient())
                        {
                            webClient.Headers["version"] = "international_eub_us_1.1";
                            // this.Account must already be set, normally by VeyifyAccount.
                            webClient.Headers["authenticate"] = HttpUtility.UrlEncode(this.Account.AccountSecretKey, Encoding.UTF8);
                            string xml = GetOrderData(logisticsOrder, eubParan);
                            string s = Encoding.UTF8.GetString(webClient.UploadData(ServiceUrl, "POST", Encoding.UTF8.GetBytes(xml)));
                            XmlDocument doc = new XmlDocument();
                            doc.LoadXml(s);
                            // A non-blank mailnum means the order was accepted and becomes the
                            // tracking number; Convert.ToInt64 on the order Number runs inside the
                            // try, so a non-numeric number is reported as the exception message.
                            if (!string.IsNullOrWhiteSpace(doc.GetElementInnerText("mailnum")))
                            {
                                return new LogisticsSubmitReslut(doc.GetElementInnerText("mailnum"), logisticsOrder.LogisticsWay, logisticsOrder.Company, this.Account.SeqId, Convert.ToInt64(logisticsOrder.Number), LogisticsRule.PlatformLogisticsWay, LogisticsRule.PlatformTrackingWebsite, LogisticsRule.PlatformLogisticsRemark);
                            }
                            // Without a mailnum, the server's description becomes the text of the
                            // final exception.
                            message = doc.GetElementInnerText("description");
                        }
                    }
                    catch (Exception ex)
                    {
                        message = ex.Message;
                    }
                }
            }
            else
            {
                message = "订单中没有产品";
            }
            throw (new Exception(message));
        }

        /// <summary>
        /// Writes the whole order: options from the submit parameters, then sender, receiver,
        /// collect, an optional retreat block and one item per product. Blank values are left out
        /// by CreateXmlElement, so unset optional fields simply do not appear.
        /// </summary>
        private string GetOrderData(LogisticsOrder order, EUBSubmitParameter eubParan)
        {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Encoding = new UTF8Encoding(true);
            xmlWriterSettings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(stream, xmlWriterSettings))
            {
                writer.WriteStartElement("orders");
                writer.WriteStartElement("order");
                CreateXmlElement(writer, "barcode", "");
                CreateXmlElement(writer, "customercode", HttpUtility.UrlEncode(Account.AccountName, Encoding.UTF8));
                CreateXmlElement(writer, "vipcode", "");
                // Pickup and product type go out as enum integers, while pod, printcode and
                // untread use each enum value's display description.
                CreateXmlElement(writer, "clcttype", ((int)eubParan.SelectPickupType).ToString());
                // Both dates use this fixed pattern with no time-zone offset, so the local clock
                // value is sent as is.
                CreateXmlElement(writer, "enddate", eubParan.EndTime.ToString("yyyy-MM-ddTHH:mm:ss"));
                CreateXmlElement(writer, "operationtype", order.LogisticsWay);
                CreateXmlElement(writer, "orderid", order.Number);
                CreateXmlElement(writer, "pod", eubParan.SelectSignInType.GetDisplayDescription());
                CreateXmlElement(writer, "printcode", eubParan.SelectPrintType.GetDisplayDescription());
                CreateXmlElement(writer, "producttype", ((int)eubParan.SelectProductType).ToString());
                // Only the first product's remark is sent; an empty ProductList makes this index
                // throw, which Sumbit turns into its exception message.
                CreateXmlElement(writer, "reamrk", order.ProductList[0].Remark);
                CreateXmlElement(writer, "sku1", "");
                CreateXmlElement(writer, "sku2", "");
                CreateXmlElement(writer, "startdate", eubParan.StartTime.ToString("yyyy-MM-ddTHH:mm:ss"));
                CreateXmlElement(writer, "untread", eubParan.SelectReturnType.GetDisplayDescription());
                decimal weight = 0;
                // volweight is the sum of weight times quantity over all products, e.g. lines of
                // 0.2 x 3 and 0.5 x 1 give 0.6 + 0.5 = 1.1.
                order.ProductList.ToList().ForEach(t => { weight += (t.DeclareWeight * t.Quantity); });
                CreateXmlElement(writer, "volweight", weight.ToString());
                writer.WriteStartElement("sender");
                CreateXmlElement(writer, "name", order.Sender.Name);
                CreateXmlElement(writer, "postcode", order.Sender.Postcode);
                CreateXmlElement(writer, "phone", order.Sender.Tel);
                CreateXmlElement(writer, "mobile", order.Sender.Mobile);
                // Sender and collect countries become CN only when the trimmed name equals the
                // Chinese name for China, otherwise NONE; the receiver country is passed through
                // unchanged.
                CreateXmlElement(writer, "country", order.Sender.Country.Trim() == "中国" ? "CN" : "NONE");
                CreateXmlElement(writer, "province", order.Sender.Province);
                CreateXmlElement(writer, "city", order.Sender.City);
                CreateXmlElement(writer, "county", order.Sender.County);
                // The company element takes the sender's AliIM value.
                CreateXmlElement(writer, "company", order.Sender.AliIM);
                CreateXmlElement(writer, "street", order.Sender.Street);
                CreateXmlElement(writer, "email", order.Email);
                writer.WriteEndElement();
                writer.WriteStartElement("receiver");
                CreateXmlElement(writer, "name", order.Name);
                CreateXmlElement(writer, "postcode", order.Postcode);
                CreateXmlElement(writer, "phone", order.Tel);
                CreateXmlElement(writer, "mobile", order.Mobile);
                CreateXmlElement(writer, "country", order.Country);
                CreateXmlElement(writer, "province", order.Province);
                CreateXmlElement(writer, "city", order.City);
                CreateXmlElement(writer, "street", order.Street1);
                CreateXmlElement(writer, "email", order.Email);
                writer.WriteEndElement();
                writer.WriteStartElement("collect");
                CreateXmlElement(writer, "name", order.Pickup.Name);
                CreateXmlElement(writer, "postcode", order.Pickup.Postcode);
                CreateXmlElement(writer, "phone", order.Pickup.Tel);
                CreateXmlElement(writer, "mobile", order.Pickup.Mobile);
                CreateXmlElement(writer, "country", order.Pickup.Country.Trim() == "中国" ? "CN" : "NONE");
                CreateXmlElement(writer, "province", order.Pickup.Province);
                CreateXmlElement(writer, "city", order.Pickup.City);
                CreateXmlElement(writer, "county", order.Pickup.County);
                CreateXmlElement(writer, "street", order.Pickup.Street);
                writer.WriteEndElement();
                // For operation code 3 a retreat block repeats the receiver's name, phones and
                // address.
                if (order.LogisticsWay == "3")
                {
                    writer.WriteStartElement("retreat");
                    CreateXmlElement(writer, "name", order.Name);
                    CreateXmlElement(writer, "postcode", order.Postcode);
                    CreateXmlElement(writer, "phone", order.Tel);
                    CreateXmlElement(writer, "mobile", order.Mobile);
                    CreateXmlElement(writer, "country", order.Country);
                    CreateXmlElement(writer, "province", order.Province);
                    CreateXmlElement(writer, "city", order.City);
                    CreateXmlElement(writer, "street", order.Street1);
                    writer.WriteEndElement();
                }
                writer.WriteStartElement("items");
                foreach (var product in order.ProductList)
                {
                    writer.WriteStartElement("item");
                    CreateXmlElement(writer, "cnname", product.TradeNameCn);
                    CreateXmlElement(writer, "enname", product.TradeNameEn);
                    CreateXmlElement(writer, "count", product.Quantity.ToString());
                    // Item weight and declared value are line totals, unit value times quantity,
                    // e.g. quantity 2 at 0.3 gives 0.6.
                    CreateXmlElement(writer, "weight", (product.DeclareWeight * product.Quantity).ToString());
                    CreateXmlElement(writer, "delcarevalue", (product.DeclareValue * product.Quantity).ToString());
                    // Origin is fixed to CN for every item.
                    CreateXmlElement(writer, "origin", "CN");
                    CreateXmlElement(writer, "taxationid", product.TaxationId);
                    writer.WriteEndElement();
                }
                // These three closes end items, order and orders in that order; dropping one
                // leaves the document unbalanced.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            string s = Encoding.UTF8.GetString(stream.ToArray());
            // Same trimming as in GetVerfyData: the byte-order mark goes, the XML declaration
            // stays.
            return s.Substring(s.IndexOf('<'));
        }

        /// <summary>
        /// Null, empty and whitespace-only values are skipped entirely, so the server sees no
        /// element rather than an empty one.
        /// </summary>
        private void CreateXmlElement(XmlWriter writer, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }

        #endregion

        #region 打印

        /// <summary>
        /// 生成打印参数实例
        /// </summary>
        /// <returns></returns>
        public override PrintParameterBase CreatePrintParameters()
        {
            return new EUBPrintParameter();
        }

        /// <summary>
        /// 物流的打印方法
        /// </summary>
        /// <param name="printParameters">打印参数</param>
        /// <param name="conditions">查询条件</param>
        /// <returns></returns>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            // A missing parameter and one of another type both become null through the as-cast and
            // throw here.
            EUBPrintParameter paran = (printParameters as EUBPrintParameter);
            if (paran == null)
            {
                throw new ArgumentNullException("打印参数为null");
            }
            using (WebClient webClient = new WebClient())
            {
                List<string> numbers = new List<string>();
                // Tracking numbers are collected in the order of the conditions passed.
                foreach (LogisitcsQueryCondition queryCondition in conditions)
                {
                    numbers.Add(queryCondition.TrackingNumber);
                }
                // Without an account an empty authenticate value is still sent, leaving rejection
                // to the server.
                if (this.Account != null)
                {
                    webClient.Headers["authenticate"] = HttpUtility.UrlEncode(this.Account.AccountSecretKey, Encoding.UTF8);
                }
                else
                {
                    webClient.Headers["authenticate"] = HttpUtility.UrlEncode("", Encoding.UTF8);
                }
                webClient.Headers["version"] = "international_eub_us_1.1";
                // The two-argument UploadData posts by default; the label size in the body is the
                // display description of PrintCode.
                var s1 = webClient.UploadData(PrintUrl, Encoding.UTF8.GetBytes(GetTrack(numbers.ToArray(), paran.PrintCode.GetDisplayDescription())));
                string s = Encoding.UTF8.GetString(s1);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(s);
                // Only a status of exactly success opens a label; any other status throws
                // UnlicensedException carrying the server description.
                if (string.Compare(doc.GetElementInnerText("status"), "success") == 0)
                {
                    string labelUrl = doc.GetElementInnerText("url");
                    Uri labelUri;
                    // The returned url is opened only when it is absolute with an http or https
                    // scheme; relative text or other schemes throw before OpenUri is reached.
                    if (!Uri.TryCreate(labelUrl, UriKind.Absolute, out labelUri)
                        || (labelUri.Scheme != Uri.UriSchemeHttp && labelUri.Scheme != Uri.UriSchemeHttps))
                    {
                        throw new Exception("返回的打印地址无效");
                    }
                    LogisticsClientHelper.OpenUri(labelUrl);
                    return true;
                }
                else
                {
                    throw new UnlicensedException("对应账号错误或者" + doc.GetElementInnerText("description"));
                }
            }
        }

        /// <summary>
        /// A blank size omits printcode, and a blank tracking number still produces an order
        /// element, just without its mailnum child.
        /// </summary>
        private string GetTrack(string[] number, string size)
        {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
            xmlWriterSettings.Encoding = new UTF8Encoding(true);
            xmlWriterSettings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(stream, xmlWriterSettings))
            {
                writer.WriteStartElement("orders");
                CreateXmlElement(writer, "printcode", size);
                foreach (var num in number)
                {
                    writer.WriteStartElement("order");
                    CreateXmlElement(writer, "mailnum", num);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            string s = Encoding.UTF8.GetString(stream.ToArray());
            return s.Substring(s.IndexOf("<"));
        }
        #endregion
    }
}
