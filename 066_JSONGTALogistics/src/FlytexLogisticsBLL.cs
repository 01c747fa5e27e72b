/*
 * Works with a SOAP web service by building each envelope as text. Sumbit and VeyifyAccount both
 * post an Upload envelope whose request element holds a base64 XML order document built by
 * CreateData. CreateData reads AccountId and AccountPassword from Account, so Account must already
 * be assigned; VeyifyAccount assigns it before its own upload. Query goes through GetTrackNumber,
 * which posts a QueryTraceId envelope to a separate fixed endpoint. Each reply carries a second
 * XML document as the text of its result element, and that document is parsed again: a Flag of "1"
 * means success. Channels come from an XML file under the API root.
 */
using JSON.GTA.API.Contract;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Security;
using System.Xml;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics
{
    public class FlytexLogisticsBLL : LogisticsBLL
    {
         

        /// <summary>
        /// Endpoint for the Upload calls made by VeyifyAccount and Sumbit; GetTrackNumber posts to
        /// a different fixed address.
        /// </summary>
        public string LogisticsServerUrl
        {
            get
            {
                return "http://apiordersync.sellercube.com/WebSvc/OrderProcessSvc.asmx";
            }
        }


        /// <summary>
        /// Path of the channel list read by GetChannels, built from the API root returned by
        /// WebUtility.GetApiUri.
        /// </summary>
        public string LogisticsChannelUrl
        {
            get
            {
                return JSON.GTA.Utilities.WebUtility.GetApiUri() + "/Data/Channel/Flytexpress.xml";
            }
        }

        

        /// <summary>
        /// Returns a plain base object, since Print below does not use it.
        /// </summary>
        public override PrintParameterBase CreatePrintParameters()
        {          
            return new PrintParameterBase();
        }

        /// <summary>
        /// Always throws; the message includes the company's display name.
        /// </summary>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            throw new NotImplementedException(string.Format("{0}未支持打印面单功能", Company.GetDisplayName()));
        }

        /// <summary>
        /// Reads each Channel node under the Channels root, taking its Key and Name attributes and
        /// passing the name first to LogisticsChannel. The XML is loaded outside the try, so load
        /// errors are not rewrapped.
        /// </summary>
        public override LogisticsChannel[] GetChannels()
        {
            var xdoc = JSON.GTA.Utilities.WebUtility.LoadXml(LogisticsChannelUrl);
            var list = new List<LogisticsChannel>();
            try
            {
                foreach (XmlNode item in xdoc.SelectNodes("Channels/Channel"))
                {
                    var key = item.GetAttributeValue("Key");
                    var name = item.GetAttributeValue("Name");
                    list.Add(new LogisticsChannel(name, key));
                }
                return list.ToArray();
            }
            catch (Exception ex)
            {
                // Rethrows with only the message, which drops the original exception type and
                // stack trace.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Id and Password are the two fields VeyifyAccount requires: AccountId and a non-blank
        /// password.
        /// </summary>
        public override LogisticsClientAccountFields ClientAccountFields
        {
            get
            {
                return LogisticsClientAccountFields.Id | LogisticsClientAccountFields.Password;
            }
        }

        /// <summary>
        /// Checks the account by uploading an order that has no real contents. Any UploadResult
        /// that lacks the fixed password-error phrase returns true, so other errors from the
        /// service still count as success. HTTP and XML parse errors are not caught here.
        /// </summary>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            if (account == null)
                throw new ArgumentNullException("账号id和密码不能为空");
            if (!account.AccountId.HasValue)
                throw new ArgumentNullException("账户id不能为空");
            if (string.IsNullOrWhiteSpace(account.AccountPassword))
                throw new ArgumentNullException("账户密码不能为空");

            // Assigned before the upload because CreateData reads the id and password from
            // Account.
            Account = account;
           
            
            using (WebClient mywebclient = new WebClient())
            {
                mywebclient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                // 增加HTTP Header里 SOAPAction 的定义。
               
                mywebclient.Headers["SOAPAction"] = "http://tempuri.org/Upload";
               
                StringBuilder sbSoap = new StringBuilder();
                 
                sbSoap.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                sbSoap.AppendLine("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">");
                sbSoap.AppendLine("  <soap:Body>");
                sbSoap.AppendLine("    <Upload xmlns=\"http://tempuri.org/\">");
                sbSoap.Append("      <request>");
                // The order is built around an empty parameter object because CreateData casts the
                // parameters to this type and reads SelecPackType from them.
                sbSoap.Append(Convert.ToBase64String(CreateData(new LogisticsOrder(new FlytexSubmitParameter {  }))));
                sbSoap.AppendLine("</request>");
                sbSoap.AppendLine("    </Upload >");
                sbSoap.AppendLine("  </soap:Body>");
                sbSoap.AppendLine("</soap:Envelope>");

                // The body is sent as explicit UTF-8 bytes and the reply is decoded as UTF-8.
                string value = Encoding.UTF8.GetString(mywebclient.UploadData(LogisticsServerUrl, Encoding.UTF8.GetBytes(sbSoap.ToString())));//上传
                XmlDocument soapDoc = new XmlDocument();
                soapDoc.LoadXml(value);
                if (!soapDoc.GetElementInnerText("UploadResult").Contains("密码错误"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the tracking value as the result's first argument, with every other field blank
        /// or zero. On failure it throws NotImplementedException carrying the text GetTrackNumber
        /// put in value.
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {  
          string value;
            if (GetTrackNumber(condition.Number, out value))
            {
                return new LogisticsSubmitReslut(value, string.Empty, LogisticsCompany.None, 0, 0, string.Empty, string.Empty, string.Empty);
            }
            throw new NotImplementedException(value);
          
        }

        /// <summary>
        /// Returns true only when the inner document has Flag "1", with value set to TraceId.
        /// Otherwise it returns false with value set to the inner Cause, to the raw reply when the
        /// result text is blank, to a fixed retry message when the reply is null, or to the
        /// WebException message. Other exceptions, such as an XmlException from a reply that is not
        /// XML, propagate.
        /// </summary>
        private bool GetTrackNumber(string orderId, out string value)
        {
            try
            {
                using (WebClient mywebclient = new WebClient())
                {
                    mywebclient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    // 增加HTTP Header里 SOAPAction 的定义。
                    mywebclient.Headers["SOAPAction"] = "http://tempuri.org/QueryTraceId";
                    StringBuilder sbSoap = new StringBuilder();
                    sbSoap.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                    sbSoap.AppendLine("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">");
                    sbSoap.AppendLine("  <soap:Body>");
                    sbSoap.AppendLine("    <QueryTraceId  xmlns=\"http://tempuri.org/\">");
                    sbSoap.Append("      <request>");
                    // The order id is placed inside the request element as given.
                    sbSoap.Append(orderId);
                    sbSoap.AppendLine("</request>");
                    sbSoap.AppendLine("    </QueryTraceId  >");
                    sbSoap.AppendLine("  </soap:Body>");
                    sbSoap.AppendLine("</soap:Envelope>");

                    string returnValue = mywebclient.UploadString("http://www.flytexpress.com/WebSvc/OrderProcessSvc.asmx", sbSoap.ToString());//上传
                    if (returnValue != null)
                    {
                        XmlDocument xmlRet = new XmlDocument();
                        xmlRet.LoadXml(returnValue);
                        var returnStr = xmlRet.GetElementInnerText("QueryTraceIdResult");
                        if (!string.IsNullOrWhiteSpace(returnStr))
                        {
                            // The result element's text is itself an XML document holding Flag,
                            // TraceId or Cause, so it is loaded into the same XmlDocument,
                            // replacing the envelope.
                            xmlRet.LoadXml(returnStr);
                            if (xmlRet.GetElementInnerText("Flag") == "1")
                            {
                                value = xmlRet.GetElementInnerText("TraceId");
                                return true;
                            }
                            else
                            {
                                value = xmlRet.GetElementInnerText("Cause");
                            }
                            return false;
                        }
                        else
                        {
                            value = returnValue;
                            return false;
                        }
                    }
                    else
                    {
                        // Fixed message asking the caller to fetch again later.
                        value = "请稍后重新获取";
                        return false;
                    }
                }
            }
            catch (WebException ex)
            {
                value = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Supplies the parameter type that CreateData expects to find on the order.
        /// </summary>
        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new FlytexSubmitParameter();
        }

        public override SubmitParameterBase  CreateSubmitParameters(string jsonStr)
        {
            // Newtonsoft returns null for a JSON "null" input, so the caller can receive null
            // here.
            return JsonConvert.DeserializeObject<FlytexSubmitParameter>(jsonStr);
        }

        /// <summary>
        /// Runs only when the order has at least one product; an empty list falls through to the
        /// final throw with an empty message. Every failure inside the try, including the throws
        /// written there, ends up as a NotImplementedException carrying the message.
        /// </summary>
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            string errorString = string.Empty;
            if (logisticsOrder.ProductList.Count > 0)
            {
                try
                {
                    using (WebClient mywebclient = new WebClient())
                    {
                        mywebclient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                        // 增加HTTP Header里 SOAPAction 的定义。
                        mywebclient.Headers["SOAPAction"] = "http://tempuri.org/Upload";
                        StringBuilder sbSoap = new StringBuilder();
                        sbSoap.AppendLine("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                        sbSoap.AppendLine("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">");
                        sbSoap.AppendLine("  <soap:Body>");
                        sbSoap.AppendLine("    <Upload xmlns=\"http://tempuri.org/\">");
                        sbSoap.Append("      <request>");
                        sbSoap.Append(Convert.ToBase64String(CreateData(logisticsOrder)));
                        sbSoap.AppendLine("</request>");
                        sbSoap.AppendLine("    </Upload >");
                        sbSoap.AppendLine("  </soap:Body>");
                        sbSoap.AppendLine("</soap:Envelope>");

                        string value = Encoding.UTF8.GetString(mywebclient.UploadData(LogisticsServerUrl, Encoding.UTF8.GetBytes(sbSoap.ToString())));//上传
                        XmlDocument soapDoc = new XmlDocument();
                        soapDoc.LoadXml(value);
                        // UploadResult text holds the inner result document; a blank value makes
                        // the method throw with the whole raw reply.
                        var returnStr = soapDoc.GetElementInnerText("UploadResult");
                        if (!string.IsNullOrWhiteSpace(returnStr))
                        {

                            soapDoc.LoadXml(returnStr);
                            if (soapDoc.GetElementInnerText("Flag") == "1")
                            {
                                var orderId = soapDoc.GetElementInnerText("OrderId");
                                var TraceId = soapDoc.GetElementInnerText("TraceId");

                                // A success reply without OrderId throws with errorString, which
                                // is still empty at this point.
                                if (string.IsNullOrWhiteSpace(orderId))
                                {
                                    throw new NotImplementedException(errorString);
                                }
                                errorString = string.Empty;
                                // TraceId takes the place of OrderId when present: OrderId "A1"
                                // with TraceId "T9" gives "T9" as the result number.
                                if (!string.IsNullOrWhiteSpace(TraceId))
                                {
                                    orderId = TraceId;
                                }
                                // The order Number must parse as Int64; otherwise Convert throws
                                // FormatException, which the catch below rewraps. Account.SeqId is
                                // also read here.
                                return new LogisticsSubmitReslut(orderId, logisticsOrder.LogisticsWay, logisticsOrder.Company, Account.SeqId, Convert.ToInt64(logisticsOrder.Number), LogisticsRule.PlatformLogisticsWay, LogisticsRule.PlatformTrackingWebsite, LogisticsRule.PlatformLogisticsRemark);
                            }
                            else
                            {
                                // The message list starts with Cause, then adds each distinct
                                // trimmed Reason. For example, Cause "bad zip" with Reasons "bad
                                // zip" and "no phone" gives "bad zip" and "no phone" on separate
                                // lines. When nothing is found, the inner document's raw text is
                                // used instead.
                                var err_list = new List<string>();
                                var err = soapDoc.GetElementInnerText("Cause");
                                if (!string.IsNullOrWhiteSpace(err))
                                {
                                    err_list.Add(err.Trim());
                                }
                                var errs = soapDoc.GetElementsByTagName("Reason");
                                if (errs.Count > 0)
                                {
                                    foreach (var item in errs)
                                    {
                                        err = ((XmlNode)item).InnerText;
                                        if (!string.IsNullOrWhiteSpace(err))
                                        {
                                            err = err.Trim();
                                            if (!err_list.Contains(err))
                                            {
                                                err_list.Add(err);
                                            }
                                        }
                                    }
                                }
                                if (err_list.Count > 0)
                                {
                                    errorString = string.Join(Environment.NewLine, err_list);
                                }
                                else
                                {
                                    errorString = returnStr;
                                }
                                throw new NotImplementedException(errorString);
                            }
                        }
                        else
                        {
                            throw new NotImplementedException(value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Keeps only the message, so callers always receive NotImplementedException
                    // whatever the original type was.
                    throw new NotImplementedException(ex.Message);
                }
            }
            // Reached only when ProductList is empty.
            throw new NotImplementedException(errorString);
        }

        /// <summary>
        /// Writes the OrderUp document into memory as indented UTF-8 with no byte-order mark and
        /// returns its bytes, which the callers base64-encode.
        /// </summary>
        private byte[] CreateData(LogisticsOrder item)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = new UTF8Encoding(false);
                settings.Indent = true;
                using (XmlWriter writer = XmlWriter.Create(stream, settings))
                {
                    writer.WriteStartElement("OrderUp");
                    writer.WriteElementString("CustomerId", Account.AccountId.ToString());
                    // HashPasswordForStoringInConfigFile returns the MD5 as uppercase hex.
                    var md5psw = FormsAuthentication.HashPasswordForStoringInConfigFile(Account.AccountPassword, "MD5");
                    // With AccountId 1001 and a hash H, Sign becomes "1001##H##1".
                    writer.WriteElementString("Sign", Account.AccountId + "##" + md5psw + "##1");
                    writer.WriteElementString("SignFlag", "scb.logistics.assistant");
                    writer.WriteStartElement("OrderList");
                    writer.WriteStartElement("OrderInfo");

                    // If the parameters are of another type or null, the as-cast gives null and
                    // reading SelecPackType below throws NullReferenceException.
                    FlytexSubmitParameter pararmeter = item.SubmitParameters as FlytexSubmitParameter;
                   
                    
                    writer.WriteElementString("Country", item.Country);
                    writer.WriteElementString("PostType", item.LogisticsWay);
                    writer.WriteElementString("ReceiverName", item.Name);
                    writer.WriteElementString("Email", item.Email);
                    writer.WriteElementString("ReceiveAddr", string.Empty);
                    writer.WriteElementString("Address1", item.Street1);
                    writer.WriteElementString("Address2", item.Street2);
                    writer.WriteElementString("State", item.Province);
                    writer.WriteElementString("City", item.City);
                    writer.WriteElementString("Zip", item.Postcode);
                    writer.WriteElementString("Phone", item.Mobile);
                    writer.WriteElementString("Remark", item.Remark);
                    writer.WriteElementString("PackType", pararmeter.SelecPackType.ToString());
                    writer.WriteElementString("PackInfo1", string.Empty);
                    writer.WriteElementString("PackInfo1", string.Empty);
                    writer.WriteElementString("PackInfo2", string.Empty);
                    writer.WriteElementString("PackInfo3", string.Empty);
                    // Writes the enum's numeric value, not its name.
                    writer.WriteElementString("Usps3DaysIsReg", ((byte)pararmeter.SelecSignelType).ToString());
                    writer.WriteElementString("CustomerOrderNo", item.Number);
                    writer.WriteStartElement("PackageList");
                    // Writes one PackageInfo per product, with prices formatted to two places (3.5
                    // becomes "3.50").
                    foreach (var product in item.ProductList)
                    {
                        writer.WriteStartElement("PackageInfo");
                        writer.WriteElementString("PkgEnName", product.TradeNameEn);
                        writer.WriteElementString("PkgCnName", product.TradeNameCn);
                        writer.WriteElementString("Num", product.Quantity.ToString());
                        writer.WriteElementString("ItemCode", product.SkuCode);
                        writer.WriteElementString("CurrencyType", "USD");
                        writer.WriteElementString("UnitPrice", product.UnitPrice.ToString("0.00"));
                        writer.WriteElementString("RealPrice", product.UnitPrice.ToString("0.00"));
                        writer.WriteElementString("CurrencyType", "CN");
                        writer.WriteElementString("HaikwanCode", product.HSCode);
                        writer.WriteEndElement();
                    }
                    // The four end calls close PackageList, OrderInfo, OrderList and OrderUp, in
                    // that order.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    // Flushes and closes before ToArray so all buffered output is in the stream.
                    writer.Flush();
                    writer.Close();
                }
                return stream.ToArray();
            }
        }


    }
}
