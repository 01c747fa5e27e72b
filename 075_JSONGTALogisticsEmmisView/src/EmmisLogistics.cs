/*
 * Client for EMMIS-based logistics companies; each instance is bound to one company and its server
 * address. Orders, channels, label types, tracking and account checks are hand-built SOAP calls to
 * LogisticsService.svc made through Call. Replies are read back by element name with GetText or
 * GetList. Labels are downloaded from GenerateLabels.ashx. The account is loaded from config in
 * the constructor, and ValidationLogin prompts through InputLicense when it is invalid.
 */
namespace JSON.GTA.Logistics.Emmis {

    using System;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Xml;
    using JSON.GTA.API.Contract;
    using JSON.GTA.Logistics.Emmis.Model;
    using Order = JSON.GTA.Logistics.Emmis.Model.Order;
    using JSON.GTA.Logistics.Emmis.View;

    /// <summary>
    /// EMMIS 系统的物流公司(USPS、递五洲、易时联……)：各公司只提供自己的服务器地址。
    /// 订单、渠道、查询和账号校验是服务器上 LogisticsService.svc 的 SOAP 操作，标签由 GenerateLabels.ashx 生成
    /// </summary>
    public class EmmisLogistics : ILogistics2 {

        /// <summary>
        /// The default WCF namespace. It is used for the operation and parameter elements and as
        /// the prefix of SOAPAction.
        /// </summary>
        private const string ServiceNamespace = "http://tempuri.org/";
        /// <summary>
        /// The data contract namespace for the fields written inside the order element.
        /// </summary>
        private const string OrderNamespace = "http://schemas.datacontract.org/2004/07/JSON.Logistics.Emmis.Entity";

        public EmmisLogistics(LogisticsCompany company, string serviceUri)
            : this(company, serviceUri, null) {
        }

        /// <param name="message">账号窗口中显示的说明(HTML)</param>
        public EmmisLogistics(LogisticsCompany company, string serviceUri, string message) {
            Company = company;
            // The trailing slash is trimmed so that appending "/LogisticsService.svc" or
            // "/GenerateLabels.ashx" gives a single slash, e.g. "x/" becomes "x".
            ServiceUri = serviceUri.TrimEnd('/');
            Message = message;
            // The account is read once here. A missing or malformed config gives an empty account
            // whose IsValid is false, so the first call prompts for one.
            Account = EmmisAccount.Read(company);
        }

        public LogisticsCompany Company { get; private set; }

        /// <summary>
        /// 服务器地址，不以"/"结尾
        /// </summary>
        public string ServiceUri { get; private set; }

        public string Message { get; private set; }

        public EmmisAccount Account { get; private set; }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type) {
            // Needs at least one order with a receiver country and a valid account before the
            // dialog opens. The dialog receives this instance so it can submit through it.
            if (!datas.Any(d => d.Receiver != null && d.Receiver.Country != null) || !ValidationLogin())
                return false;
            return View.CreateOrders.ShowDialog(datas, type, Company, this);
        }

        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type) {
            if (!ValidationLogin())
                return null;
            var doc = Call("GetLogisticsInfo", w => {
                w.WriteElementString("clientId", ServiceNamespace, Account.Id.ToString());
                w.WriteElementString("clientAccount", ServiceNamespace, Account.Name);
                w.WriteElementString("number", ServiceNamespace, package.PackageCode);
            });
            // GetText returns null when the TrackingNumber element is missing, so a missing number
            // and a blank number both throw NumberNotExists.
            var number = GetText(doc, "TrackingNumber");
            if (string.IsNullOrWhiteSpace(number))
                throw new Exception(Properties.Resources.NumberNotExists);
            return new LogisticsResult2(number, GetText(doc, "ShippingWay"));
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type) {
            var numbers = LogisticsHelper.GetTrackingNumberList(packageList);
            // The || short-circuits, so an empty number list returns false before any login prompt
            // appears.
            if (numbers.Length == 0 || !ValidationLogin())
                return false;
            return new PrintLabels(this, numbers).ShowDialog() == true;
        }

        public void Dispose() {
        }

        /// <summary>
        /// 有账号时为 true，否则请用户输入
        /// </summary>
        public bool ValidationLogin() {
            // The input dialog opens only when the stored account is invalid.
            return Account.IsValid || InputAccount();
        }

        /// <summary>
        /// 输入(修改)授权账号
        /// </summary>
        public bool InputAccount() {
            return InputLicense.ShowDialog(this);
        }

        /// <summary>
        /// 校验授权账号
        /// </summary>
        public bool Verify(int clientId, string clientAccount) {
            var doc = Call("Verify", w => {
                w.WriteElementString("clientId", ServiceNamespace, clientId.ToString());
                w.WriteElementString("clientAccount", ServiceNamespace, clientAccount);
            });
            // The reply is compared with the exact text "true". Any other text, or a missing
            // element, counts as failure.
            return GetText(doc, "VerifyResult") == "true";
        }

        /// <summary>
        /// 物流公司的物流渠道
        /// </summary>
        public string[] GetLogisticsWays() {
            // Sends no body parameters. GetList returns the children of the result element, or an
            // empty array when that element is missing.
            return GetList(Call("GetLogisticsWay", null), "GetLogisticsWayResult");
        }

        /// <summary>
        /// 可用的标签格式
        /// </summary>
        public string[] GetLabelType() {
            return GetList(Call("GetLabelType", null), "GetLabelTypeResult");
        }

        /// <summary>
        /// 提交一个订单，返回物流公司的运单号
        /// </summary>
        public string Submit(Order order) {
            var doc = Call("CreateOrder", w => {
                w.WriteElementString("clientId", ServiceNamespace, Account.Id.ToString());
                w.WriteElementString("clientAccount", ServiceNamespace, Account.Name);
                w.WriteStartElement("order", ServiceNamespace);
                WriteOrder(w, "City", order.City);
                WriteOrder(w, "Country", order.Country);
                // The currency is fixed to USD, matching the unit of DeclarePrice.
                WriteOrder(w, "Currency", "USD");
                // The amount is unit price times quantity, e.g. 2.5 × 4 is sent as "10".
                WriteOrder(w, "DeclareAmount", (order.DeclarePrice * order.DeclareQuantity).ToString());
                WriteOrder(w, "DeclareWeight", order.DeclareWeight.ToString());
                WriteOrder(w, "Email", order.Email);
                WriteOrder(w, "Id", order.Number);
                WriteOrder(w, "Name", order.Name);
                WriteOrder(w, "Phone", order.Phone);
                WriteOrder(w, "Postcode", order.Postcode);
                WriteOrder(w, "Province", order.Province);
                WriteOrder(w, "Quantity", order.DeclareQuantity.ToString());
                WriteOrder(w, "Remark", order.Remark);
                WriteOrder(w, "ShippingWay", order.ShippingWay);
                WriteOrder(w, "SkuCodes", order.SkuCodes);
                WriteOrder(w, "Street", order.Street);
                WriteOrder(w, "TrackingNumber", order.TrackingNumber);
                WriteOrder(w, "TradeNameCn", order.DeclareNameCn);
                WriteOrder(w, "TradeNameEn", order.DeclareNameEn);
                w.WriteEndElement();
            });
            // Returns null if the reply has no TrackingNumber element.
            return GetText(doc, "TrackingNumber");
        }

        /// <summary>
        /// 生成标签(PDF)；服务以文本应答的错误抛出
        /// </summary>
        public byte[] GetLabels(string labelType, string[] trackingNumbers) {
            using (var client = new WebClient()) {
                // The tracking numbers are joined with commas before escaping, so one request
                // covers every label. The label type and the list are URL-escaped; Account.Id is
                // an int.
                var bytes = client.DownloadData(string.Format("{0}/GenerateLabels.ashx?clientId={1}&type={2}&Number={3}", ServiceUri, Account.Id,
                    Uri.EscapeDataString(labelType), Uri.EscapeDataString(string.Join(",", trackingNumbers))));
                var contentType = client.ResponseHeaders[HttpResponseHeader.ContentType] ?? string.Empty;
                // The handler reports errors as a text/plain body, which is decoded as UTF-8 and
                // thrown. Any other content type is returned as the label bytes.
                if (contentType.StartsWith("text/plain", StringComparison.OrdinalIgnoreCase))
                    throw new Exception(Encoding.UTF8.GetString(bytes));
                return bytes;
            }
        }

        private static void WriteOrder(XmlWriter writer, string name, string value) {
            // Null values become empty elements, so every field is present in the request.
            writer.WriteElementString(name, OrderNamespace, value ?? string.Empty);
        }

        /// <summary>
        /// 调用 LogisticsService.svc 的一个操作；SOAP 错误以其说明抛出
        /// </summary>
        private XmlDocument Call(string operation, Action<XmlWriter> writeBody) {
            var builder = new StringBuilder();
            // The using block must close before builder.ToString() is read, so that the writer
            // flushes all end tags. OmitXmlDeclaration keeps the body a bare envelope.
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true })) {
                writer.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteStartElement("s", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteStartElement(operation, ServiceNamespace);
                if (writeBody != null)
                    writeBody(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            string text;
            using (var client = new WebClient()) {
                client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                // SOAPAction is ServiceNamespace followed by "ILogisticsService/" and the
                // operation name, e.g. "ILogisticsService/Verify".
                client.Headers["SOAPAction"] = ServiceNamespace + "ILogisticsService/" + operation;
                try {
                    text = Encoding.UTF8.GetString(client.UploadData(ServiceUri + "/LogisticsService.svc", "POST", Encoding.UTF8.GetBytes(builder.ToString())));
                }
                catch (WebException ex) {
                    // A WebException that carries a response, such as an HTTP 500 with a SOAP
                    // fault, is read as the reply text so the fault can be raised below. With no
                    // response at all, NotFoundServiceException is thrown.
                    if (ex.Response == null)
                        throw new NotFoundServiceException();
                    using (var reader = new StreamReader(ex.Response.GetResponseStream(), Encoding.UTF8))
                        text = reader.ReadToEnd();
                }
            }
            // A null XmlResolver stops external resources from being resolved while loading. Text
            // that is not valid XML makes LoadXml throw.
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(text);
            var fault = GetText(doc, "faultstring");
            if (!string.IsNullOrEmpty(fault))
                throw new Exception(fault);
            return doc;
        }

        private static string GetText(XmlDocument doc, string localName) {
            // Searches first for the local name in any namespace ("*"), then for an unqualified
            // element as a fallback. Only the first match's text is used.
            var nodes = doc.GetElementsByTagName(localName, "*");
            if (nodes.Count == 0)
                nodes = doc.GetElementsByTagName(localName);
            return nodes.Count == 0 ? null : nodes[0].InnerText;
        }

        private static string[] GetList(XmlDocument doc, string localName) {
            var nodes = doc.GetElementsByTagName(localName, "*");
            // Each child of the first matching element becomes one string, e.g. a result with
            // three children gives three entries.
            return nodes.Count == 0 ? new string[0] : nodes[0].ChildNodes.Cast<XmlNode>().Select(n => n.InnerText).ToArray();
        }
    }

    /// <summary>
    /// EMMIS 的授权账号：客户 Id 与授权账户，保存在 Logistics/Config/&lt;物流公司&gt;.config
    /// </summary>
    public class EmmisAccount {

        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsValid {
            // Both an ID above zero and a non-blank name are required, so a new default account
            // with ID 0 is invalid.
            get { return Id > 0 && !string.IsNullOrWhiteSpace(Name); }
        }

        public static EmmisAccount Read(LogisticsCompany company) {
            var account = new EmmisAccount();
            var datas = LogisticsClientHelper.Read(company);
            int id;
            // The config must hold exactly two values, and the first must be numeric; otherwise
            // the account stays empty.
            if (datas != null && datas.Length == 2 && int.TryParse(datas[0], out id)) {
                account.Id = id;
                account.Name = datas[1];
            }
            return account;
        }

        public void Save(LogisticsCompany company) {
            // Saved as ID then name, the same order Read expects.
            LogisticsClientHelper.Save(company, Id.ToString(), Name);
        }
    }
}
