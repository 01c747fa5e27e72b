/*
 * Talks to one carrier's web service by HTTP POST with hand-built XML bodies: it verifies an
 * account, lists shipping channels, submits an order to get a tracking number and requests a label
 * PDF. Each request body comes from an XmlWriter helper that embeds the account name and password,
 * is posted with WebClient, and the reply is parsed with XmlDocument, where a status text of "0"
 * means success. Account must be set before GetChannels, Sumbit or Print, since all three read its
 * credentials; GetChannels re-verifies it first. Most failures surface as exceptions carrying the
 * service's error_message text rather than as return values.
 */
using JSON.GTA.API.Contract;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace JSON.GTA.Logistics
{
    public class ZalroriaLogisticsBLL : LogisticsBLL
    {


        /// <summary>
        /// Endpoint that returns the channel list as XML.
        /// </summary>
        public string GetChannelUrl
        {
            get { return "http://www.superbpost.com/get_channel.asp"; }
        }

        /// <summary>
        /// Shared endpoint for account verification and order submission; verification posts an
        /// order envelope with an empty order element.
        /// </summary>
        public string SbPost
        {
            get { return "http://www.superbpost.com/sbpost_api.asp"; }
        }

        /// <summary>
        /// Endpoint that answers a print request with a PDF_URL element.
        /// </summary>
        public string GetPrintUrl
        {
            get { return "http://www.superbpost.com/get_pdf.asp"; }
        }
        /// <summary>
        /// 获取是否有发件人信息
        /// </summary>
        public override bool HasSender
        {
            // Tells callers that orders carry sender data; Sumbit and GetXmlDatas(order) read
            // order.Sender.
            get { return true; }
        }

        /// <summary>
        /// 创建打印参数
        /// </summary>
        /// <returns></returns>
        public override PrintParameterBase CreatePrintParameters()
        {
            // Print casts to this exact type, so callers must pass the instance made here.
            return new ZalroriaPrintParameter();
        }

        /// <summary>
        /// 创建提交参数
        /// </summary>
        /// <returns></returns>
        public override SubmitParameterBase CreateSubmitParameters()
        {
            // GetXmlDatas(order) reads OType, PrintCode, TypeNo, TrandeNo and TradeAmount from
            // this type via an "as" cast.
            return new ZalroriaSubmitParameter();
        }

        /// <summary>
        /// 创建提交参数
        /// </summary>
        /// <param name="jsonStr">提交参数</param>
        /// <returns></returns>
        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            // Rebuilds stored parameters from JSON as the concrete type, so the later cast in
            // GetXmlDatas(order) matches.
            return JsonConvert.DeserializeObject<ZalroriaSubmitParameter>(jsonStr);
        }

        /// <summary>
        /// Queries are not offered for this carrier; the message includes the company's display
        /// name.
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            throw new NotImplementedException(string.Format(Properties.Resources.NotSupplyQuery, DisplayHelper.GetDisplayName(this.Company)));
        }

        /// <summary>
        /// Every exception raised inside, including the service and license exceptions below, is
        /// caught and rethrown as NotImplementedException carrying only the original message.
        /// </summary>
        public override LogisticsChannel[] GetChannels()
        {
            string errorString = string.Empty;
            try
            {
                // Verification throws on a missing account, a blank name or a rejected login, so
                // only accepted credentials get past this check.
                if (VeyifyAccount(this.Account))
                {
                    if (!string.IsNullOrWhiteSpace(Account.AccountName) && !string.IsNullOrWhiteSpace(Account.AccountPassword))
                    {
                        // The request body is a root element holding username and password.
                        string str = GetXmlData(this.Account.AccountName, this.Account.AccountPassword);

                        using (WebClient myWebClient = new WebClient())
                        {
                            string respString = null;
                            try
                            {

                                // A transport failure is reported as NotFoundServiceException,
                                // which the outer catch turns into its message text.
                                respString = Encoding.UTF8.GetString(myWebClient.UploadData(this.GetChannelUrl, "POST", Encoding.UTF8.GetBytes(str)));
                            }
                            catch (Exception)
                            {
                                throw new NotFoundServiceException();
                            }

                            if (respString != null)
                            {
                                var xdoc = new XmlDocument();
                                // With no resolver, XmlDocument does not fetch external DTDs or
                                // entities named in the reply.
                                xdoc.XmlResolver = null;
                                xdoc.LoadXml(respString);

                                // The reply's root element holds a header child, a status child,
                                // and then one child per channel.
                                XmlNodeList xn = xdoc.SelectSingleNode("root").ChildNodes;
                                var result = new List<LogisticsChannel>();
                                LogisticsChannel channel = null;
                                // Child 0 is skipped, child 1 triggers the status check, and each
                                // child from index 2 becomes a channel; for example a root with
                                // four children yields two channels, and with fewer than two
                                // children no status check runs and an empty array is returned.
                                for (int i = 0; i < xn.Count; i++)
                                {
                                    if (i == 1)
                                    {
                                        // Any status other than "0" is a login or license problem,
                                        // reported with the service's error_message.
                                        if (string.Compare(xdoc.GetElementInnerText("status"), "0") != 0)
                                        {
                                            throw new UnlicensedException(xdoc.GetElementInnerText("error_message"));
                                        }
                                    }
                                    else if (i != 0)
                                    {
                                        // The channel takes its display text from the element text
                                        // and its code from the zx_type attribute, and that code
                                        // is what Sumbit later sends as zx_type.
                                        channel = new LogisticsChannel(xn[i].InnerText, xn[i].GetAttributeValue("zx_type"));
                                        result.Add(channel);
                                    }
                                }

                                return result.ToArray();
                            }
                        }
                    }
                    return null;
                }
                else
                {
                    return null;
                }
              
            }
            catch (Exception ex)
            {
                // The message is kept, and the NotImplementedException thrown below replaces the
                // original exception type.
                errorString = ex.Message;
            }
            throw new NotImplementedException(errorString);

        }



        /// <summary>
        /// 账号的客户密匙个数
        /// </summary>
        public override LogisticsClientAccountFields ClientAccountFields
        {
            // The account form asks for name, password and a second secret key; Sumbit sends
            // AccountSecretKey as ppbyb_api_key.
            get { return LogisticsClientAccountFields.Name | LogisticsClientAccountFields.Password | LogisticsClientAccountFields.SecretKey2; }
        }

        /// <summary>
        /// 验证账户是否真确
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            // Validation runs before any network call, so a null account or a blank name never
            // reaches the service.
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            if (string.IsNullOrWhiteSpace(account.AccountName))
            {
                throw new ArgumentNullException("账号不能为空");
            }
            using (WebClient myWebClient = new WebClient())
            {
                string respString = null;
                try
                {
                    // Verification posts an order envelope with no order fields to the submit
                    // endpoint and judges the credentials by the error text it gets back.
                    respString = Encoding.UTF8.GetString(myWebClient.UploadData(this.SbPost, "POST", Encoding.UTF8.GetBytes(GetXmlDatas(account))));
                }
                catch (Exception ex)
                {
                    // The network error is rewrapped as a plain Exception, so callers see only its
                    // message.
                    throw new Exception(ex.Message);
                }
                if (respString != null)
                {
                    try
                    {
                        var xdoc = new XmlDocument();
                        xdoc.XmlResolver = null;
                        xdoc.LoadXml(respString);
                        // Only a failed-login message counts as rejection; any other
                        // error_message, for example one about the empty order, still counts as
                        // valid credentials.
                        if (xdoc.GetElementInnerText("error_message").Contains("用户验证失败"))
                        {
                            throw new Exception(xdoc.GetElementInnerText("error_message"));
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(ex.Message);
                    }
                }
            }
            // Account is stored only on this path, reached when no reply text was read.
            this.Account = account;
            return true;
        }

        /// <summary>
        /// Builds the verification body: an orders root with username, password and an empty order
        /// element.
        /// </summary>
        private string GetXmlDatas(LogisticsClientAccount account)
        {
            MemoryStream ms = new MemoryStream();

            XmlWriterSettings settings = new XmlWriterSettings();
            // The UTF-8 writer emits a byte-order mark, which decodes to a leading U+FEFF
            // character.
            settings.Encoding = new UTF8Encoding(true);
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(ms, settings))
            {
                writer.WriteStartElement("orders");
                CreateXmlElement(writer, "username", account.AccountName);
                CreateXmlElement(writer, "password", account.AccountPassword);
                writer.WriteStartElement("order");
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            var strxml = Encoding.UTF8.GetString(ms.ToArray());
            // Cutting at the first '<' drops that byte-order-mark character and keeps the XML
            // declaration and body.
            return strxml.Substring(strxml.IndexOf('<'));
        }
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder order)
        {
            string errorString = string.Empty;
            // An order with no products skips everything and ends in the exception at the bottom
            // with an empty message.
            if (order.ProductList.Count > 0)
            {
                if (string.IsNullOrWhiteSpace(errorString))
                {
                    // The service needs a sender phone number; GetXmlDatas(order) sends Tel when
                    // it is present and Mobile otherwise, so at least one must be filled.
                    if (string.IsNullOrWhiteSpace(order.Sender.Tel) && string.IsNullOrWhiteSpace(order.Sender.Mobile))
                    {
                        errorString = "寄件人电话或手机必填一项！";
                        throw new NotImplementedException(errorString);
                    }
                    // With blank stored credentials nothing is sent and the method falls through
                    // to the final exception with an empty message.
                    if (!string.IsNullOrWhiteSpace(Account.AccountName) && !string.IsNullOrWhiteSpace(Account.AccountPassword))
                    {
                        string str = this.GetXmlDatas(order);

                        using (WebClient myWebClient = new WebClient())
                        {
                            string respString = null;
                            try
                            {

                                // A transport failure leaves respString null and sets a
                                // user-facing message instead of throwing here.
                                respString = Encoding.UTF8.GetString(myWebClient.UploadData(this.SbPost, "POST", Encoding.UTF8.GetBytes(str)));
                            }
                            catch
                            {
                                errorString = "链接异常,请稍后再试,或联系万色物流客户！";
                            }
                            if (respString != null)
                            {
                                try
                                {
                                    var xdoc = new XmlDocument();
                                    xdoc.XmlResolver = null;
                                    xdoc.LoadXml(respString);
                                    // Status "0" only means the request was accepted; the
                                    // per-order error sits on the first barcode element as an
                                    // error_message attribute.
                                    if (string.Compare(xdoc.GetElementInnerText("status"), "0") == 0)
                                    {
                                        // Reads the first barcode element, which an accepted reply
                                        // is expected to contain.
                                        string err_msg = xdoc.GetElementsByTagName("barcode")[0].GetAttributeValue("error_message");
                                        if (string.IsNullOrWhiteSpace(err_msg))
                                        {
                                            // The barcode text is the tracking number, and the
                                            // order number must parse as Int64 for Convert.ToInt64
                                            // to succeed.
                                            return new LogisticsSubmitReslut(xdoc.GetElementInnerText("barcode"), //单号
                                                order.LogisticsWay, order.Company, Account.SeqId, Convert.ToInt64(order.Number),
                                                LogisticsRule.PlatformLogisticsWay,
                                                LogisticsRule.PlatformTrackingWebsite,
                                                LogisticsRule.PlatformLogisticsRemark);
                                        }
                                        else
                                        {
                                            errorString = err_msg;
                                        }
                                    }
                                    else
                                    {
                                        // Rejected requests report their reason in the
                                        // document-level error_message element.
                                        errorString = xdoc.GetElementInnerText("error_message");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    errorString = ex.Message;
                                }

                            }
                        }
                    }
                }
                else
                {
                    errorString = "有必填字段未输入，请输入后再提交！";
                }
            }
            // Every path that does not return a result ends here with the collected message, which
            // is empty when no step set one.
            throw new Exception(errorString);
        }

        //新建万色的 xml数据
        #region
        private string GetXmlData(string name, string password)
        {
            // Builds the channel-list body: a root element with username and password only.
            MemoryStream ms = new MemoryStream();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(true);
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(ms, settings))
            {
                writer.WriteStartElement("root");
                writer.WriteElementString("username", name);
                writer.WriteElementString("password", password);
                writer.WriteEndElement();
            }
            var strxml = Encoding.UTF8.GetString(ms.ToArray());
            // Trimmed to the first '<' for the same byte-order-mark reason as the other builders.
            return strxml.Substring(strxml.IndexOf('<'));
        }

        /// <summary>
        /// Builds the submission body for one order, reading credentials from Account and carrier
        /// options from the order's ZalroriaSubmitParameter.
        /// </summary>
        private string GetXmlDatas(LogisticsOrder order)
        {
            MemoryStream ms = new MemoryStream();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(true);
            settings.Indent = true;
            //订单信息参数
            var submitParam = order.SubmitParameters as ZalroriaSubmitParameter;
            // The sender is read without a null check, so orders passed here need Sender set.
            LogisticsAddress sender = order.Sender;
            using (XmlWriter writer = XmlWriter.Create(ms, settings))
            {
                writer.WriteStartElement("orders");
                // Credentials come from the stored Account, not from the order.
                CreateXmlElement(writer, "username", Account.AccountName);
                CreateXmlElement(writer, "password", Account.AccountPassword);
                writer.WriteStartElement("order");
                if (order != null)
                {
                    // LogisticsWay carries the channel code that GetChannels read from the zx_type
                    // attribute.
                    CreateXmlElement(writer, "zx_type", order.LogisticsWay);
                    CreateXmlElement(writer, "guid", order.Number);
                    // OType, PrintCode and TypeNo are sent as the decimal text of their
                    // GetHashCode values.
                    CreateXmlElement(writer, "otype", submitParam.OType.GetHashCode().ToString());
                    // A null secret key is sent as an empty element rather than left out.
                    CreateXmlElement(writer, "ppbyb_api_key", Account.AccountSecretKey ?? "");
                    CreateXmlElement(writer, "printcode", submitParam.PrintCode.GetHashCode().ToString());
                    CreateXmlElement(writer, "from", sender.Name);
                    CreateXmlElement(writer, "sender_addres", sender.Street);
                    CreateXmlElement(writer, "sender_province", sender.Province);
                    CreateXmlElement(writer, "sender_city", sender.City);
                    // Tel takes priority over Mobile for the sender phone.
                    if (!string.IsNullOrWhiteSpace(sender.Tel))
                    {
                        CreateXmlElement(writer, "sender_phone", sender.Tel);
                    }
                    else
                    {
                        CreateXmlElement(writer, "sender_phone", sender.Mobile);
                    }
                    CreateXmlElement(writer, "sender_postcode", sender.Postcode);
                    // Weight and declared value are totals over all products; for example products
                    // of 0.5 and 1.2 weight with values 3 and 4.5 give weight "1.7", single_price
                    // "7.50" and num "2".
                    var weight = new decimal();
                    var value = new decimal();
                    foreach (var item in order.ProductList)
                    {
                        weight += item.DeclareWeight;
                        value += item.DeclareValue;
                    }
                    // The recipient fields come from the order itself, while the sender fields
                    // above come from order.Sender.
                    CreateXmlElement(writer, "to", order.Name);
                    // to_local is always sent as an empty element.
                    writer.WriteElementString("to_local", "");
                    CreateXmlElement(writer, "recipient_addres", order.Street1);
                    CreateXmlElement(writer, "recipient_country", order.CountryEn);
                    CreateXmlElement(writer, "recipient_province", order.Province);
                    CreateXmlElement(writer, "recipient_city", order.City);
                    CreateXmlElement(writer, "recipient_postcode", order.Postcode);
                    CreateXmlElement(writer, "recipient_phone", order.Mobile);
                    // Only the first product's English and Chinese names describe the parcel
                    // contents, so ProductList must be non-empty.
                    CreateXmlElement(writer, "content", order.ProductList[0].TradeNameEn);
                    CreateXmlElement(writer, "content_cn", order.ProductList[0].TradeNameCn);
                    CreateXmlElement(writer, "type_no", submitParam.TypeNo.GetHashCode().ToString());
                    // Weight uses the default decimal formatting, while the value below is fixed
                    // to two decimals.
                    CreateXmlElement(writer, "weight", weight.ToString());
                    CreateXmlElement(writer, "num", order.ProductList.Count.ToString());
                    CreateXmlElement(writer, "single_price", value.ToString("0.00"));
                    // The origin country is always sent as China.
                    CreateXmlElement(writer, "from_country", "China");
                    // These last three fields are written directly, without going through
                    // CreateXmlElement.
                    writer.WriteElementString("user_desc", order.Remark);
                    writer.WriteElementString("trande_no", submitParam.TrandeNo);
                    writer.WriteElementString("trade_amount", submitParam.TradeAmount);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            var strxml = Encoding.UTF8.GetString(ms.ToArray());
            return strxml.Substring(strxml.IndexOf('<'));
        }

        /// <summary>
        /// Wraps WriteElementString; an element is written even when the value is empty.
        /// </summary>
        private void CreateXmlElement(XmlWriter writer, string name, string value)
        {
            writer.WriteElementString(name, value);
        }
        #endregion

        /// <summary>
        /// 通过物流服务商进行打印
        /// </summary>
        /// <param name="printParameters">打印参数</param>
        /// <param name="conditions"></param>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            // errorString collects the reason that the final exception reports.
            string errorString = string.Empty;
            // Only a ZalroriaPrintParameter is accepted; null or any other parameter type is
            // rejected by the check below.
            var printParam = printParameters as ZalroriaPrintParameter;
            if (printParam == null)
            {
                throw new ArgumentNullException("打印参数为null");
            }

            // One print request carries every tracking number in conditions.
            string str = this.GetPrintXmlDatas(printParam, conditions);
            string respString = null;
            using (WebClient myWebClient = new WebClient())
            {
                try
                {
                    // Credentials for the body are read from Account inside GetPrintXmlDatas, so
                    // it must already be set.
                    respString = Encoding.UTF8.GetString(myWebClient.UploadData(this.GetPrintUrl, "POST", Encoding.UTF8.GetBytes(str)));
                }
                catch
                {
                    errorString = "服务链接失败，请稍后再试或联系优邮客户！";
                    // A transport failure is the only case that returns false instead of throwing.
                    return false;
                }
            }
            // An empty or whitespace reply skips parsing and ends in the exception below with an
            // empty message.
            if (!string.IsNullOrWhiteSpace(respString))
            {
                var xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                xdoc.LoadXml(respString);
                // On status "0" the reply is expected to hold the label address in a PDF_URL
                // element.
                if (string.Compare(xdoc.GetElementInnerText("status"), "0") == 0)
                {
                    var pdfUrl = xdoc.GetElementInnerText("PDF_URL");
                    Uri pdfUri;
                    // Only absolute http or https addresses are passed to OpenUri, so other
                    // schemes or relative text are reported as invalid.
                    if (Uri.TryCreate(pdfUrl, UriKind.Absolute, out pdfUri)
                        && (pdfUri.Scheme == Uri.UriSchemeHttp || pdfUri.Scheme == Uri.UriSchemeHttps))
                    {
                        try
                        {
                            // Opening the PDF address is the print step; success returns true.
                            LogisticsClientHelper.OpenUri(pdfUrl);
                            return true;
                        }
                        catch
                        {
                            errorString = "返回的不是有效的链接地址！" + xdoc.GetElementInnerText("PDF_URL");
                        }
                    }
                    else
                    {
                        // The returned address is appended to the message so the caller can see
                        // what the service sent.
                        errorString = "返回的不是有效的链接地址！" + xdoc.GetElementInnerText("PDF_URL");
                    }
                }
                else
                {
                    // A non-zero status carries its reason in error_message.
                    errorString = xdoc.GetElementInnerText("error_message");
                }
            }
            // Reached on every failure after a reply was received.
            throw new NotImplementedException(errorString);
        }

        /// <summary>
        /// Builds the print body: credentials, the print type, and a barcodes element listing the
        /// tracking numbers.
        /// </summary>
        private string GetPrintXmlDatas(ZalroriaPrintParameter printParam, LogisitcsQueryCondition[] conditions)
        {
            MemoryStream ms = new MemoryStream();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(true);
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(ms, settings))
            {
                writer.WriteStartElement("root");
                writer.WriteElementString("username", Account.AccountName);
                writer.WriteElementString("password", Account.AccountPassword);
                // PrintType is written as given, unlike the submission body, which sends the
                // GetHashCode text of PrintCode.
                writer.WriteElementString("printcode", printParam.PrintType);
                writer.WriteStartElement("barcodes");
                // An empty conditions array produces an empty barcodes element.
                foreach (var condition in conditions)
                {
                    writer.WriteElementString("barcode", condition.TrackingNumber);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            var strxml = Encoding.UTF8.GetString(ms.ToArray());
            // Trimmed to the first '<' to drop the byte-order-mark character, as in the other
            // builders.
            return strxml.Substring(strxml.IndexOf('<'));
        }

    }
}
