/*
 * Implements LogisticsBLL for carriers that share one XML web-service order API; each subclass
 * supplies the host (Uri), the order operation element (ElementServer) and the request content
 * type (XmlType). Requests are SOAP-style envelopes built with XmlTextWriter whose first argument
 * is the account's secret key, posted with WebClient to a path appended to Uri, and answered with
 * XML read through XmlDocument. VeyifyAccount stores the account in the shared Account property,
 * which Sumbit, Query and Print read for the key. Failed submissions and queries surface as
 * NotImplementedException carrying the carrier's code and messages.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System.IO;

namespace JSON.GTA.Logistics
{
    public abstract class FourPXBaseBLL : LogisticsBLL
    {
        /// <summary>
        /// Local name of the operation element that wraps arg0 and arg1 in both the verification
        /// envelope and the order envelope.
        /// </summary>
        public abstract string ElementServer { get; }

        /// <summary>
        /// Content-Type header sent with verification, order and query posts.
        /// </summary>
        public abstract string XmlType { get; }

        /// <summary>
        /// Host to which ServerUriEnd, ChannelUriEnd and queryServer are appended. It should carry
        /// no trailing slash, since each of those paths begins with one.
        /// </summary>
        public abstract string Uri { get; }

        /// <summary>
        /// Host that PrintUriEnd is appended to in Print, independent of Uri; subclasses may
        /// override it.
        /// </summary>
        public virtual string PrintUrl
        {
            get
            {
                return "http://aeapi.4px.com";
            }
        }

        public override LogisticsClientAccountFields ClientAccountFields
        {
            get
            {
                // The only credential these carriers take is the secret key, which the
                // verification, order, query and print requests send as their token.
                return LogisticsClientAccountFields.SecretKey;
            }
        }

        /// <summary>
        /// Checks arguments first and throws ArgumentNullException for a null account or a blank
        /// AccountSecretKey; these throws sit outside the try and reach the caller. Account is
        /// filled in before the request when it is still null, so it stays set even if verification
        /// fails. Success means the reply has any non-blank ack element, whatever its value.
        /// Network, XML and other errors are swallowed and give false.
        /// </summary>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            if(account == null)
                throw new ArgumentNullException("account");
            if(string.IsNullOrWhiteSpace(account.AccountSecretKey))
                throw new ArgumentNullException("授权码不能为空");
            if(this.Account == null)
                this.Account = account;
            try
            {
                using(WebClient client = new WebClient())
                {
                    string xml = this.CreateVerfyData(account);
                    string result = null;
                    client.Headers[HttpRequestHeader.ContentType] = this.XmlType;
                    client.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
                    // Posts the UTF-8 envelope to Uri plus ServerUriEnd and decodes the reply as
                    // UTF-8.
                    result = Encoding.UTF8.GetString(client.UploadData(string.Format("{0}", Uri + ServerUriEnd), "POST", Encoding.UTF8.GetBytes(xml)));
                    if(result != null)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(result);
                        if(string.IsNullOrWhiteSpace(doc.GetElementInnerText("ack")) == false)
                        {
                            Account = account;
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Builds the minimal verification envelope: the operation element with arg0 holding the
        /// secret key and an empty arg1. Any exception while writing leaves the result as an empty
        /// string, which is then posted as it is.
        /// </summary>
        private string CreateVerfyData(LogisticsClientAccount account)
        {
            string xml = string.Empty;

            try
            {
                using(StringWriter sw = new StringWriter())
                {
                    XmlTextWriter writer = new XmlTextWriter(sw);
                    // s:Envelope and s:Body use the SOAP envelope namespace, and the xsi and xsd
                    // declarations are placed on Body.
                    writer.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                    writer.WriteStartElement("s", "Body", null);
                    writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                    writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                    // The operation element sets its namespace as the default, so arg0 and arg1
                    // are written with an empty namespace to keep them unqualified.
                    writer.WriteStartElement(this.ElementServer, "entity.orderonline.api.fpx");
                    writer.WriteStartElement("arg0", "");
                    writer.WriteValue(account.AccountSecretKey);
                    writer.WriteEndElement();
                    writer.WriteStartElement("arg1", "");
                    // The four end calls close arg1, the operation element, Body and Envelope, in
                    // that order.
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.Flush();
                    writer.Close();
                    xml = sw.ToString();
                }
            }
            catch(Exception ex)
            {
                var eMsg = ex.Message;
            }
            return xml;
        }

        /// <summary>
        /// Fetches the carrier's product list with a plain GET to Uri plus ChannelUriEnd. Each
        /// child of the first products element becomes a channel built from its name and code
        /// attributes. Nothing is caught, so network or XML errors, or a reply with no products
        /// element, throw to the caller.
        /// </summary>
        public override LogisticsChannel[] GetChannels()
        {
            IList<LogisticsChannel> logisticsChannelList = new List<LogisticsChannel>();
            using(WebClient client = new WebClient())
            {
                string result = Encoding.UTF8.GetString(client.DownloadData(Uri + ChannelUriEnd));
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(result);
                foreach(XmlNode node in doc.GetElementsByTagName("products")[0].ChildNodes)
                {
                    string key = node.GetAttributeValue("code");
                    string name = node.GetAttributeValue("name");
                    logisticsChannelList.Add(new LogisticsChannel(name, key));
                }
                return logisticsChannelList.ToArray();
            }
        }

        /// <summary>
        /// The order is sent only when VeyifyAccount succeeds for the current Account and the order
        /// has at least one product; otherwise NotImplementedException is thrown with an empty
        /// message. A null Account makes VeyifyAccount throw ArgumentNullException, which is not
        /// caught here.
        /// </summary>
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            string msg = string.Empty;
            if(this.VeyifyAccount(Account) == true && logisticsOrder.ProductList.Count > 0)
            {
                try
                {
                    using(WebClient client = new WebClient())
                    {
                        string postData = this.BuildDataForCreateOrder(logisticsOrder);
                        string result = null;
                        client.Headers[HttpRequestHeader.ContentType] = this.XmlType;
                        client.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
                        result = Encoding.UTF8.GetString(client.UploadData(string.Format("{0}", Uri + ServerUriEnd), "POST", Encoding.UTF8.GetBytes(postData)));
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(result);
                        // The ack value must equal Success, ignoring case; any other reply is
                        // reported through its code, cnAction and cnMessage.
                        if(string.Compare(doc.GetElementInnerText("ack"), "Success", true) == 0)
                        {
                            // Falls back to referenceNumber when the reply has no tracking number.
                            string trackingNumber = doc.GetElementInnerText("trackingNumber");
                            if(string.IsNullOrWhiteSpace(trackingNumber))
                                trackingNumber = doc.GetElementInnerText("referenceNumber");
                            // Convert.ToInt64 requires a numeric order Number. A non-numeric one
                            // throws FormatException, which the catch below turns into the failure
                            // message.
                            var logisticsSubmitReslut = new LogisticsSubmitReslut(trackingNumber, logisticsOrder.LogisticsWay
                                                      , this.Company, this.Account.SeqId, Convert.ToInt64(logisticsOrder.Number)
                                                      , LogisticsRule.PlatformLogisticsWay, LogisticsRule.PlatformTrackingWebsite
                                                      , LogisticsRule.PlatformLogisticsRemark);
                            decimal total;
                            total = 0;
                            // The declared value is the sum of UnitPrice times Quantity over all
                            // products: 3.5 × 2 plus 10 × 1 gives 17.
                            foreach(LogisticsOrderProduct proudct in logisticsOrder.ProductList)
                                total += proudct.UnitPrice * proudct.Quantity;

                            logisticsSubmitReslut.DeclareValue = Convert.ToDouble(total);

                            return logisticsSubmitReslut;
                        }
                        else
                        {
                            // Builds a three-line message from the reply's code, cnAction and
                            // cnMessage.
                            msg += string.Format("code:{0}", doc.GetElementInnerText("code"));
                            msg += string.Format("\r\ncnAction:{0}", doc.GetElementInnerText("cnAction"));
                            msg += string.Format("\r\ncnMessage:{0}", doc.GetElementInnerText("cnMessage"));
                        }
                    }
                }
                catch(Exception ex)
                {
                    // Network, XML and conversion errors add their message to msg, so every
                    // failure path ends in the same NotImplementedException below.
                    msg += ex.Message;
                }
            }
            throw new NotImplementedException(msg);
        }

        /// <summary>
        /// Parameters built here, or deserialized from JSON below, must be FourPXSubmitParameter,
        /// since BuildDataForCreateOrder casts to that type.
        /// </summary>
        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new FourPXSubmitParameter();
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<FourPXSubmitParameter>(jsonStr);
        }

        /// <summary>
        /// Writes the full order envelope: arg0 is the secret key and arg1 holds the order fields
        /// as child elements. The cast uses as, so any other parameter type gives null and fails at
        /// its first use. That failure, like any other exception while writing, is swallowed and
        /// leaves the returned string empty.
        /// </summary>
        private string BuildDataForCreateOrder(LogisticsOrder order)
        {
            string xml = string.Empty;
            var submitParameters = order.SubmitParameters as FourPXSubmitParameter;
            try
            {
                using(StringWriter sw = new StringWriter())
                {
                    XmlTextWriter writer = new XmlTextWriter(sw);
                    writer.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                    writer.WriteStartElement("s", "Body", null);
                    writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                    writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                    writer.WriteStartElement(this.ElementServer, "entity.orderonline.api.fpx");
                    writer.WriteStartElement("arg0", "");
                    writer.WriteValue(Account.AccountSecretKey);
                    writer.WriteEndElement();
                    writer.WriteStartElement("arg1", "");


                    // Fields go through WriteElement, which skips null or blank values, so an
                    // absent value is left out instead of being sent empty.
                    this.WriteElement(writer, "cargoCode", "P");
                    this.WriteElement(writer, "city", order.City);
                    this.WriteElement(writer, "consigneeCompanyName", submitParameters.CompanyName);
                    this.WriteElement(writer, "consigneeEmail", order.Email);

                    this.WriteElement(writer, "consigneeFax", submitParameters.Faxes);
                    this.WriteElement(writer, "consigneeName", order.Name);
                    this.WriteElement(writer, "consigneePostCode", order.Postcode);
                    this.WriteElement(writer, "consigneeTelephone", order.Mobile);
                    // customerWeight sums DeclareWeight times Quantity: products of 0.2 × 3 and
                    // 0.5 × 1 give 1.1.
                    var weight = default(decimal);
                    order.ProductList.ToList().ForEach(t => { weight += t.DeclareWeight * t.Quantity; });
                    this.WriteElement(writer, "customerWeight", weight.ToString());
                    // Writes one declareInvoice block per product line, with its note, pieces,
                    // unit code, HS code, names, and DeclareValue as the unit price.
                    foreach(LogisticsOrderProduct product in order.ProductList)
                    {
                        writer.WriteStartElement("declareInvoice");
                        this.WriteElement(writer, "declareNote", product.Remark);
                        this.WriteElement(writer, "declarePieces", product.Quantity.ToString());
                        string unitCode = null;
                        // Each declared unit is compared with product.Unit by InsureCode, CnName
                        // and EnName, and its InsureCode is used on a match. All entries are
                        // checked, so the last match wins; with no match, the selected default
                        // unit's InsureCode is sent.
                        submitParameters.DeclareUints.ToList().ForEach(t => { if(t.InsureCode == product.Unit) unitCode = t.InsureCode; else if(t.CnName == product.Unit) unitCode = t.InsureCode; else if(t.EnName == product.Unit) unitCode = t.InsureCode; });
                        this.WriteElement(writer, "declareUnitCode", unitCode ?? submitParameters.SelectDeclareUint.InsureCode);
                        this.WriteElement(writer, "hsCode", product.HSCode);
                        this.WriteElement(writer, "name", product.TradeNameCn);
                        this.WriteElement(writer, "unitPrice", product.DeclareValue.ToString());
                        this.WriteElement(writer, "eName", product.TradeNameEn);
                        writer.WriteEndElement();
                    }
                    this.WriteElement(writer, "destinationCountryCode", order.Country);
                    // hasBattery is written only when Company is FourPX.
                    if(this.Company == LogisticsCompany.FourPX)
                    {
                        this.WriteElement(writer, "hasBattery", submitParameters.SelectElectricityType.ToString());
                    }
                    // The insurance fields are skipped for the two excluded companies. For the
                    // others, when IsInsure is false both values are blank and WriteElement omits
                    // them.
                    if(!(this.Company == LogisticsCompany.Ralvivan || this.Company == LogisticsCompany.TeaExpress))
                    {
                        this.WriteElement(writer, "insurType", submitParameters.IsInsure ? submitParameters.SelectInsuranceType.InsureCode : "");
                        this.WriteElement(writer, "insurValue", submitParameters.IsInsure ? submitParameters.InsuranceMoney.ToString() : "");
                    }
                    // Sends the declare type's underlying numeric value: an underlying value of 2
                    // becomes "2".
                    this.WriteElement(writer, "mctCode", ((byte)submitParameters.SelectDeclareType).ToString());
                    this.WriteElement(writer, "orderNo", order.Number);
                    // pieces counts product lines, not units: lines with quantities 3 and 1 give
                    // 2.
                    this.WriteElement(writer, "pieces", order.ProductList.Count.ToString());
                    this.WriteElement(writer, "productCode", order.LogisticsWay);
                    if(!(this.Company == LogisticsCompany.Ralvivan || this.Company == LogisticsCompany.TeaExpress))
                    {
                        this.WriteElement(writer, "returnSign", submitParameters.IsReturn ? "Y" : "N");
                    }
                    // Sender must be set, since its country, name, postcode and mobile are read
                    // here; a null Sender throws and leaves the envelope empty. The company name
                    // and fax from the submit parameters are reused for the shipper.
                    this.WriteElement(writer, "shipperAddress", order.Sender.Country);
                    this.WriteElement(writer, "shipperCompanyName", submitParameters.CompanyName);
                    this.WriteElement(writer, "shipperFax", submitParameters.Faxes);
                    this.WriteElement(writer, "shipperName", order.Sender.Name);
                    this.WriteElement(writer, "shipperPostCode", order.Sender.Postcode);
                    this.WriteElement(writer, "shipperTelephone", order.Sender.Mobile);
                    this.WriteElement(writer, "stateOrProvince", order.Province);
                    this.WriteElement(writer, "street", order.Street1);
                    this.WriteElement(writer, "trackingNumber", order.TrackingNumber);
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.WriteEndElement();
                    writer.Flush();
                    writer.Close();
                    xml = sw.ToString();
                }
            }
            catch(Exception ex)
            {
                var exMsg = ex.Message;
            }
            return xml;
        }


        /// <summary>
        /// Looks up the tracking number for condition.Number through the separate query service at
        /// Uri plus queryServer. On an ack of Success it returns a result that holds only the
        /// tracking number, or referenceNumber when that is blank, with every other field empty or
        /// zero. Other replies and exceptions end in NotImplementedException; an exception replaces
        /// msg instead of adding to it.
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            string msg = string.Empty;
            using(WebClient client = new WebClient())
            {
                try
                {
                    string postData = this.BuildQueryData(condition);
                    string result = null;
                    client.Headers[HttpRequestHeader.ContentType] = this.XmlType;
                    client.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
                    result = Encoding.UTF8.GetString(client.UploadData(string.Format("{0}", Uri + queryServer), "POST", Encoding.UTF8.GetBytes(postData)));
                    if(result != null)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(result);
                        if(string.Compare(doc.GetElementInnerText("ack"), "Success", true) == 0)
                        {
                            string trackingNumber = doc.GetElementInnerText("trackingNumber");
                            return new LogisticsSubmitReslut(string.IsNullOrWhiteSpace(trackingNumber) ? doc.GetElementInnerText("referenceNumber") : trackingNumber, "", LogisticsCompany.None, 0, 0, "", "", "");
                        }
                        else
                        {
                            msg += string.Format("code:{0}", doc.GetElementInnerText("code"));
                            msg += string.Format("\r\ncnAction:{0}", doc.GetElementInnerText("cnAction"));
                            msg += string.Format("\r\ncnMessage:{0}", doc.GetElementInnerText("cnMessage"));
                        }
                    }
                }
                catch(Exception ex)
                {
                    msg = ex.Message;
                }
            }
            throw new NotImplementedException(msg);
        }

        /// <summary>
        /// Builds the envelope for the query call, which uses a different operation element and
        /// namespace from ordering; arg0 is the secret key and arg1 is the order number. Unlike the
        /// other builders it has no try, so write errors propagate.
        /// </summary>
        private string BuildQueryData(LogisitcsQueryCondition condition)
        {
            string xml = string.Empty;
            using(StringWriter sw = new StringWriter())
            {
                XmlTextWriter writer = new XmlTextWriter(sw);
                writer.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteStartElement("s", "Body", null);
                writer.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                writer.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                writer.WriteStartElement("findTrackingNumberService", "entity.orderonlinetool.api.fpx");
                writer.WriteStartElement("arg0", "");
                writer.WriteValue(Account.AccountSecretKey);
                writer.WriteEndElement();
                writer.WriteStartElement("arg1", "");
                writer.WriteValue(condition.Number);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                sw.Flush();
                sw.Close();
                xml = sw.ToString();
            }
            return xml;
        }

        /// <summary>
        /// Prints labels for the tracking numbers of the conditions, not their order Numbers, and
        /// the parameters must be FourPxPrintParameter or ArgumentNullException is thrown. The
        /// reply's success element is parsed as a boolean; when it is true, the text of the data
        /// element is opened through LogisticsClientHelper.OpenUri. A false value, an unparsable
        /// reply or a missing element all end in an Exception holding the raw reply.
        /// </summary>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            FourPxPrintParameter printParams = printParameters as FourPxPrintParameter;
            if(printParams == null)
                throw new ArgumentNullException("打印参数为null");

            var trackingNumList = new List<string>();
            foreach(var cond in conditions)
                trackingNumList.Add(cond.TrackingNumber);
            string xmlData = GetPrintData(printParams, trackingNumList.ToArray());
            if(!string.IsNullOrWhiteSpace(xmlData))
            {
                using(WebClient client = new WebClient())
                {
                    client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                    // Posts the form body from GetPrintData to PrintUrl plus PrintUriEnd; an error
                    // from the upload itself is not caught.
                    string result = Encoding.UTF8.GetString(client.UploadData(this.PrintUrl + PrintUriEnd, "POST", Encoding.UTF8.GetBytes(xmlData)));
                    try
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(result);
                        if(bool.Parse(doc.GetElementsByTagName("success")[0].InnerText))
                        {
                            LogisticsClientHelper.OpenUri(doc.GetElementsByTagName("data")[0].InnerText);
                            return true;
                        }
                    }
                    catch
                    {
                    }
                    throw new Exception(result);
                }
            }
            throw new NotImplementedException();
        }

        public override PrintParameterBase CreatePrintParameters()
        {
            return new FourPxPrintParameter();
        }

        /// <summary>
        /// Builds a form body: token is the secret key, and request is an XML label request for a
        /// PDF. The label type and isPrintPeihuo come from the enums' display descriptions, and the
        /// label size comes from its ToString. Returns an empty string only for null parameters.
        /// </summary>
        private string GetPrintData(FourPxPrintParameter printParam, string[] TrackNums)
        {
            if(printParam != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("token=" + Account.AccountSecretKey);
                sb.Append("&request=");
                sb.Append("<labelRequest><printConfig>");
                sb.Append("<labelFormat>pdf</labelFormat>");
                sb.Append("<labelType>" + printParam.LabelType.GetDisplayDescription() + "</labelType>");
                sb.Append("<labelSize>" + printParam.LabelSize.ToString() + "</labelSize>");
                sb.Append("<label>");
                sb.Append("<isPrintPeihuo>" + printParam.PrintPeihuoInfo.GetDisplayDescription() + "</isPrintPeihuo>");
                sb.Append("</label>");
                sb.Append("</printConfig><trackingNumbers>");

                // Writes one trackingNumber element per condition, in the order given; an empty
                // list still yields an empty trackingNumbers element.
                foreach(string t in TrackNums)
                {
                    sb.Append("<trackingNumber>" + t + "</trackingNumber>");
                }

                sb.Append("</trackingNumbers></labelRequest>");
                return sb.ToString();
            }
            return "";
        }
        /// <summary>
        /// Leaves out null, empty or whitespace values entirely, so the service sees the field as
        /// absent.
        /// </summary>
        private void WriteElement(XmlTextWriter writer, string name, string value)
        {
            if(string.IsNullOrWhiteSpace(value) == false)
                writer.WriteElementString(name, value);
        }

        /// <summary>
        /// These are relative paths: ChannelUriEnd, ServerUriEnd and queryServer are appended to
        /// Uri, and PrintUriEnd to PrintUrl.
        /// </summary>
        private string ChannelUriEnd = "/OrderOnline/products.xml";
        private string ServerUriEnd = "/OrderOnline/ws/OrderOnlineService.dll";
        private string PrintUriEnd = "/label/printOrder";
        private string queryServer = "/OrderOnlineTool/ws/OrderOnlineToolService.dll";

    }
}
