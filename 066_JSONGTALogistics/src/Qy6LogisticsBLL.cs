/*
 * Talks to a SOAP service for the Qy6 carrier. Each operation builds a SOAP envelope as text,
 * posts it with a WebClient and a SOAPAction header, and reads the response. GetChannels reads
 * channel pairs straight from the returned XML. Query and Sumbit instead pull JSON text out of the
 * response's return element and check its ack flag. The account's secret key travels as the token
 * in every request except the channel list, and VeyifyAccount compares it with the key stored
 * through LogisticsClientHelper, saving it when it differs. WriteXmlHeader opens the Envelope and
 * Body, which every builder must close itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using System.Net;
using System.Xml;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Web;
using System.Text.RegularExpressions;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// Holds no per-request state: each call creates and disposes its own WebClient, and the only
    /// shared values are the epoch constant and the inherited Account.
    /// </summary>
    public class Qy6LogisticsBLL : LogisticsBLL
    {
        /// <summary>
        /// Epoch subtracted from DateTime.UtcNow in GetPostData; a moment 1.5 seconds after it
        /// would give paid_time "1500", since the difference is taken in whole milliseconds.
        /// </summary>
        private static readonly DateTime _startDate = new DateTime(1970, 1, 1, 0, 0, 0);

        /// <summary>
        /// Endpoint for the channel list request; it returns the same address as
        /// LogisticsServerUrl.
        /// </summary>
        public string LogisticsWayUrl
        {
            get
            {
                return "http://edpost.vekinerp.com/ois_server.php";
            }
        }

        /// <summary>
        /// Endpoint for order submission and for the tracking fallback inside Sumbit; Query posts
        /// to the same address written inline.
        /// </summary>
        public string LogisticsServerUrl
        {
            get
            {
                return "http://edpost.vekinerp.com/ois_server.php";
            }
        }

        /// <summary>
        /// Print parameters carry nothing carrier specific because Print is not supported.
        /// </summary>
        public override PrintParameterBase CreatePrintParameters()
        {
            return new PrintParameterBase();
        }

        /// <summary>
        /// Returns the Qy6 parameter type so that the cast in GetPostData finds MoneyUnit and
        /// Remark.
        /// </summary>
        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new Qy6SubmitParameter();
        }

        /// <summary>
        /// Deserializes into Qy6SubmitParameter for the same reason; a string that Json.NET cannot
        /// parse makes this throw.
        /// </summary>
        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<Qy6SubmitParameter>(jsonStr) as Qy6SubmitParameter;
        }

        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Requests the channel list with an empty getchannel operation and maps each child of the
        /// first return element to a LogisticsChannel.
        /// </summary>
        public override LogisticsChannel[] GetChannels()
        {
            try
            {
                string postdata = GetXmlData();
                using (WebClient wb = new WebClient())
                {
                    wb.Headers["User-Agent"] = " Mozilla/4.0 (compatible; MSIE 6.0; MS Web Services Client Protocol 4.0.30319.18063)";
                    wb.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    wb.Headers["SOAPAction"] = "http://edpost.vekinerp.com/ois_server.php/getchannel";
                    string result = wb.UploadString(LogisticsWayUrl, postdata);

                    XmlDocument docu = new XmlDocument();
                    // Clearing the resolver stops the parser from fetching any DTD or external
                    // entity referenced by the response text.
                    docu.XmlResolver = null;
                    docu.LoadXml(result);
                    // Only the first return element is read; if the response has none, nodelist[0]
                    // is null and the resulting exception becomes NotFoundServiceException below.
                    XmlNodeList nodelist = docu.GetElementsByTagName("return");
                    List<LogisticsChannel> listchannel = new List<LogisticsChannel>();
                    LogisticsChannel chaneltmp = null;
                    foreach (var node in nodelist[0].ChildNodes)
                    {
                        // Each channel node is read by position: its second child's text is the
                        // constructor's first argument and its first child's text the second, so
                        // reordered children in the response would swap the two values.
                        chaneltmp = new LogisticsChannel(((XmlNode)node).ChildNodes[1].InnerText, ((XmlNode)node).ChildNodes[0].InnerText);
                        listchannel.Add(chaneltmp);
                    }
                    return listchannel.ToArray();
                }
            }
            catch
            {
                // Network, XML and indexing errors alike are replaced by NotFoundServiceException,
                // so the original cause is not passed on.
                throw new NotFoundServiceException();
            }
        }

        /// <summary>
        /// Only the secret key is asked of the user; VeyifyAccount and Sumbit both reject a blank
        /// key.
        /// </summary>
        public override LogisticsClientAccountFields ClientAccountFields
        {
            get
            {
                return LogisticsClientAccountFields.SecretKey;
            }
        }

        /// <summary>
        /// Checks that the key is present, then syncs it with the copy stored by
        /// LogisticsClientHelper and writes it into this.Account.
        /// </summary>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            if (string.IsNullOrWhiteSpace(account.AccountSecretKey))
            {
                // The text is passed as the parameter name of ArgumentNullException, so it appears
                // in ParamName and in the exception message.
                throw new ArgumentNullException("授权秘钥不能为空");
            }
            // The stored value is an array whose first element is the saved key; null or empty
            // means nothing has been saved yet.
            string[] token = LogisticsClientHelper.Read(LogisticsCompany.Qy6);

            try
            {
                // A key that matches the saved one is only copied into Account; a different key
                // replaces the saved one, so both branches return true.
                if (token != null && token.Length > 0 && account.AccountSecretKey == token[0])
                {
                    this.Account.AccountSecretKey = token[0];
                    return true;
                }
                else
                {
                    this.Account.AccountSecretKey = account.AccountSecretKey;
                    // Saving happens only when the key changed; if Save throws, the empty catch
                    // swallows it and the method returns false.
                    LogisticsClientHelper.Save(LogisticsCompany.Qy6, new[] { account.AccountSecretKey });
                    return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Queries tracking for condition.Number through the getTrack operation; the service
        /// answers with JSON inside the SOAP return element.
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            string errmsg = null;
            // If verification returns false the request is skipped and errmsg stays null, so the
            // final throw carries the default Exception message.
            if (VeyifyAccount(this.Account))
            {
                string p = GetPostDatas(condition.Number, this.Account.AccountSecretKey);
                using (WebClient wb = new WebClient())
                {
                    string postdata = GetPostDatas(condition.Number, this.Account.AccountSecretKey);

                    #region 设置webclient头
                    wb.Headers["User-Agent"] = " Mozilla/4.0 (compatible; MSIE 6.0; MS Web Services Client Protocol 4.0.30319.18063)";
                    wb.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    wb.Headers["SOAPAction"] = "http://edpost.vekinerp.com/ois_server.php/getTrack";
                    byte[] buffer;
                    #endregion
                    try
                    {
                        buffer = wb.UploadData("http://edpost.vekinerp.com/ois_server.php", Encoding.UTF8.GetBytes(postdata));
                        string responseText = Encoding.UTF8.GetString(buffer);
                        // GetContent extracts and HTML-decodes the JSON; an empty extraction makes
                        // JObject.Parse throw, which lands in the catch below.
                        var jo = JObject.Parse(GetContent(responseText));
                        // On success the message field becomes the result's first argument; on
                        // failure the reason field becomes the error text.
                        if (jo["ack"].Value<bool>())
                        {
                            return new LogisticsSubmitReslut(jo["message"].Value<string>(), "", LogisticsCompany.None, 0L, 0L, "", "", "");
                        }
                        else
                        {
                            errmsg = jo["reason"].Value<string>();
                        }
                    }
                    catch (Exception e)
                    {
                        // Transport, parsing and missing-field errors are reduced to their message
                        // text and rethrown as a plain Exception after the using block.
                        errmsg = e.Message;
                    }
                }
            }
            // Query returns only when ack is true; every other path reaches this throw.
            throw new Exception(errmsg);
        }

        /// <summary>
        /// Submits an order through addOrder and requires a secret key and at least one product; if
        /// the exchange throws, it falls back to a tracking query for the same order number.
        /// </summary>
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder order)
        {
            string errMsg = string.Empty;
            if (!string.IsNullOrWhiteSpace(Account.AccountSecretKey) && order.ProductList.Count > 0)
            {
                // GetPostData casts order.SubmitParameters to Qy6SubmitParameter; a parameter
                // object of another type leaves submit null, and the failure on MoneyUnit escapes
                // Sumbit because it happens outside the try.
                string postData = GetPostData(this.Account.AccountSecretKey, order);

                if (string.IsNullOrWhiteSpace(errMsg))
                {
                    using (WebClient wb = new WebClient())
                    {
                        wb.Headers["User-Agent"] = " Mozilla/4.0 (compatible; MSIE 6.0; MS Web Services Client Protocol 4.0.30319.18063)";
                        wb.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                        wb.Headers["SOAPAction"] = "http://edpost.vekinerp.com/ois_server.php/addOrder";
                        byte[] buffer;
                        try
                        {
                            buffer = wb.UploadData(LogisticsServerUrl, Encoding.UTF8.GetBytes(postData));
                            string responseText = Encoding.UTF8.GetString(buffer);
                            var jo = JObject.Parse(GetContent(responseText));
                            if (jo["ack"].Value<bool>())
                            {
                                // When ack is true the reason field is returned as the result's
                                // first argument, with an empty reason replaced by the fixed
                                // string 8888.
                                return new LogisticsSubmitReslut(jo["reason"].Value<string>() == "" ? "8888" : jo["reason"].Value<string>(), "", LogisticsCompany.None, 0L, 0L, "", "", "");
                            }
                            else
                            {
                                // Both fields are HTML-decoded and joined with a colon, so message
                                // "Error" and reason "bad zip" give "Error:bad zip".
                                errMsg = HttpUtility.HtmlDecode(jo["message"].Value<string>()) + ":" + HttpUtility.HtmlDecode(jo["reason"].Value<string>());
                            }
                        }
                        catch
                        {
                            // Any exception in the addOrder exchange, including a non-boolean ack,
                            // triggers a getTrack request for order.Number, and a successful track
                            // reply's message is returned as the result.
                            if (VeyifyAccount(this.Account))
                            {
                                string postdata = GetPostDatas(order.Number, this.Account.AccountSecretKey);

                                // The headers are set again with the getTrack SOAPAction so the
                                // fallback request goes to the tracking operation.
                                wb.Headers["User-Agent"] = " Mozilla/4.0 (compatible; MSIE 6.0; MS Web Services Client Protocol 4.0.30319.18063)";
                                wb.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                                wb.Headers["SOAPAction"] = "http://edpost.vekinerp.com/ois_server.php/getTrack";
                                try
                                {
                                    buffer = wb.UploadData(LogisticsServerUrl, Encoding.UTF8.GetBytes(postdata));
                                    string responseText = Encoding.UTF8.GetString(buffer);
                                    var jo = JObject.Parse(GetContent(responseText));
                                    if (jo["ack"].Value<bool>())
                                    {
                                        return new LogisticsSubmitReslut(jo["message"].Value<string>(), "", LogisticsCompany.None, 0L, 0L, "", "", "");
                                    }
                                    else
                                    {
                                        errMsg = jo["reason"].Value<string>();
                                    }
                                }
                                catch (Exception e)
                                {
                                    // A failure of the fallback replaces errMsg with its own
                                    // exception message.
                                    errMsg = e.Message;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Set when the key is blank or the order has no products.
                errMsg = "有必填字段未输入，请输入后再提交！";
            }
            // Every path that does not return ends here with errMsg as the parameter name; if the
            // fallback was skipped because verification failed, errMsg is still empty.
            throw new ArgumentNullException(errMsg);
        }

        #region 辅助
        /// <summary>
        /// Builds the getchannel request: the header, one empty operation element, then three
        /// closes for the operation, Body and Envelope.
        /// </summary>
        private string GetXmlData()
        {
            string data = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                XmlWriter xmlTextWriter = XmlWriter.Create(sw);
                WriteXmlHeader(xmlTextWriter);
                xmlTextWriter.WriteStartElement("getchannel", "");
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.Flush();
                xmlTextWriter.Close();
                data = sw.ToString();
            }
            return data;
        }

        /// <summary>
        /// Builds the getTrack envelope; the token element is filled from
        /// this.Account.AccountSecretKey, so Account must hold the key before this runs.
        /// </summary>
        private string GetPostDatas(string orderId, string token)
        {
            string data = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                XmlWriter xmlTextWriter = XmlWriter.Create(sw);
                WriteXmlHeader(xmlTextWriter);
                xmlTextWriter.WriteStartElement("getTrack", "");
                WriteElementExt(xmlTextWriter, "token", "xsi", "type", "xsd:string", this.Account.AccountSecretKey);
                WriteElementExt(xmlTextWriter, "order_sn", "xsi", "type", "xsd:string", orderId);
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.Flush();
                xmlTextWriter.Close();
                data = sw.ToString();
            }
            return data;
        }

        /// <summary>
        /// Builds a SOAP-encoded addOrder request in multi-reference style: addOrder carries the
        /// token and two href pointers, and the referenced orderInfo and goods array follow as
        /// siblings inside Body.
        /// </summary>
        private string GetPostData(string token, LogisticsOrder order)
        {
            string data = string.Empty;
            Qy6SubmitParameter submit = order.SubmitParameters as Qy6SubmitParameter;
            using (StringWriter sw = new StringWriter())
            {
                XmlWriter xmlTextWriter = XmlWriter.Create(sw);
                WriteXmlHeader(xmlTextWriter);

                xmlTextWriter.WriteStartElement("addOrder", "");
                #region 必填
                WriteElementExt(xmlTextWriter, "token", "xsi", "type", "xsd:string", this.Account.AccountSecretKey);
                WriteElementExt(xmlTextWriter, "orderInfo", "", "href", "#id1");
                WriteElementExt(xmlTextWriter, "orderGoodsInfo", "", "href", "#id2");
                // Closes addOrder only; Body and Envelope stay open for the referenced elements.
                xmlTextWriter.WriteEndElement();

                // orderInfo gets id id1 to match the #id1 reference written above.
                xmlTextWriter.WriteStartElement("tns", "orderInfo", null);
                xmlTextWriter.WriteAttributeString("", "id", null, "id1");
                xmlTextWriter.WriteAttributeString("xsi", "type", null, "tns:orderInfo");
                // Address, postcode, phone and remark pass through GetUrlEncodeStr, while city,
                // consignee, country, state and currency are written as given.
                WriteElementExt(xmlTextWriter, "paypalid", "xsi", "type", "xsd:string", GetUrlEncodeStr(order.Number));
                WriteElementExt(xmlTextWriter, "street1", "xsi", "type", "xsd:string", GetUrlEncodeStr(order.Street1));
                WriteElementExt(xmlTextWriter, "street2", "xsi", "type", "xsd:string", GetUrlEncodeStr(order.Street2));
                WriteElementExt(xmlTextWriter, "city", "xsi", "type", "xsd:string", order.City);
                WriteElementExt(xmlTextWriter, "consignee", "xsi", "type", "xsd:string", order.Name);
                WriteElementExt(xmlTextWriter, "country", "xsi", "type", "xsd:string", order.CountryEn);
                WriteElementExt(xmlTextWriter, "currency", "xsi", "type", "xsd:string", submit.MoneyUnit);
                WriteElementExt(xmlTextWriter, "state", "xsi", "type", "xsd:string", order.Province);
                WriteElementExt(xmlTextWriter, "CountryCode", "xsi", "type", "xsd:string", order.Country);
                WriteElementExt(xmlTextWriter, "zipcode", "xsi", "type", "xsd:string", GetUrlEncodeStr(order.Postcode));
                WriteElementExt(xmlTextWriter, "tel", "xsi", "type", "xsd:string", GetUrlEncodeStr(order.Mobile));
                WriteElementExt(xmlTextWriter, "pay_note", "xsi", "type", "xsd:string", GetUrlEncodeStr(submit.Remark));
                // Milliseconds since _startDate, truncated to a whole number by the long cast.
                WriteElementExt(xmlTextWriter, "paid_time", "xsi", "type", "xsd:string", ((long)(DateTime.UtcNow - _startDate).TotalMilliseconds).ToString());
                WriteElementExt(xmlTextWriter, "shipping_id", "xsi", "type", "xsd:string", "13");
                xmlTextWriter.WriteEndElement();
                #endregion

                // The array declares its length in soapenc:type; with two products it reads
                // tns:orderGoods[2] and holds Item references id3 and id4.
                xmlTextWriter.WriteStartElement("soapenc", "Array", null);
                xmlTextWriter.WriteAttributeString("", "id", null, "id2");
                xmlTextWriter.WriteAttributeString("soapenc", "type", null, string.Format("tns:orderGoods[{0}]", order.ProductList.Count));
                for (int i = 0; i < order.ProductList.Count; i++)
                {
                    WriteElementExt(xmlTextWriter, "Item", "", "href", string.Format("id{0}", 3 + i));
                }
                xmlTextWriter.WriteEndElement();

                // Goods ids start at 3 because id1 and id2 are taken; this counter must step in
                // the same order as the Item loop above so each reference meets its element.
                int index = 3;
                foreach (var product in order.ProductList)
                {
                    #region 商品节点
                    xmlTextWriter.WriteStartElement("tns", "orderGoods", null);
                    xmlTextWriter.WriteAttributeString("", "id", null, string.Format("id{0}", index));
                    xmlTextWriter.WriteAttributeString("xsi", "type", null, "tns:orderGoods");
                    WriteElementExt(xmlTextWriter, "goods_sn", "xsi", "type", "xsd:string", GetUrlEncodeStr(product.SkuProperties));
                    WriteElementExt(xmlTextWriter, "goods_name", "xsi", "type", "xsd:string", GetUrlEncodeStr(product.TradeNameEn));
                    WriteElementExt(xmlTextWriter, "goods_qty", "xsi", "type", "xsd:string", product.Quantity.ToString());
                    WriteElementExt(xmlTextWriter, "goods_price", "xsi", "type", "xsd:string", product.DeclareValue.ToString());
                    WriteElementExt(xmlTextWriter, "TransactionID", "xsi", "type", "xsd:string", GetUrlEncodeStr(product.SkuCode));
                    WriteElementExt(xmlTextWriter, "item_no", "xsi", "type", "xsd:string", product.ProductId.ToString());
                    WriteElementExt(xmlTextWriter, "goods_img", "xsi", "type", "xsd:string", product.ImageUri);
                    xmlTextWriter.WriteEndElement();
                    #endregion

                    index++;
                }
                // These two closes end the Body and Envelope opened by WriteXmlHeader.
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteEndElement();

                xmlTextWriter.Flush();
                xmlTextWriter.Close();
                data = sw.ToString();
            }
            return data;
        }

        /// <summary>
        /// Captures the text of the first return element that has attributes and no child markup,
        /// then HTML-decodes it; a return holding {&amp;quot;ack&amp;quot;:true} yields
        /// {"ack":true}, and no match yields an empty string.
        /// </summary>
        private string GetContent(string result)
        {
            Regex r = new Regex("<return[^>]+>([^<]+)</return>");
            return HttpUtility.HtmlDecode(r.Match(result).Groups[1].ToString());
        }

        /// <summary>
        /// Writes an element named name with one attribute, where ns is the attribute's local name
        /// and url its value; a prefix such as xsi resolves to the namespace declared in
        /// WriteXmlHeader.
        /// </summary>
        private void WriteElementExt(XmlWriter writer, string name, string preFix, string ns, string url, string value = "")
        {
            writer.WriteStartElement(name);
            writer.WriteAttributeString(preFix, ns, null, url);

            // Null or whitespace values leave the element empty; other values go through
            // WriteNmToken, which checks them as XML name tokens instead of escaping them as text.
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteNmToken(value);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the declaration, opens Envelope with the prefixes used by all builders, and opens
        /// Body with the SOAP encoding style; both stay open, so every caller needs two extra
        /// WriteEndElement calls after its own content.
        /// </summary>
        private void WriteXmlHeader(XmlWriter xmlTextWriter)
        {
            xmlTextWriter.WriteProcessingInstruction("xml", "version=\"1.0\" encoding=\"utf-8\"");
            xmlTextWriter.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            xmlTextWriter.WriteAttributeString("xmlns", "soapenc", null, "http://schemas.xmlsoap.org/soap/encoding/");
            xmlTextWriter.WriteAttributeString("xmlns", "tns", null, "http://edpost.vekinerp.com/soap/ecpp_wsdl");
            xmlTextWriter.WriteAttributeString("xmlns", "types", null, "http://edpost.vekinerp.com/soap/ecpp_wsdl/encodedTypes");
            xmlTextWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            xmlTextWriter.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
            xmlTextWriter.WriteStartElement("soap", "Body", null);
            xmlTextWriter.WriteAttributeString("soap", "encodingStyle", null, "http://schemas.xmlsoap.org/soap/encoding/");
        }

        /// <summary>
        /// JavaScript-escapes the text, then URL-encodes the result: "a b" becomes "a+b", and a
        /// double quote becomes \" and then %5c%22.
        /// </summary>
        private string GetUrlEncodeStr(string str)
        {
            return HttpUtility.UrlEncode(HttpUtility.JavaScriptStringEncode(str));
        }
        #endregion
    }
}
