/*
 * Talks to a carrier's SOAP order service over HTTP POST to list transport channels, check an
 * account token, submit orders and open label printing in a browser. Requests are hand-built SOAP
 * envelopes, and replies are parsed with XPath under the soap and ns1 prefixes. VeyifyAccount
 * stores the account before calling the service, and CreateXmlDataForOrder and Print read the
 * token from that stored account, so verification must run before submitting or printing. Order
 * building needs the submit parameters to be the carrier-specific type that the
 * CreateSubmitParameters overloads produce.
 */
using JSON.GTA.API.Contract;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace JSON.GTA.Logistics
{
    public class AlsatorLogisticsBLL : LogisticsBLL
    {
        public string LogisticsWayUrl
        {
            get
            {
                return "http://kd.alsator.net:8086/xms/services/order?wsdl";
            }
        }

        public string ServerUrl
        {
            get { return "http://kd.alsator.net:8086/xms/services/order?wsdl"; }
        }

        /// <summary>
        /// Returns true because CreateXmlDataForOrder reads the sender's street, name, postcode and
        /// mobile from the order.
        /// </summary>
        public override bool HasSender
        {
            get { return true; }
        }

        public override PrintParameterBase CreatePrintParameters()
        {
            return new PrintParameterBase();
        }


        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new AlsatorPostSubmitParameter();
        }

        /// <summary>
        /// Deserializes into the carrier-specific parameter type, because CreateXmlDataForOrder
        /// casts SubmitParameters to that type to read cargo code, goods category, description and
        /// insured flag.
        /// </summary>
        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<AlsatorPostSubmitParameter>(jsonStr);
        }

        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            throw new NotImplementedException(string.Format(Properties.Resources.NotSupplyQuery, DisplayHelper.GetDisplayName(this.Company)));
        }

        /// <summary>
        /// Returns null, not an empty array, when the reply body is blank or whitespace.
        /// </summary>
        public override LogisticsChannel[] GetChannels()
        {
            string result = null;
            AlsatorLogisticsChannel[] Channels = null;
            using (WebClient client = new WebClient())
            {

                string RequestString = GetLogisticsXmlString();
                client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8"; //采取POST方式必须加的header，如果改为GET方式的话就去掉这句话即可
                client.Headers["SOAPAction"] = "";
                result = Encoding.UTF8.GetString
                        (client.UploadData(LogisticsWayUrl, "POST",
                                      Encoding.UTF8.GetBytes(RequestString)));
                if (!string.IsNullOrWhiteSpace(result))
                {
                    XmlDocument xmldoc = new XmlDocument();
                    // Clearing the resolver stops the document from fetching any external DTD or
                    // entity that the reply refers to.
                    xmldoc.XmlResolver = null;
                    xmldoc.LoadXml(result);

                    XmlNamespaceManager mgr = new XmlNamespaceManager(xmldoc.NameTable);
                    mgr.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                    mgr.AddNamespace("ns1", "http://service.hop.service.ws.hlt.com/");
                    XmlNode node = xmldoc.SelectSingleNode("/soap:Envelope/soap:Body/ns1:getTransportWayListResponse", mgr);
                    // Channels are the transportWays elements under the first child of the
                    // response element. A reply without that response element makes node null, and
                    // this line then throws out of the method.
                    var ChannelsNode = node.FirstChild.SelectNodes("transportWays");
                    var CList = new List<AlsatorLogisticsChannel>();
                    foreach (XmlNode child in ChannelsNode)
                    {
                        // Each channel needs name, code, autoFetchTrackingNo and used child
                        // elements. If any one is absent, the indexer returns null and this line
                        // throws.
                        CList.Add(new AlsatorLogisticsChannel(child["name"].InnerText, child["code"].InnerText) { AutoFetchTrackingNo = child["autoFetchTrackingNo"].InnerText, used = child["used"].InnerText });

                    }
                    Channels = CList.ToArray();
                }
            }
            return Channels;
        }



        /// <summary>
        /// Tells callers that the account only needs the secret key, which VeyifyAccount checks and
        /// which is sent as the user token.
        /// </summary>
        public override LogisticsClientAccountFields ClientAccountFields
        {
            get
            {
                return LogisticsClientAccountFields.SecretKey;
            }
        }



        /// <summary>
        /// Checks the token by sending an order-creation request with an empty order body, then
        /// reads the error code the service returns.
        /// </summary>
        protected override bool VeyifyAccount(API.Contract.LogisticsClientAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            if (string.IsNullOrWhiteSpace(account.AccountSecretKey))
            {
                throw new ArgumentNullException("没有授权码");
            }
            // Assigned before the remote call, so the account stays set even when verification
            // returns false or throws.
            Account = account;
            try
            {

                using (WebClient client = new WebClient())
                {
                    // A null order writes an empty createOrderRequest, so only the token is sent.
                    string postData = CreateXmlDataForOrder(null);
                    string result = string.Empty;
                    client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8"; //采取POST方式必须加的header，如果改为GET方式的话就去掉这句话即可
                    client.Headers["SOAPAction"] =  "";
                    client.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
                    result = Encoding.UTF8.GetString
                            (client.UploadData(string.Format("{0}", ServerUrl), "POST",
                                          Encoding.UTF8.GetBytes(postData)));
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.XmlResolver = null;
                    xmldoc.LoadXml(result);

                    XmlNamespaceManager mgr = new XmlNamespaceManager(xmldoc.NameTable);
                    mgr.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                    mgr.AddNamespace("ns1", "http://service.hop.service.ws.hlt.com/");
                    XmlNode node = xmldoc.SelectSingleNode("/soap:Envelope/soap:Body/ns1:createAndAuditOrderResponse", mgr);
                    var ChannelsNode = node.FirstChild.ChildNodes;
                    // Only the first child is inspected, because both branches return. Error code
                    // 1001 means rejected, and any other code means accepted.
                    foreach (var cdNode in ChannelsNode)
                    {
                        XmlNode child = (XmlNode)cdNode;
                        if (child["errorCode"].InnerText == "1001")
                        {
                            return false;
                        }

                        return true;

                    }
                }
            }
            catch
            {

            }
            return false;
        }

        /// <summary>
        /// Builds one print request for all conditions by comma-joining their numbers. For example,
        /// numbers A1 and B2 give orderNo=A1,B2. It then opens the request through the helper.
        /// </summary>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {

            StringBuilder sb = new StringBuilder();
            if (conditions != null && conditions.Length > 0)
            {
                List<string> NumberList = new List<string>();
                foreach (LogisitcsQueryCondition conditation in conditions)
                {
                    NumberList.Add(conditation.Number);
                }

                // Reads Account, so VeyifyAccount must have run first.
                sb.Append("http://kd.alsator.net:8086/xms/client/order_online!print.action?userToken=")
                .Append(Account.AccountSecretKey).Append("&orderNo=").Append(string.Join(",", NumberList));
                LogisticsClientHelper.OpenUri(sb.ToString());
                return true;
            }

            // No conditions, or a null array, means nothing is opened.
            return false;
        }


        /// <summary>
        /// Builds the channel-list envelope: Envelope, Body with xsi and xsd declarations,
        /// getTransportWayList in the service namespace, and a fixed userToken value.
        /// </summary>
        private string GetLogisticsXmlString()
        {
            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter writer = new XmlTextWriter(sw);
                writer.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteStartElement("s", "Body", null);
                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");

                writer.WriteStartElement("", "getTransportWayList", "http://service.hop.service.ws.hlt.com/");
                // An empty namespace here makes the writer emit xmlns="" so the field is
                // unqualified under the parent's default namespace.
                writer.WriteStartElement("userToken", "");
                writer.WriteValue("afadsf");
                writer.WriteEndElement();
                // Closes getTransportWayList, Body and Envelope in that order.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
                return sw.ToString();
            }
        }

        /// <summary>
        /// Returns a result only on success. Every other path ends by throwing
        /// NotImplementedException carrying the collected message.
        /// </summary>
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            string log = string.Empty;
            // ProductList must be non-null. An empty list skips the call and throws with the
            // no-items message.
            if (logisticsOrder.ProductList.Count > 0)
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        string postData = CreateXmlDataForOrder(logisticsOrder);
                        string result = string.Empty;
                        client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8"; //采取POST方式必须加的header，如果改为GET方式的话就去掉这句话即可
                        client.Headers["SOAPAction"] = "";
                        client.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
                        result = Encoding.UTF8.GetString
                                (client.UploadData(string.Format("{0}", ServerUrl), "POST",
                                              Encoding.UTF8.GetBytes(postData)));
                        XmlDocument xmldoc = new XmlDocument();
                        xmldoc.XmlResolver = null;
                        xmldoc.LoadXml(result);

                        XmlNamespaceManager mgr = new XmlNamespaceManager(xmldoc.NameTable);
                        mgr.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                        mgr.AddNamespace("ns1", "http://service.hop.service.ws.hlt.com/");
                        XmlNode node = xmldoc.SelectSingleNode("/soap:Envelope/soap:Body/ns1:createAndAuditOrderResponse", mgr);
                        // Success is a case-insensitive match of the success element's text
                        // against "true".
                        if (string.Compare(xmldoc.GetElementInnerText("success"), "true", true) == 0)
                        {

                            // If the service returns no tracking number, the order number is used.
                            // Convert.ToInt64 needs a numeric order number, for example "1024";
                            // otherwise the exception is caught below and its message becomes the
                            // thrown text.
                            return new LogisticsSubmitReslut((xmldoc.GetElementInnerText("trackingNo") ?? logisticsOrder.Number), logisticsOrder.LogisticsWay, logisticsOrder.Company, this.Account.SeqId, Convert.ToInt64(logisticsOrder.Number), LogisticsRule.PlatformLogisticsWay, LogisticsRule.PlatformTrackingWebsite,
                                LogisticsRule.PlatformLogisticsRemark) { };
                        }
                        else
                        {
                            // On failure, the inner text of each child under the response's first
                            // child is joined with two trailing spaces into the message.
                            var ChannelsNode = node.FirstChild.ChildNodes;
                            foreach (XmlNode child in ChannelsNode)
                            {

                                log += (child.InnerText + "  ");

                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Replaces any partly collected service message with the exception text.
                    log = ex.Message;
                }
            }
            else
            {
                log = "订单里面没有物品，请确认是否错误！";
            }

            throw new NotImplementedException(log);
        }

        /// <summary>
        /// Builds the createAndAuditOrder envelope with the stored token. With a null order,
        /// createOrderRequest is left empty, which is what VeyifyAccount sends.
        /// </summary>
        private string CreateXmlDataForOrder(LogisticsOrder logisticsOrder)
        {
            string postData = string.Empty;
            try
            {
                //s:Envelope
                using (StringWriter sw = new StringWriter())
                {
                    XmlTextWriter writer = new XmlTextWriter(sw);
                    writer.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                    writer.WriteStartElement("s", "Body", null);
                    writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                    writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");

                    writer.WriteStartElement("", "createAndAuditOrder", "http://service.hop.service.ws.hlt.com/");
                    writer.WriteStartElement("userToken", "");
                    writer.WriteValue(Account.AccountSecretKey);
                    writer.WriteEndElement();
                    writer.WriteStartElement("createOrderRequest", "");
                    if (logisticsOrder != null)
                    {
                        // The as-cast yields null for any other parameter type. The next line then
                        // throws, and the catch below returns an empty string.
                        var logisticParam = logisticsOrder.SubmitParameters as AlsatorPostSubmitParameter;
                        WriteElement(writer, "cargoCode", logisticParam.CargoCode.ToString());//货物编号
                        WriteElement(writer, "city", logisticsOrder.City);
                        WriteElement(writer, "consigneeCompanyName", logisticsOrder.Name);
                        WriteElement(writer, "consigneeMobile", logisticsOrder.Mobile);
                        WriteElement(writer, "consigneeName", logisticsOrder.Name);
                        WriteElement(writer, "consigneePostcode", logisticsOrder.Postcode);
                        WriteElement(writer, "consigneeTelephone", logisticsOrder.Tel);

                        //物品列表
                        decimal WeightSum = 0;
                        foreach (LogisticsOrderProduct p in logisticsOrder.ProductList)
                        {
                            writer.WriteStartElement("declareItems");
                            WriteElement(writer, "cnName", p.TradeNameCn); //中文名称
                            // An empty value is dropped by WriteElement, so this element never
                            // appears.
                            WriteElement(writer, "customsNo", ""); //报关单号
                            WriteElement(writer, "name", p.TradeNameEn);//英文报关名字
                            WriteElement(writer, "netWeight", p.DeclareWeight.ToString()); //重量 数量
                            WriteElement(writer, "pieces", p.Quantity.ToString());
                            WriteElement(writer, "productMemo", p.Remark); //备注
                            WriteElement(writer, "unitPrice", p.UnitPrice.ToString()); //单价
                            WeightSum += p.DeclareWeight;
                            writer.WriteEndElement();
                        }

                        WriteElement(writer, "destinationCountryCode", logisticsOrder.Country);
                        WriteElement(writer, "goodsCategory", logisticParam.GodosCateGory.ToString());
                        WriteElement(writer, "goodsDescription", logisticParam.GoodsSortDescribe);
                        WriteElement(writer, "insured", logisticParam.Insured.ToString());
                        WriteElement(writer, "orderNo", logisticsOrder.Number);
                        // Counts product lines, not units, so the example above sends pieces 2.
                        WriteElement(writer, "pieces", logisticsOrder.ProductList.Count.ToString());
                        WriteElement(writer, "province", logisticsOrder.Province);
                        WriteElement(writer, "shipperAddress", logisticsOrder.Sender.Street);
                        WriteElement(writer, "shipperName", logisticsOrder.Sender.Name);
                        WriteElement(writer, "shipperPostcode", logisticsOrder.Sender.Postcode);
                        WriteElement(writer, "shipperTelephone", logisticsOrder.Sender.Mobile);
                        WriteElement(writer, "street", logisticsOrder.Sender.Street);
                        WriteElement(writer, "trackingNo", logisticsOrder.TrackingNumber);
                        WriteElement(writer, "transportWayCode", logisticsOrder.LogisticsWay);
                        WriteElement(writer, "weight", WeightSum.ToString());
                    }
                    // Closes createOrderRequest, createAndAuditOrder, Body and Envelope in that
                    // order.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.Flush();
                    writer.Close();
                    postData = sw.ToString();
                }
            }
            catch
            {

            }
            return postData;
        }

        /// <summary>
        /// Leaves out null, empty or whitespace values entirely instead of writing empty elements.
        /// </summary>
        void WriteElement(XmlTextWriter writer, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }
    }
}
