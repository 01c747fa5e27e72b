/*
 * Talks to a SOAP logistics service over HTTP for carriers that share one service contract, with
 * each subclass supplying only its base address through Uri. Every call builds a SOAP envelope,
 * either as a literal or with an XmlTextWriter, posts it with WebClient, and reads the reply into
 * an XmlDocument whose XmlResolver is cleared. GetChannels lists shipping ways and Sumbit
 * validates an order and then sends CreateOrder. Query fetches a tracking number, and
 * VeyifyAccount checks the client id and account name that the submit and query envelopes also
 * carry. Failures reach callers as exceptions built from the reply's fault or error text, except
 * in the account check, which returns false instead.
 */
using JSON.GTA.API.Contract;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using JSON.GTA.Logistics;
using System.IO;

namespace JSON.GTA.Logistics
{
    public abstract class EmmisBaseBLL : LogisticsBLL
    {
        /// <summary>
        /// Base address of the carrier's service, without the service path. Each subclass returns
        /// its own, and uriEnd is appended to it for the channel, query and submit calls.
        /// </summary>
        public abstract string Uri { get; }

        /// <summary>
        /// Service path joined to Uri for GetChannels, Query and Sumbit. The account check builds
        /// its own path with a ?wsdl query instead.
        /// </summary>
        private string uriEnd = "/LogisticsService.svc";

        /// <summary>
        /// Posts a fixed GetLogisticsWay envelope and turns each child of the result element into a
        /// channel whose name and display text are both the child's inner text. A blank reply gives
        /// null. Nothing here catches HTTP errors, so a WebException from UploadData reaches the
        /// caller.
        /// </summary>
        public override LogisticsChannel[] GetChannels()
        {
            string rst = null;
            LogisticsChannel[] result = null;
            // Each call creates its own WebClient, and the using block disposes it, so no client
            // or connection state is shared between calls.
            using (WebClient wb = new WebClient())
            {
                string data = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><GetLogisticsWay xmlns=\"http://tempuri.org/\"/></s:Body></s:Envelope>";
                wb.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                wb.Headers["SOAPAction"] = "http://tempuri.org/ILogisticsService/GetLogisticsWay";
                rst = Encoding.UTF8.GetString(wb.UploadData(LogisticsServer.GetUri(Uri + uriEnd), "POST", Encoding.UTF8.GetBytes(data)));
                if (!string.IsNullOrWhiteSpace(rst))
                {
                    XmlDocument xDoc = new XmlDocument();
                    // Clearing XmlResolver stops LoadXml from fetching any external DTD or entity
                    // named in the reply. Every reply parsed below is loaded the same way.
                    xDoc.XmlResolver = null;
                    xDoc.LoadXml(rst);
                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(xDoc.NameTable);
                    nsmgr.AddNamespace("s", "http://schemas.xmlsoap.org/soap/envelope/");
                    nsmgr.AddNamespace("a", "http://tempuri.org/");
                    // FirstChild is the result wrapper inside the response element, and its
                    // children are the individual ways, so a reply listing two ways yields a
                    // two-element array.
                    XmlNode statusNode = xDoc.SelectSingleNode("/s:Envelope/s:Body/a:GetLogisticsWayResponse", nsmgr).FirstChild;
                    List<LogisticsChannel> channelList = new List<LogisticsChannel>();
                    foreach (XmlNode node in statusNode.ChildNodes)
                    {
                        string displayname = node.InnerText;
                        channelList.Add(new LogisticsChannel(displayname, displayname));
                    }
                    return channelList.ToArray();
                }
            }

            return result;
        }

        public override PrintParameterBase CreatePrintParameters()
        {
            return new EmmisPrintParameter();
        }

        /// <summary>
        /// Printing is not offered for these carriers. Every call throws, whatever the arguments,
        /// with a resource message formatted with the company's display name.
        /// </summary>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            throw new Exception(string.Format(Properties.Resources.NotSupplyPrint, DisplayHelper.GetDisplayName(Company)));
        }

        /// <summary>
        /// Sends GetLogisticsInfo for condition.Number and returns a result that holds only the
        /// tracking number read from a:TrackingNumber, with every other field empty, None or 0. It
        /// never returns null: any failure, including a fault in the reply, is caught and rethrown
        /// as a plain Exception that carries only the message text.
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            string error = string.Empty;
            string data = BuildQueryData(condition);
            string rst = null;
            try
            {
                using (WebClient wb = new WebClient())
                {
                    wb.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    wb.Headers["SOAPAction"] = "http://tempuri.org/ILogisticsService/GetLogisticsInfo";
                    rst = Encoding.UTF8.GetString(wb.UploadData(LogisticsServer.GetUri(Uri + uriEnd), Encoding.UTF8.GetBytes(data)));
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.XmlResolver = null;
                    xDoc.LoadXml(rst);
                    // When a fault element is present, each of its children becomes a "Name:text"
                    // line. For example, children Code=1 and Msg=bad give "Code:1\r\nMsg:bad\r\n"
                    // as the message.
                    XmlNode errorNode = xDoc.SelectSingleNode("FaultMessage ");
                    if (errorNode != null)
                    {
                        StringBuilder sb = new StringBuilder();
                        foreach (XmlNode node in errorNode.ChildNodes)
                        {
                            sb.Append(string.Format("{0}:{1}\r\n", node.Name, node.InnerText));
                        }
                        error = sb.ToString();
                        throw new Exception(error);
                    }
                    return new LogisticsSubmitReslut(xDoc.GetElementInnerText("a:TrackingNumber"), "", LogisticsCompany.None, 0, 0, "", "", "");
                }
            }
            catch (Exception ex)
            {
                // This also catches the fault exception thrown just above, so the caller gets the
                // same text wrapped once more.
                error = ex.Message;
            }
            throw new Exception(error);
        }

        /// <summary>
        /// Writes the GetLogisticsInfo envelope with the account id, the account name and the
        /// queried number. The three end calls close GetLogisticsInfo, Body and Envelope, in that
        /// order.
        /// </summary>
        private string BuildQueryData(LogisitcsQueryCondition condition)
        {
            string result = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter xw = new XmlTextWriter(sw);
                xw.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                xw.WriteStartElement("s", "Body", null);
                xw.WriteStartElement("GetLogisticsInfo", "http://tempuri.org/");
                xw.WriteElement("clientId", Account.AccountId.ToString());
                xw.WriteElement("clientAccount", Account.AccountName);
                xw.WriteElement("number", condition.Number);
                xw.WriteEndElement();
                xw.WriteEndElement();
                xw.WriteEndElement();
                sw.Flush();
                sw.Close();
                // StringWriter keeps its text after Close, so ToString still returns the whole
                // envelope.
                result = sw.ToString();
            }
            return result;
        }

        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new EmmisSubmitParameter();
        }

        /// <summary>
        /// Rebuilds submit parameters from JSON, always as EmmisSubmitParameter, which is the type
        /// CreateXmlData casts SubmitParameters to.
        /// </summary>
        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<EmmisSubmitParameter>(jsonStr);
        }

        /// <summary>
        /// Validates the order, posts a CreateOrder envelope and returns the tracking number from
        /// the reply together with order and account data. A fault element in the reply, or a
        /// WebException whose response body holds error XML, becomes an Exception that carries that
        /// text. A WebException with a blank body is rethrown as it is.
        /// </summary>
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            // Validation reads ProductList[0], so the order must already hold at least one product
            // when this runs.
            ValidateLogisticsOrder(logisticsOrder);
            var error = string.Empty;
            if (logisticsOrder.ProductList != null & logisticsOrder.ProductList.Count > 0)
            {
                string data = CreateXmlData(logisticsOrder);

                string rst = null;
                try
                {
                    using (WebClient wb = new WebClient())
                    {
                        wb.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                        wb.Headers["SOAPAction"] = "http://tempuri.org/ILogisticsService/CreateOrder";
                        rst = Encoding.UTF8.GetString(wb.UploadData(LogisticsServer.GetUri(Uri + uriEnd), Encoding.UTF8.GetBytes(data)));
                        XmlDocument xDoc = new XmlDocument();
                        xDoc.XmlResolver = null;
                        xDoc.LoadXml(rst);
                        XmlNode errorNode = xDoc.SelectSingleNode("FaultMessage ");
                        if (errorNode != null)
                        {
                            StringBuilder sb = new StringBuilder();
                            foreach (XmlNode node in errorNode.ChildNodes)
                            {
                                sb.Append(string.Format("{0}:{1}\r\n", node.Name, node.InnerText));
                            }
                            error = sb.ToString();
                            throw new Exception(error);
                        }
                        // The order number goes through Convert.ToInt64, so it has to be numeric
                        // text. The platform way, website and remark come from LogisticsRule.
                        return new LogisticsSubmitReslut(xDoc.GetElementInnerText("a:TrackingNumber"),
                            logisticsOrder.LogisticsWay,
                            logisticsOrder.Company,
                            Account.SeqId,
                            Convert.ToInt64(logisticsOrder.Number), LogisticsRule.PlatformLogisticsWay,
                            LogisticsRule.PlatformTrackingWebsite,
                            LogisticsRule.PlatformLogisticsRemark);
                    }
                }
                catch (WebException webEx)
                {
                    if (webEx.Response != null)
                    {
                        using (var streamReader = new StreamReader(webEx.Response.GetResponseStream(), Encoding.UTF8))
                        {
                            var streamStr = streamReader.ReadToEnd();
                            if (string.IsNullOrWhiteSpace(streamStr))
                            {
                                throw webEx;
                            }
                            var xDoc = new XmlDocument();
                            xDoc.XmlResolver = null;
                            xDoc.LoadXml(streamStr);

                            // Error replies are read for Type and Message and joined as
                            // "Type:Message", for example "Validation:Bad postcode".
                            error = $"{xDoc.GetElementInnerText("Type")}:{xDoc.GetElementInnerText("Message")}";
                            throw new Exception(error);
                        }
                    }

                }

            }
            // Reached when a WebException carried no response; error is then still empty.
            throw new Exception(error);
        }

        /// <summary>
        /// Builds the CreateOrder envelope: the account id and name, then an order element that
        /// declares the a and i prefixes used by the order fields below. The final four end calls
        /// close order, CreateOrder, Body and Envelope, in that order.
        /// </summary>
        private string CreateXmlData(LogisticsOrder logisticsOrder)
        {
            string result = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter xw = new XmlTextWriter(sw);
                xw.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                xw.WriteStartElement("s", "Body", null);
                xw.WriteStartElement("CreateOrder", "http://tempuri.org/");
                xw.WriteElementString("clientId", Account.AccountId.ToString());
                xw.WriteElementString("clientAccount", Account.AccountName);
                xw.WriteStartElement("order");
                xw.WriteAttributeString("xmlns", "a", null, "http://schemas.datacontract.org/2004/07/JSON.Logistics.Emmis.Entity");
                xw.WriteAttributeString("xmlns", "i", null, "http://www.w3.org/2001/XMLSchema-instance");
                if (logisticsOrder != null)
                {
                    var submitParams = (EmmisSubmitParameter)logisticsOrder.SubmitParameters;
                    xw.WriteElementString("a:City", logisticsOrder.City);
                    xw.WriteElementString("a:Country", logisticsOrder.Country);
                    // Currency is left out for Btd and sent as USD for every other company.
                    if (Company != LogisticsCompany.Btd)
                    {
                        xw.WriteElementString("a:Currency", "USD");
                    }
                    // The declared amount is the sum of value times quantity over all products.
                    // For example, values 5 and 3 with quantities 2 and 1 give 5×2 + 3×1 = 13.
                    xw.WriteElementString("a:DeclareAmount", logisticsOrder.ProductList.Sum(p => p.DeclareValue * p.Quantity).ToString());
                    // The declared weight is summed the same way, with each product's weight
                    // multiplied by its quantity.
                    xw.WriteElement("a:DeclareWeight", logisticsOrder.ProductList.Sum(p => p.DeclareWeight * p.Quantity).ToString());
                    xw.WriteElementString("a:Email", logisticsOrder.Email);
                    xw.WriteElementString("a:Id", logisticsOrder.Number);
                    xw.WriteElementString("a:Name", logisticsOrder.Name);
                    // Phone is filled from the order's Mobile field.
                    xw.WriteElementString("a:Phone", logisticsOrder.Mobile);
                    xw.WriteElementString("a:Postcode", logisticsOrder.Postcode);
                    // Each product becomes one LogisticsProduct element inside ProductList, with
                    // its Chinese trade name written as Name.
                    xw.WriteStartElement("a", "ProductList", null);

                    foreach (var product in logisticsOrder.ProductList)
                    {
                        xw.WriteStartElement("a", "LogisticsProduct", null);
                        xw.WriteElementString("a:Name", product.TradeNameCn);
                        xw.WriteElementString("a:Quantity", product.Quantity.ToString());
                        xw.WriteElementString("a:Remark", product.Remark);
                        xw.WriteElementString("a:SkuCode", product.SkuCode);
                        xw.WriteElementString("a:SkuPriperties", product.SkuProperties);
                        xw.WriteElementString("a:Unit", product.Unit);
                        xw.WriteElementString("a:UnitPrice", product.UnitPrice.ToString());
                        xw.WriteEndElement();
                    }
                    xw.WriteEndElement();
                    xw.WriteElementString("a:Province", logisticsOrder.Province);
                    // The order quantity is the total of the product quantities; quantities 2 and
                    // 1 give 3.
                    xw.WriteElementString("a:Quantity", logisticsOrder.ProductList.Sum(p => p.Quantity).ToString());
                    xw.WriteElementString("a:Remark", logisticsOrder.Remark);
                    xw.WriteElementString("a:ShippingWay", logisticsOrder.LogisticsWay);
                    // Only Street1 is sent here, while validation measures Street1 and Street2
                    // together.
                    xw.WriteElementString("a:Street", logisticsOrder.Street1);
                    xw.WriteElementString("a:TrackingNumber", logisticsOrder.TrackingNumber);
                    // The order-level SKU code and trade names are taken from the first product
                    // only.
                    if (logisticsOrder.ProductList.Count > 0)
                    {
                        xw.WriteElementString("a:SkuCodes", logisticsOrder.ProductList[0].SkuCode);
                        xw.WriteElementString("a:TradeNameCn", logisticsOrder.ProductList[0].TradeNameCn);
                        xw.WriteElementString("a:TradeNameEn", logisticsOrder.ProductList[0].TradeNameEn);
                    }
                }
                xw.WriteEndElement();
                xw.WriteEndElement();
                xw.WriteEndElement();
                xw.WriteEndElement();
                // Flushing the XmlTextWriter pushes its buffered output into the StringWriter
                // before the text is read.
                xw.Flush();
                xw.Close();
                result = sw.ToString();
            }
            return result;
        }

        /// <summary>
        /// Passes each order and contact field, with its label and a number, to ValidateProperty.
        /// Of the products, only the first one's values are checked. Because it indexes
        /// ProductList[0], an empty list throws before any request is built.
        /// </summary>
        private void ValidateLogisticsOrder(LogisticsOrder logisticsOrder)
        {
            ValidateProperty(logisticsOrder.City, "城市", 127, false);
            ValidateProperty(logisticsOrder.Country, "国家简称", 127, false);
            ValidateProperty((double)logisticsOrder.ProductList[0].DeclareValue, "报关价", 0d);
            ValidateProperty((double)logisticsOrder.ProductList[0].DeclareWeight, "报关重量", 0d);
            ValidateProperty(logisticsOrder.Email, "电子邮箱", 63, true);
            ValidateProperty(logisticsOrder.Name, "收件人", 63, false);
            ValidateProperty(logisticsOrder.Number, "订单号", 63, false);
            ValidateProperty(logisticsOrder.Tel, "电话", 63, false);
            ValidateProperty(logisticsOrder.Postcode, "邮编", 63, false);
            ValidateProperty(logisticsOrder.Province, "省/州", 63, false);
            ValidateProperty((double)logisticsOrder.ProductList[0].Quantity, "报关数量", 0d);
            ValidateProperty(logisticsOrder.Remark, "备注", 63, true);
            ValidateProperty(logisticsOrder.ProductList[0].SkuProperties, "配货信息", 63, true);
            // The street lines are checked as one value, joined by a newline.
            ValidateProperty(logisticsOrder.Street1 + Environment.NewLine + logisticsOrder.Street2, "街道", 254, false);
            ValidateProperty(logisticsOrder.TrackingNumber, "物流单号", 30, true);
            ValidateProperty(logisticsOrder.ProductList[0].TradeNameCn, "中文品名", 254, false);
            ValidateProperty(logisticsOrder.ProductList[0].TradeNameEn, "英文品名", 254, false);
        }

        /// <summary>
        /// Accounts for these carriers need both an id and a name, the two values VeyifyAccount
        /// requires and every envelope sends.
        /// </summary>
        public override LogisticsClientAccountFields ClientAccountFields { get { return LogisticsClientAccountFields.Id | LogisticsClientAccountFields.Name; } }

        /// <summary>
        /// Rejects a null account with ArgumentNullException, and a missing id or blank name with
        /// an Exception, then asks the service to Verify them. Any failure in the call or the
        /// parsing is swallowed and reported as false. It returns true only when VerifyResult's
        /// text is exactly "true", so "True" or an empty reply counts as false.
        /// </summary>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            if (!account.AccountId.HasValue)
            {
                throw new Exception("授权id不能为空");
            }
            if (string.IsNullOrWhiteSpace(account.AccountName))
            {
                throw new Exception("授权账户不能为空");
            }
            try
            {
                var data = CreateAccountXmlData(account);
                using (WebClient wb = new WebClient())
                {
                    wb.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8 ";
                    wb.Headers["SOAPAction"] = "http://tempuri.org/ILogisticsService/Verify";
                    var rst = Encoding.UTF8.GetString(wb.UploadData(LogisticsServer.GetUri(Uri + "/LogisticsService.svc?wsdl"), "POST", Encoding.UTF8.GetBytes(data)));
                    var xDoc = new XmlDocument();
                    xDoc.XmlResolver = null;
                    xDoc.LoadXml(rst);
                    if (xDoc.GetElementInnerText("VerifyResult") == "true")
                    {
                        return true;
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Builds the Verify envelope from the account passed in, not from the Account property
        /// that the other envelopes read.
        /// </summary>
        private string CreateAccountXmlData(LogisticsClientAccount account)
        {
            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter xw = new XmlTextWriter(sw);
                xw.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                xw.WriteStartElement("s", "Body", null);
                xw.WriteStartElement("Verify ", "http://tempuri.org/");
                xw.WriteElement("clientId", account.AccountId.ToString());
                xw.WriteElement("clientAccount", account.AccountName);
                xw.WriteEndElement();
                xw.WriteEndElement();
                xw.WriteEndElement();
                xw.Flush();
                return sw.ToString();
            }
        }
    }

    /// <summary>
    /// Carrier that uses the shared SOAP calls of EmmisBaseBLL and supplies only its own service
    /// base address.
    /// </summary>
    public class TollLogisticsBLL : EmmisBaseBLL
    {
        public override string Uri{ get{ return "http://203.0.113.10:8080"; } }
    }
}
