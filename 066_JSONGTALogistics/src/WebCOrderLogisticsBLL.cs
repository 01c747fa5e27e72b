/*
 * Talks to a remote order service whose operations are chosen by an action query parameter on one
 * base address, which derived classes supply through ServerUrl. Each operation builds an XML
 * request with XmlWriter, prefixes it with "xml=" and posts it as a form body. It then parses the
 * XML reply with XmlDocument and reads elements by name through GetElementInnerText. Every request
 * carries the account password as authtoken and the account name as clientid, so VeyifyAccount's
 * checks on those two values matter for all calls. Sumbit stores a corpbillid&channelid pair in
 * PostAccountId, and Query expects that same shape in a condition's Other1.
 */
using JSON.GTA.BasicLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Xml;
using System.Net.Mail;
using System.IO;
using System.Web;

using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// Derived classes must supply ServerUrl, which is turned into the base address that fills the
    /// {0} slot of every endpoint template at the end of the class.
    /// </summary>
    public abstract class WebCOrderLogisticsBLL : LogisticsBLL
    {
        /// <summary>
        /// 没有发货地址和联系人
        /// </summary>
        public override bool HasSender { get { return false; } }
        /// <summary>
        /// 发布地址
        /// </summary>
        public abstract string ServerUrl { get; }
        /// <summary>
        /// 获取子渠道
        /// </summary>
        /// <returns></returns>
        public override LogisticsChannel[] GetChannels()
        {
            // The request is written into memory with indentation and a UTF-8 encoding that emits
            // a byte-order mark, and is then turned back into a string.
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(true),
                Indent = true,
            };


            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {

                writer.WriteStartElement("CreateAndPreAlertOrderService");
                writer.WriteElementString("authtoken", this.Account.AccountPassword);
                writer.WriteElementString("clientid", this.Account.AccountName.ToString());

                writer.WriteFullEndElement();
            }

            // Decoding keeps the byte-order mark as a leading character, so the string is cut at
            // the first '<' before it is posted.
            string xmlStr = Encoding.UTF8.GetString(stream.ToArray());
            xmlStr = xmlStr.Substring(xmlStr.IndexOf('<'));

            string result = null;
            // The channel request body is encoded with code page 936 (GBK). Any failure while
            // sending or reading, whatever its cause, reaches the caller only as
            // NotFoundServiceException.
            try
            {
                byte[] datas = System.Text.Encoding.GetEncoding(936).GetBytes("xml=" + xmlStr);

                result = this.GetResponseString(string.Format(this.getChannelUrl, LogisticsServer.GetUri(ServerUrl)), datas);
            }
            catch
            {
                throw new NotFoundServiceException();
            }

           
            List<LogisticsChannel> list = new List<LogisticsChannel>();
            if (null != result)
            {
                XmlDocument doc = new XmlDocument { XmlResolver = null };
                doc.LoadXml(result);

                // If the document's second child node is named CreateOrderService, the reply is
                // treated as a refused login, and its Ack text becomes the UnlicensedException
                // message.
                if (0 == string.Compare(doc.ChildNodes.Item(1).Name, "CreateOrderService"))
                {
                    throw new UnlicensedException(doc.GetElementInnerText("Ack"));
                }

                // Channels are read from the child nodes of the Channel root element.
                XmlNodeList nodes = doc.SelectSingleNode("Channel").ChildNodes;

                string error = null;
                // A missing or unreadable error element is ignored, so only a non-empty error text
                // stops the listing.
                try
                {
                    error = doc.GetElementInnerText("error");

                }
                catch{}

                if (!string.IsNullOrEmpty(error))
                    throw new UnlicensedException(error);
                else
                {
                    // Children are read in pairs: the odd-index node is the first constructor
                    // argument and the even-index node before it is the second. Six children give
                    // the pairs (1,0), (3,2) and (5,4); with seven children, the integer division
                    // drops the last node.
                    for (int i = 0; i < nodes.Count / 2; i++)
                    {
                        list.Add(new LogisticsChannel(nodes.Item(i * 2 + 1).InnerText, nodes.Item(i * 2).InnerText));
                    }
                }
            }

            // A null reply gives an empty array rather than an error.
            return list.ToArray();
        }

        /// <summary>
        /// 提交物流订单
        /// </summary>
        /// <param name="logisticsOrder"></param>
        /// <returns></returns>
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            // The order XML from GetOrderData is sent as a form field named xml, encoded as UTF-8.
            var kv = "xml=" + GetOrderData(logisticsOrder);
            byte[] postData = System.Text.Encoding.UTF8.GetBytes(kv);
            string result = null;
            try
            {
                result = this.GetResponseString(string.Format(this.addDJCCorder, LogisticsServer.GetUri(ServerUrl)), postData);
            }
            catch 
            {
                throw new NotFoundServiceException();
            }
           

            var doc = new XmlDocument { XmlResolver = null };
            // A reply that is not well-formed XML is raised as an Exception carrying the raw reply
            // text, so a server error page reaches the user as it is.
            try { doc.LoadXml(result); } catch { throw new Exception(result); }

            // The submit counts as successful only when Ack equals the fixed success text.
            if (0 == string.Compare(doc.GetElementInnerText("Ack"), "执行成功！"))
            {
                string logisticsId = doc.GetElementInnerText("billid");
                // Joins the returned corpbillid and channelid with '&', e.g. "A123&5". Query later
                // splits on '&' and needs exactly two parts, so neither value may contain '&'.
                string postId = doc.GetElementInnerText("corpbillid") + "&" + doc.GetElementInnerText("channelid");
                LogisticsSubmitReslut result1;
                // When no billid comes back, the result has an empty tracking number and the user
                // is told to refresh the logistics data later, but the submit still counts as
                // successful.
                if (!string.IsNullOrWhiteSpace(logisticsId))
                {
                    result1 = new LogisticsSubmitReslut(logisticsId, "", LogisticsCompany.None, 0, 0, "", "", "");
                }
                else
                {
                    result1 = new LogisticsSubmitReslut(string.Empty, "", LogisticsCompany.None, 0, 0, "", "", "");
                    UserInterfaceFactory.Message.ShowMessage("提示", "待后从物流更新物流信息！");
                }

                result1.PostAccountId = postId;
                return result1;
            }
            else
            {
                // On failure the Error and DefineMessage texts are joined. If both are blank only
                // Ack is reported; otherwise Ack and the details are given on separate lines.
                string error = doc.GetElementInnerText("Error") + doc.GetElementInnerText("DefineMessage");

                if (string.IsNullOrWhiteSpace(error))
                {

                    throw new Exception(doc.GetElementInnerText("Ack"));
                }

                throw new Exception(doc.GetElementInnerText("Ack") + "\r\n" + error);
            }
        }

        /// <summary>
        /// 获取提交数据
        /// </summary>
        /// <param name="order"></param>
        /// <returns></returns>
        private string GetOrderData(LogisticsOrder order)
        {
            // Uses the same in-memory writing and trimming of the byte-order mark as GetChannels.
            // The root holds the credentials and one CreateAndPreAlertOrderRequest inside a
            // request array.
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Encoding = new UTF8Encoding(true),
                Indent = true,
            };

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {

                writer.WriteStartElement("CreateAndPreAlertOrderService");
                this.CreateXmlElement(writer, "authtoken", Account.AccountPassword);
                this.CreateXmlElement(writer, "clientid", Account.AccountName);

                writer.WriteStartElement("CreateAndPreAlertOrderRequestArray");
                    writer.WriteStartElement("CreateAndPreAlertOrderRequest");
                    #region 提交参数
                            // Text values are first escaped as JavaScript string content and then
                            // URL-encoded, e.g. a "b" becomes a \"b\" and then a+%5c%22b%5c%22.
                            // CreateXmlElement skips blank values, so such an element is left out
                            // rather than sent empty.
                            this.CreateXmlElement(writer, "billid", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.TrackingNumber)));
                            this.CreateXmlElement(writer, "refernumb", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.Number)));
                            this.CreateXmlElement(writer, "channelid", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.LogisticsWay)));
                            this.CreateXmlElement(writer, "recname", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.Name)));
                            // Both street lines are joined with " , " and Windows line breaks
                            // become spaces. When Street2 is empty the value still ends with " ,
                            // ", e.g. "1 Main St , ".
                            string address = order.Street1 + " , " + order.Street2;
                            address = address.Replace("\r\n", " ");
                            this.CreateXmlElement(writer, "recaddr", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(address)));
                            this.CreateXmlElement(writer, "rectel", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.Tel)));
                            this.CreateXmlElement(writer, "recmobile", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.Mobile)));

                            // The country code goes through GetCountryCode before it is encoded.
                            string cCode = GetCountryCode(order.Country);
                                this.CreateXmlElement(writer, "country", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(cCode)));
                           
                            this.CreateXmlElement(writer, "reccorp", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.Street2)));
                            this.CreateXmlElement(writer, "recprovince", HttpUtility.UrlDecode(HttpUtility.JavaScriptStringEncode(order.Province)));
                            this.CreateXmlElement(writer, "reccity", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.City)));
                            this.CreateXmlElement(writer, "recpost", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.Postcode)));
                            this.CreateXmlElement(writer, "recemail", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(order.Email)));

                            writer.WriteStartElement("DeclareInvoiceArray");
                            // One DeclareInvoice element is written per product line, in list
                            // order.
                            foreach (LogisticsOrderProduct detail in order.ProductList)
                            {
                                writer.WriteStartElement("DeclareInvoice");
                                    this.CreateXmlElement(writer, "itemphnote", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(detail.Remark)));
                                    this.CreateXmlElement(writer, "itemcont", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(detail.TradeNameCn)));//TradeNameCn
                                    this.CreateXmlElement(writer, "itemcustoms", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(detail.TradeNameEn)));
                                    // itemvalue is the line total: a unit price of 2.5 with a
                                    // quantity of 4 gives 10, while itemsbprice below carries the
                                    // unit price alone. Numeric values are not URL-encoded.
                                    this.CreateXmlElement(writer, "itemvalue", (detail.UnitPrice * detail.Quantity).ToString());
                                    this.CreateXmlElement(writer, "itempeihuo", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(detail.SkuProperties)));
                                    this.CreateXmlElement(writer, "itemnum", detail.Quantity.ToString());
                                    this.CreateXmlElement(writer, "itemunit", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(detail.Unit.ToString())));
                                    this.CreateXmlElement(writer, "itemsbprice", (detail.UnitPrice).ToString());
                                    this.CreateXmlElement(writer, "itemimgurl", HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(string.Empty)));
                                writer.WriteEndElement();
                            }
                            writer.WriteEndElement();
                    #endregion
                        // These three closes end the request, the request array and the root
                        // element, in that order.
                        writer.WriteEndElement();
                    writer.WriteEndElement();
                writer.WriteEndElement();
            }

            string xmlStr = Encoding.UTF8.GetString(stream.ToArray());
            return xmlStr.Substring(xmlStr.IndexOf('<'));
        }

        /// <summary>
        /// Writes an element only when the value has non-whitespace text; null, empty and blank
        /// values produce no element at all.
        /// </summary>
        private void CreateXmlElement(XmlWriter writer, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }

        /// <summary>
        /// Replaces five specific input codes with the codes sent to the service; any other value,
        /// null included, is returned unchanged.
        /// </summary>
        private string GetCountryCode(string countryCode)
        {
            switch (countryCode)
            {
                case "SRB":
                    return "RS";
                case "MNE":
                    return "ME";
                case "PS":
                        return "BL";
                case "GGY":
                    return "GG";
                case "BLM":
                    return "XY";
                default:
                    return countryCode;
            }
        }


        /// <summary>
        /// 订单查询
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            //订单查询必须是提交供应商返回的ID
            string corpbillid = condition.Other1;
            // Other1 must hold the pair in the corpbillid&channelid form that Sumbit produces,
            // e.g. "A123&5" splits into two parts.
            var postid = corpbillid.Split(new char[]{'&'});

            if (postid.Length == 2)
            {
                var datas = "xml=" + GetXmlDatas(postid);
                // Like the channel request, this body is encoded with code page 936 (GBK).
                byte[] postData = System.Text.Encoding.GetEncoding(936).GetBytes(datas);

                string result = null;
                try
                {
                    // The post is made inline rather than through GetResponseString. The reply is
                    // read with StreamReader's default UTF-8 handling, whatever the Content-Type
                    // says.
                    HttpWebRequest request = WebRequest.Create(string.Format(this.getReOrderBillid, LogisticsServer.GetUri(this.ServerUrl))) as HttpWebRequest;
                    request.Method = "post";
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.KeepAlive = false;
                    request.AllowAutoRedirect = false;
                    request.ContentLength = postData.Length;
                    System.IO.Stream stream = request.GetRequestStream();
                    stream.Write(postData, 0, postData.Length);
                    stream.Flush();
                    stream.Close();
                    HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        result = reader.ReadToEnd();
                    }

                    response.Close();
                }
                catch
                {
                    // Every send or read failure is reported as NotFoundServiceException.
                    throw new NotFoundServiceException();
                }
                

                if (null != result)
                {
                    XmlDocument doc = new XmlDocument { XmlResolver = null };
                    doc.LoadXml(result);

                    // Here success is the literal Ack value "true", unlike the success text Sumbit
                    // checks.
                    if (0 == string.Compare(doc.GetElementInnerText("Ack"), "true"))
                    {
                        // A successful reply without rebillid is reported as a missing number.
                        // Otherwise the result keeps the original pair in PostAccountId so that
                        // later queries can use it again.
                        string logisticsNumber = doc.GetElementInnerText("rebillid");
                        if (!string.IsNullOrWhiteSpace(logisticsNumber))
                        {
                            var reSult = new LogisticsSubmitReslut(logisticsNumber, "", LogisticsCompany.None, 0, 0, "", "", "");
                            reSult.PostAccountId = corpbillid;
                            return reSult;
                        }
                        else
                        {
                            throw new Exception("单号不存在");
                        }
                    }
                    else
                    {
                        throw new Exception(doc.GetElementInnerText("Errror"));
                    }
                }
            }
            else if(corpbillid.Length != 2)
            {
                throw new Exception("单号不存在");
            }

            // This is also reached when a two-part query gets a null reply.
            throw new Exception("请先登录后，再更新物流信息！");
        }


        /// <summary>
        /// 获取查询的提交数据
        /// </summary>
        /// <param name="corpbillidAChannelids"></param>
        /// <returns></returns>
        private string GetXmlDatas(string[] corpbillidAChannelids)
        {
            // Expects at least two items: the first is sent as corpbillid and the second as
            // channelid. The default XmlWriterSettings also use UTF-8 with a byte-order mark,
            // which the final Substring removes.
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true,
            };

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {

                writer.WriteStartElement("ChannelAndCorpBillidServiceRequest");
                writer.WriteElementString("authtoken", Account.AccountPassword);
                writer.WriteElementString("clientid", Account.AccountName);

                writer.WriteStartElement("ChannelAndCorpBillidArray");
                writer.WriteElementString("corpbillid", corpbillidAChannelids[0]);
                writer.WriteElementString("channelid", corpbillidAChannelids[1]);

                writer.WriteEndElement();
                writer.WriteEndElement();
            }

            string xmlStr = Encoding.UTF8.GetString(stream.ToArray());
            return xmlStr.Substring(xmlStr.IndexOf('<'));
        }

        /// <summary>
        /// 订单打印
        /// </summary>
        /// <param name="printParameters"></param>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
             // A parameter object that is not a WebCOrderPrintParameter, null included, is
             // rejected with ArgumentNullException.
             var param = printParameters as WebCOrderPrintParameter;
            if (param == null)
            {
                throw new ArgumentNullException("打印参数为null");
            }

            // The Other1 values of all conditions are sent together in one request.
            var datas = "xml=" + getXmlDatas(conditions.Select(p => p.Other1).ToArray(),param);

            byte[] postData = System.Text.Encoding.UTF8.GetBytes(datas);

            string result = null;
            try
            {
                // This post is made inline like Query's, but the reply is read explicitly as
                // UTF-8.
                HttpWebRequest request = WebRequest.Create(string.Format(this.getOrderPrintLabel, LogisticsServer.GetUri(this.ServerUrl))) as HttpWebRequest;
                request.Method = "post";
                request.ContentType = "application/x-www-form-urlencoded";
                request.KeepAlive = false;
                request.AllowAutoRedirect = false;
                request.ContentLength = postData.Length;
                Stream stream = request.GetRequestStream();
                stream.Write(postData, 0, postData.Length);
                stream.Flush();
                stream.Close();
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                using (var reader = new System.IO.StreamReader(response.GetResponseStream(),Encoding.UTF8))
                {
                    result = reader.ReadToEnd();
                    
                }
            }
            catch
            {
                // Failures are rethrown as a plain Exception carrying the NotFoundServiceException
                // message, so a caller that catches NotFoundServiceException will not see them.
                throw new Exception(new NotFoundServiceException().Message);
            }

            if (!string.IsNullOrWhiteSpace(result))
            {
                XmlDocument doc = new XmlDocument { XmlResolver = null };

                doc.LoadXml(result);

                // An Ack of "true" opens the returned printurl. Any other reply shows its error
                // text in a message box instead of throwing.
                if (0 == string.Compare(doc.GetElementInnerText("Ack"), "true"))
                {
                    LogisticsClientHelper.OpenUri(doc.GetElementInnerText("printurl"));
                    
                }
                else
                {
                    UserInterfaceFactory.Message.ShowMessage("提示", doc.GetElementInnerText("Errror"));
                }
            }

            // Returns true whenever no exception escapes, including when the service reported an
            // error or the reply was blank.
            return true;
        }

        private string getXmlDatas(string[] Corpbillids,WebCOrderPrintParameter parameters)
        {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true,
            };

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {

                writer.WriteStartElement("GeOrdertPrintServiceRequest");
                writer.WriteElementString("authtoken", Account.AccountPassword);
                writer.WriteElementString("clientid", Account.AccountName);

                // The values in Corpbillids are joined with commas into a single corpbillid
                // element.
                writer.WriteElementString("corpbillid", string.Join(",", Corpbillids));
                writer.WriteElementString("url", "http://203.0.113.10:8680/");
                // paper carries the ToString text of the selected paper type.
                writer.WriteElementString("paper", parameters.SelectPrintPaperType.ToString());

                // content lists the chosen parts as codes 1 (address), 2 (declaration) and 3
                // (distribution information). Address plus distribution builds "1,3,", and
                // trimming the last comma gives "1,3".
                var content = new StringBuilder();

                if (parameters.IsPrintAddress)
                {
                    content.Append("1");
                    content.Append(",");
                }

                if (parameters.IsPrintDeclaration)
                {
                    content.Append("2");
                    content.Append(",");
                }

                if (parameters.IsPrintDistributionInformation)
                {
                    content.Append("3");
                    content.Append(",");
                }

                if (!string.IsNullOrWhiteSpace(content.ToString()))
                {
                    content.Remove(content.Length - 1, 1);
                    writer.WriteElementString("content", content.ToString());
                }
                else
                {
                    // With nothing selected, the content element is still written, but empty.
                    writer.WriteElementString("content",null);
                }

                // ifprinttime is always present, as 1 or 0.
                if (parameters.IsPrintTime)
                {
                    writer.WriteElementString("ifprinttime", "1");
                }
                else
                {
                    writer.WriteElementString("ifprinttime","0");
                }

                writer.WriteEndElement();
            }

            string xmlStr = Encoding.UTF8.GetString(stream.ToArray());
            return xmlStr.Substring(xmlStr.IndexOf('<'));
        }

        /// <summary>
        /// Only the account name and password are asked for; they become clientid and authtoken in
        /// every request.
        /// </summary>
        public override LogisticsClientAccountFields ClientAccountFields
        {
            get
            {
                return LogisticsClientAccountFields.Name | LogisticsClientAccountFields.Password;
            }
        }

        /// <summary>
        /// Checks only that the account and both fields are present and not blank, and throws a
        /// different message for each case. Nothing is sent to the service.
        /// </summary>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            if (null == account)
            {
                throw new Exception("账号名称和密码为空");
            }

            if (string.IsNullOrWhiteSpace(account.AccountName))
            {
                throw new Exception("账号名称为空");
            }

            if (string.IsNullOrWhiteSpace(account.AccountPassword))
            {
                throw new Exception("密码为空");
            }

            return true;
        }

        public override PrintParameterBase CreatePrintParameters()
        {
            return new WebCOrderPrintParameter();
        }

        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new WebCOrderSubmitParameter();
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            // Restores the submit parameters from JSON with Json.NET.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<WebCOrderSubmitParameter>(jsonStr);
        }

        /// <summary>
        /// Shared by GetChannels and Sumbit: posts the bytes as a form body without redirects or
        /// keep-alive and returns the whole reply text.
        /// </summary>
        private string GetResponseString(string url, byte[] datas)
        {
            string result = string.Empty;
            HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
            request.Method = "Post";
            request.ContentType = "application/x-www-form-urlencoded";
            request.KeepAlive = false;
            request.AllowAutoRedirect = false;
            request.ContentLength = datas.Length;
            Stream stream = request.GetRequestStream();
            stream.Write(datas, 0, datas.Length);
            stream.Flush();
            stream.Close();

            HttpWebResponse response = request.GetResponse() as HttpWebResponse;
            StreamReader reader = null;
            // A Content-Type that contains the lowercase text gbk is decoded with the system
            // default encoding, and any other reply as UTF-8. The check is case-sensitive.
            if (response.Headers[HttpResponseHeader.ContentType].Contains("gbk"))
            {
                reader = new StreamReader(response.GetResponseStream(), Encoding.Default);
            }
            else
            {
                reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8);
            }

            result = reader.ReadToEnd();
            reader.Close();
            response.Close();

            return result;
        }




        #region 接口地址
        /// <summary>
        /// 提交单包车
        /// </summary>
        public readonly string addDJCCorder = ("{0}WebCOrder?action=addYBCorder");
        /// <summary>
        /// 获取渠道
        /// </summary>
        public  readonly string getChannelUrl = ("{0}WebCOrder?action=getChannel");
        /// <summary>
        /// 查询物流
        /// </summary>
        public readonly string getReOrderBillid = ("{0}WebCOrder?action=getReOrderBillid");
        /// <summary>
        /// 打印物流单据
        /// </summary>
        public readonly string getOrderPrintLabel = ("{0}WebCOrder?action=getOrderPrintLabel");
        #endregion
    }
}
