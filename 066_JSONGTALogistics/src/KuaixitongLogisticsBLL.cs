/*
 * Connects the logistics layer to a SOAP order service by posting hand-built XML envelopes with
 * WebClient to ServiceUri plus SubmitService, then reading each reply through the namespace-aware
 * XPath in GetXmlNode. GetChannels and the forecast step wrap the account credentials and
 * parameters with InsertHeadAndEndXMLString. Sumbit instead builds its parcel envelope with
 * GetSubmitString, and after a successful add it sends a forecast call for the order number. A
 * failure flag in a reply becomes an exception whose text comes from GetErrorMsg. Label printing
 * opens a URL on the same host instead of using SOAP, tracking queries always throw, and accounts
 * need only a name and password.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Net;
using System.Text;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics {
    /// <summary>
    /// 快系统物流接口
    /// </summary>
    public class KuaixitongLogisticsBLL : LogisticsBLL {
        /// <summary>
        /// 服务地址
        /// </summary>
        public virtual string ServiceUri {
            // Host only, with no trailing slash: SubmitService begins with a port and path and
            // Print appends a path starting with a slash, so both are concatenated directly onto
            // this value.
            get {
                return "http://sys.etg56.com";
            }
        }
        /// <summary>
        /// 下单接口
        /// </summary>
        public virtual string SubmitService {
            // Port and path of the SOAP endpoint, appended to ServiceUri for every GetChannels and
            // Sumbit request; both properties are virtual so a subclass can redirect them.
            get {
                return ":8880/wb_lc/cxf/ParcelOprWebService?wsdl";
            }
        }

        /// <summary>
        /// Lists the shipping channels the account may use, producing one LogisticsChannel for each
        /// child of the queryShipTypeResponse element.
        /// </summary>
        public override LogisticsChannel[] GetChannels() {
            using (WebClient web = new WebClient()) {
                string method = "queryShipType";
                string responseMethod = "queryShipTypeResponse";
                string content = string.Format("<companyID xmlns=\"\">{0}</companyID>" + "<pwd xmlns=\"\">{1}</pwd>", Account.AccountName, Account.AccountPassword);
                content = InsertHeadAndEndXMLString(method, content);
                web.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                byte[] bytes = web.UploadData(ServiceUri + SubmitService, "POST", Encoding.UTF8.GetBytes(content));
                string response = Encoding.UTF8.GetString(bytes);
                // GetXmlNode returns null when the reply has no queryShipTypeResponse element, so
                // such a reply throws here rather than giving an empty list.
                XmlNodeList list = GetXmlNode(response, responseMethod).ChildNodes;
                List<LogisticsChannel> result = new List<LogisticsChannel>();
                foreach (XmlNode node in list) {
                    // An entry that lacks shipCode or shipName still produces a channel, with the
                    // missing part left as an empty string.
                    string code = string.Empty;
                    string name = string.Empty;
                    foreach (XmlNode subNode in node.ChildNodes) {
                        // Once both values are non-blank the remaining children are skipped, so
                        // any later repeat of either tag is ignored.
                        if (!string.IsNullOrWhiteSpace(code) && !string.IsNullOrWhiteSpace(name)) break;
                        if (subNode.Name == "shipCode") code = subNode.InnerText;
                        if (subNode.Name == "shipName") name = subNode.InnerText;
                    }
                    result.Add(new LogisticsChannel(name, code));
                }
                return result.ToArray();
            }

        }


        /// <summary>
        /// 获取指定XML节点
        /// </summary>
        private XmlNode GetXmlNode(string content, string method) {

            // Loads the whole SOAP reply and selects Envelope/Body/<method> by XPath; LoadXml
            // throws on malformed text, and the result is null when the path does not match.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);
            XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
            // These prefixes exist only for this query; matching goes by namespace URI, so the
            // reply may use any prefixes of its own.
            ns.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
            ns.AddNamespace("ns2", "http://cxf.pl/");
            return doc.SelectSingleNode(string.Format("/soap:Envelope/soap:Body/ns2:{0}", method), ns); ;
        }

        /// <summary>
        /// 下单
        /// </summary>
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder) {
            // Submits in two requests: addParcelService registers the parcel, and if it reports
            // success, forecastByRefNoService is sent for the order number before the result is
            // built.
            string method = "addParcelService";
            string responseMethod = "addParcelServiceResponse";
            // The body is built before the WebClient is opened, so bad order data raises an error
            // before any network call.
            string submitString = GetSubmitString(logisticsOrder, method);
            using (WebClient web = new WebClient()) {
                web.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                byte[] bytes = web.UploadData(ServiceUri + SubmitService, "POST", Encoding.UTF8.GetBytes(submitString));
                string response = Encoding.UTF8.GetString(bytes);
                // The first child of addParcelServiceResponse holds the success, vsnumber and
                // errorCode elements read below.
                XmlNode node = GetXmlNode(response, responseMethod).ChildNodes[0];
                // Boolean.Parse accepts only true or false, ignoring case and surrounding
                // whitespace; any other text throws FormatException.
                if (Boolean.Parse(node.SelectSingleNode("success").InnerText)) {
                    // The service's parcel number, passed as the first argument of the returned
                    // result.
                    string number = node.SelectSingleNode("vsnumber").InnerText;
                    string confirmMethod = "forecastByRefNoService";

                    // The forecast request names the order by its reference number, the same
                    // order.Number that the submission sent as refNo.
                    StringBuilder data = new StringBuilder();
                    data.AppendFormat("<companyID xmlns=\"\">{0}</companyID>", Account.AccountName);
                    data.AppendFormat("<pwd  xmlns=\"\">{0}</pwd >", Account.AccountPassword);
                    data.AppendFormat("<refNos xmlns=\"\">", logisticsOrder.Number);
                    data.AppendFormat("<arrayOfString>{0}</arrayOfString>", logisticsOrder.Number);
                    data.AppendFormat("</refNos>");

                    string confirmContent = InsertHeadAndEndXMLString(confirmMethod, data.ToString());
                    var result = Encoding.UTF8.GetString(web.UploadData(ServiceUri + SubmitService, "POST", Encoding.UTF8.GetBytes(confirmContent)));
                    XmlNode confirmNode = GetXmlNode(response, responseMethod).ChildNodes[0];
                    if (Boolean.Parse(node.SelectSingleNode("success").InnerText)) {
                        // Convert.ToInt64 throws unless the order number is a numeric string
                        // within the Int64 range.
                        return new LogisticsSubmitReslut(number, logisticsOrder.LogisticsWay, logisticsOrder.Company, Account.SeqId, Convert.ToInt64(logisticsOrder.Number), LogisticsRule.PlatformLogisticsWay, LogisticsRule.PlatformTrackingWebsite, LogisticsRule.PlatformLogisticsRemark);
                    } else {
                        throw new Exception(GetErrorMsg(int.Parse(confirmNode.SelectSingleNode("errorCode").InnerText)) + ":" + confirmNode.SelectSingleNode("errorCode").InnerText);
                    }


                } else {
                    // The message is the text for the error code, then a colon and the code; for
                    // code 5 that is the duplicate-reference text followed by ":5". A non-numeric
                    // errorCode makes int.Parse throw FormatException instead.
                    throw new Exception(GetErrorMsg(int.Parse(node.SelectSingleNode("errorCode").InnerText)) + ":" + node.SelectSingleNode("errorCode").InnerText);
                }
            }
        }

        /// <summary>
        /// Builds the complete SOAP envelope for one order under the given method, flattening the
        /// product list into semicolon-joined fields and omitting every field whose value is blank.
        /// </summary>
        private string GetSubmitString(LogisticsOrder order, string method) {
            string result = string.Empty;
            try {
                // One entry per product in each list, each entry prefixed with a semicolon, so all
                // lists keep the same product order when they are joined into single fields.
                List<string> tradeNames = new List<string>();
                List<string> descriptions = new List<string>();
                List<string> quantitys = new List<string>();
                List<string> values = new List<string>();
                List<string> weights = new List<string>();
                List<string> tradeEnNames = new List<string>();
                List<string> skus = new List<string>();
                List<string> imgs = new List<string>();
                // Running totals over all products; the weight total is sent as actualWeight.
                decimal weight = 0, value = 0;
                foreach (LogisticsOrderProduct product in order.ProductList) {
                    tradeNames.Add(string.Format(";{0}({1})", product.TradeNameCn, product.SkuCode));
                    descriptions.Add(string.Format(";{0}", product.TradeNameCn));
                    quantitys.Add(string.Format(";{0}", product.Quantity));
                    values.Add(string.Format(";{0}", product.DeclareValue));
                    weights.Add(string.Format(";{0}", product.DeclareWeight));
                    value += product.DeclareValue;
                    weight += product.DeclareWeight;
                    tradeEnNames.Add(string.Format(";{0}", product.TradeNameEn));
                    skus.Add(string.Format(";{0}", product.SkuCode));
                    imgs.Add(string.Format(";{0}", product.ImageUri));
                }
                using (StringWriter writer = new StringWriter()) {
                    XmlTextWriter xmlWriter = new XmlTextWriter(writer);
                    xmlWriter.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                    xmlWriter.WriteStartElement("s", "Body", null);
                    xmlWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                    xmlWriter.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
                    xmlWriter.WriteStartElement(method, "http://cxf.pl/");
                    xmlWriter.WriteStartElement("companyID", "");
                    xmlWriter.WriteValue(Account.AccountName);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("pwd", "");
                    xmlWriter.WriteValue(Account.AccountPassword);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("parcelList", "");
                    // WriteElement drops blank values, so fields passed an empty string, such as
                    // vsnumber here, are not written at all.
                    WriteElement(xmlWriter, "vsnumber", "");
                    WriteElement(xmlWriter, "apTdate", "");
                    WriteElement(xmlWriter, "apmethod", order.LogisticsWay);
                    WriteElement(xmlWriter, "apname", order.Name);
                    WriteElement(xmlWriter, "apaddress", order.Street1);
                    WriteElement(xmlWriter, "address2", order.Street2);
                    WriteElement(xmlWriter, "city", order.City);
                    WriteElement(xmlWriter, "province", order.Province);
                    WriteElement(xmlWriter, "apdestination", order.Country);
                    WriteElement(xmlWriter, "aplabel", "");
                    // The character class spans the CJK Unified Ideographs range, so a tracking
                    // number containing any Chinese character is sent as blank and is therefore
                    // omitted.
                    System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"[一-龥]");
                    string tracking = order.TrackingNumber;
                    if (regex.IsMatch(tracking)) tracking = string.Empty;
                    WriteElement(xmlWriter, "aptrackingNumber", tracking);
                    WriteElement(xmlWriter, "apnote", order.Remark);
                    WriteElement(xmlWriter, "apBuyerID", "");
                    WriteElement(xmlWriter, "apItemurl", "");
                    // Format 0.### keeps up to three decimals and drops trailing zeros, so 1.2500
                    // becomes 1.25 and 2 stays 2; the decimal separator follows the current
                    // culture.
                    WriteElement(xmlWriter, "actualWeight", weight.ToString("0.###"));
                    WriteElement(xmlWriter, "apItemTitle", String.Join(";", tradeNames));
                    WriteElement(xmlWriter, "apTransactionID", "");
                    WriteElement(xmlWriter, "apFromEmail", order.Email);
                    WriteElement(xmlWriter, "ebayID", "");
                    WriteElement(xmlWriter, "apTel", order.Tel);
                    WriteElement(xmlWriter, "apTel2", order.Mobile);
                    WriteElement(xmlWriter, "zipCode", order.Postcode);
                    WriteElement(xmlWriter, "refNo", order.Number);
                    WriteElement(xmlWriter, "apinsurance", "");
                    WriteElement(xmlWriter, "aptype", "");
                    WriteElement(xmlWriter, "apdescriptions", String.Join(";", descriptions));
                    WriteElement(xmlWriter, "customsArticleNames", String.Join(";", tradeEnNames));
                    WriteElement(xmlWriter, "apquantitys", String.Join(";", quantitys));
                    WriteElement(xmlWriter, "apweights", String.Join(";", weights));
                    WriteElement(xmlWriter, "apvalues", String.Join(";", values));
                    WriteElement(xmlWriter, "sku", String.Join(";", skus));
                    WriteElement(xmlWriter, "imageUrl", String.Join(";", imgs));
                    // Closes parcelList, the method element, Body and Envelope, in that order.
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                    // The writer is flushed and closed before the StringWriter is read, so all
                    // buffered output is in the result.
                    xmlWriter.Flush();
                    xmlWriter.Close();
                    result = writer.ToString();
                }
            } catch (Exception ex) {
                // Any failure while building is rethrown as a plain Exception that carries only
                // the original message.
                throw new Exception(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// A null, empty or whitespace-only value writes no element, so optional order fields are
        /// simply absent from the request.
        /// </summary>
        private void WriteElement(XmlTextWriter writer, string name, string value) {
            if (string.IsNullOrWhiteSpace(value)) return;
            writer.WriteElementString(name, value);
        }
        /// <summary>
        /// 物流单查询
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition) {
            // Tracking queries are not supported; this always throws, naming the company by its
            // display name.
            throw new Exception(string.Format(JSON.GTA.Logistics.Properties.Resources.NotSupplyQuery, DisplayHelper.GetDisplayName(this.Company)));
        }

        /// <summary>
        /// Opens one PDF label page covering all the given orders rather than calling the SOAP
        /// service, then returns true.
        /// </summary>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions) {
            // The as cast yields null for a parameter object of any other type, so a wrong type
            // throws the same ArgumentNullException as null does.
            KuaixitongPintPararmerters parameters = printParameters as KuaixitongPintPararmerters;
            if (parameters == null) {
                throw new ArgumentNullException("打印参数为null");
            }
            // Order numbers are comma-joined into apRefNo, so numbers 1001 and 1002 give
            // apRefNo=1001,1002; the four selected values fill abColset, pageType, itemTitle and
            // peihuo.
            LogisticsClientHelper.OpenUri(string.Format(ServiceUri + "/apiLabelPrint/freemarkerPrint?&apUserId={0}&apRefNo={1}&abOrder=&abOrderType=&abColset={2}&printNumber=6&sellerID=1&pageType={3}&buyerID=0&printPosition=0&consignor=1&prTime=0&itemTitle={4}&bglabel=1&mergePrint=1&refNo=2&sysAccount=1&barcodePrint=0&printType=pdf&fontSize=8&peihuo={5}",
                Account.AccountName, string.Join(",", conditions.Select(p => p.Number).ToList()), parameters.SelectAbColset.Value, parameters.SelectPrintType.Value,
                parameters.SelectItemTitle.Value, parameters.SelectPeihuoInfo.Value));
            return true;
        }

        public override LogisticsClientAccountFields ClientAccountFields
        {
            get
            {
                // Only the account name and password are needed, the same two fields that
                // VeyifyAccount checks and that every SOAP call sends.
                return LogisticsClientAccountFields.Name | LogisticsClientAccountFields.Password;
            }
        }

        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            // Checks run in order: a null account, then a blank name, then a blank password each
            // throw with their own message.
            if (account == null) throw new Exception("账号名称和密码为空");
        if (string.IsNullOrWhiteSpace(account.AccountName)) throw new Exception("账号名称为空");
        if (string.IsNullOrWhiteSpace(account.AccountPassword)) throw new Exception("密码为空");
            return true;
        }

        public override PrintParameterBase CreatePrintParameters()
        {
            return new KuaixitongPintPararmerters();
        }

        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new KuaixitongParameters();
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            // Json.NET deserialises the string straight into KuaixitongParameters, which the
            // caller receives typed as SubmitParameterBase.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<KuaixitongParameters>(jsonStr);
        }


        /// <summary>
        /// 获取错误信息
        /// </summary>
        private string GetErrorMsg(int errorCode) {
            // Maps the service's numeric error codes 0 to 5 to Chinese messages; any other code
            // gives the unknown-error text.
            switch (errorCode) {
                case 0:
                    return "执行成功";
                case 1:
                    return "验证失败";
                case 2:
                    return "操作失败";
                case 3:
                    return "当前帐号上传中";
                case 4:
                    return "数据不附合要求,如调整状态时,只能调整到已经确认";
                case 5:
                    return "客户参考号重复";
            }
            return "未知错误";
        }

        private string InsertHeadAndEndXMLString(string method, string content) {
            StringBuilder builder = new StringBuilder();
            builder.Append("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">" + "<s:Body xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"" + " xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
            builder.AppendFormat("<{0} xmlns=\"http://cxf.pl/\">", method);
            builder.Append(content);
            builder.AppendFormat("</{0}>", method);
            builder.Append("</s:Body></s:Envelope>");
            return builder.ToString();
        }
    }
}
