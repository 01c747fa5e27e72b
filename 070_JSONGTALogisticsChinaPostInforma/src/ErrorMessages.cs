/*
 * Static helpers for shipping with China Post. Accounts are kept in a per-company config file as
 * triples of lines (customer id, key, default flag), which GetAccounts reads and Save writes.
 * Requests to the order, mail-number and label services are form posts that carry an XML document
 * and a Base64 MD5 digest of that XML joined to the account key. Submit checks an order's own
 * errors, requests a mail number when the current one does not fit the tracking format, posts the
 * order XML and stores the result on the order's source. Error replies are turned into readable
 * text through ErrorSource.xml. Every service call expects cusPas as [customer id, key], the shape
 * that GetCusPas returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.ChinaPostInformation
{
    /// <summary>
    /// One entry of ErrorSource.xml: Identity holds a reply's reason code and Value holds its text.
    /// GetReason matches reason codes against Identity.
    /// </summary>
    public class ErrorMessages
    {
        public string Identity { get; set; }
        public string Value{get;set;}
    }

    public static class Helper
    {
        /// <summary>
        /// 获取街道地址
        /// </summary>
        /// <param name="street1"></param>
        /// <param name="street2"></param>
        /// <returns></returns>
        public static string GetStreet(string street1, string street2)
        {
            // Despite their names, both flags are true when the matching street has non-whitespace
            // text.
            bool isNull, notNull;
            isNull = !string.IsNullOrWhiteSpace(street1);
            notNull = !string.IsNullOrWhiteSpace(street2);

            // With both parts present they are joined by a comma with no space, e.g. ("1 Main St",
            // "Apt 2") gives "1 Main St,Apt 2". When both are blank, street2 is returned as given,
            // which may be null or whitespace.
            if (isNull && notNull)
            {
                return string.Join(",", new string[] { street1, street2 });
            }
            if (isNull)
            {
                return street1;
            }
            return street2;
        }
        /// <summary>
        /// 验证跟踪号格式
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool VerifyTrackingNumber(string value)
        {
            // The pattern is two uppercase letters, nine digits, then two uppercase letters, e.g.
            // "AB123456789CD" passes while lowercase letters or ten digits fail. Submit uses this
            // test to decide whether to request a new mail number.
            if (string.IsNullOrEmpty(value)) return false;

            return System.Text.RegularExpressions.Regex.IsMatch(value, "^[A-Z]{2}\\d{9}[A-Z]{2}$");
        }
        /// <summary>
        /// 服务器地址
        /// </summary>
        // the servers: appSettings ChinaPostServiceUri (orders and labels) and ChinaPostBarCodeUri (mail numbers), else the post's own hosts
        private readonly static string ServiceUri = System.Configuration.ConfigurationManager.AppSettings["ChinaPostServiceUri"] ?? "http://shipping.11185.cn:8000/";
        private readonly static string BarCodeUri = System.Configuration.ConfigurationManager.AppSettings["ChinaPostBarCodeUri"] ?? "http://shipping.11185.cn:9000/";
        /// <summary>
        /// The endpoints are built once, when the type is first used, by appending paths to the
        /// bases. A configured base must therefore end with '/'.
        /// </summary>
        public readonly static string serviceUrl = ServiceUri + "mqrysrv/OrderImportMultiServlet";
        public readonly static string serviceUrlGetDatas = ServiceUri + "mqrysrv/OrderImportGetDataServlet";
        public readonly static string serviceUrlRefNo = BarCodeUri + "produceWeb/barCodesAssgineServlet";
        public readonly static string PrintUrl = ServiceUri + "mqrysrv/LabelPdfDownloadServlet";
        /// <summary>
        /// 验证返回结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        private static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // Accepts a certificate only when SslPolicyErrors is None, so any chain, name or
            // missing-certificate error rejects it. The signature matches the shape of a
            // certificate validation callback.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }
        /// <summary>
        /// 发送Post请求
        /// </summary>
        /// <param name="postUrl"></param>
        /// <param name="paramData"></param>
        /// <param name="dataEncode"></param>
        /// <returns></returns>
        private static string Post(string postUrl, string paramData, Encoding dataEncode)
        {
            // The body is encoded with dataEncode, and ContentLength is taken from the byte count,
            // so multi-byte UTF-8 text is sized correctly.
            string ret = paramData;
            byte[] byteArray = dataEncode.GetBytes(ret);

            System.Net.HttpWebRequest webReq = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new Uri(postUrl));

            // The request uses HTTP/1.0 with a 120 s overall timeout and a 100 s read/write
            // timeout. Network and HTTP errors propagate to the caller. PostSigned wraps them.
            webReq.ProtocolVersion = System.Net.HttpVersion.Version10;
            webReq.KeepAlive = true;
            webReq.Credentials = System.Net.CredentialCache.DefaultCredentials;
            webReq.ReadWriteTimeout = 100 * 1000;
            webReq.Timeout = 120 * 1000; //超时时间
            webReq.Method = "POST";
            webReq.ContentType = "application/x-www-form-urlencoded";
            webReq.ContentLength = byteArray.Length;

            using (var reqStream = webReq.GetRequestStream())
            {
                reqStream.Write(byteArray, 0, byteArray.Length);
            }

            using (var response = (System.Net.HttpWebResponse)webReq.GetResponse())
            {
                // The reply is decoded with Encoding.Default (the system code page), whatever
                // encoding was used for the request.
                return new System.IO.StreamReader(response.GetResponseStream(), Encoding.Default).ReadToEnd();
            }
        }
        /// <summary>
        /// 验证是否存在特殊字符
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool VerifySpecialStr(string value)
        {
            // Returns true only for a non-empty value with no '&': "a&b" gives false and "" gives
            // false.
            if (string.IsNullOrEmpty(value)) return false;

            return System.Text.RegularExpressions.Regex.IsMatch(value, "^[^&]+$");
        }
        /// <summary>
        /// 替换字符串中的特殊字符
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ReplaceSpecialString(this string value)
        {
            // An extension method that strips every '&', so the text cannot add extra fields to a
            // form-encoded body. Null and empty values are returned unchanged.
            if (string.IsNullOrEmpty(value)) return value;

            return value.Replace("&", "");
        }
        /// <summary>
        /// 获取配置文件路径
        /// </summary>
        /// <returns></returns>
        private static string GetDataPath()
        {
            // The folder is ChinaPostInformation, placed next to the executing assembly's file.
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location),
                string.Format(@"ChinaPostInformation"));
        }
        /// <summary>
        /// 获取响应消息类型
        /// </summary>
        /// <returns>{id:错误Id,value:错误值}</returns>
        public static ErrorMessages[] GetErrorMessage()
        {
            // Reads the file again on each call. Every Error element becomes one entry taken from
            // its id and value attributes. A missing or invalid file throws, and GetReason catches
            // that.
            string url = System.IO.Path.Combine(GetDataPath(), "ErrorSource.xml");
            XmlDocument doc = new XmlDocument();
            // A null XmlResolver stops the loader from fetching external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(url);
            var nodes = doc.GetElementsByTagName("Error");

            ErrorMessages[] items = new ErrorMessages[nodes.Count];

            for (int i = 0; i < items.Count(); i++)
            {
                items[i] = new ErrorMessages();

                items[i].Identity = nodes[i].GetAttributeValue("id");
                items[i].Value = nodes[i].GetAttributeValue("value");
            }

            return items;
        }
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="xml"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string Encryption(string xml, string input)
        {
            // Returns Base64 of the MD5 hash of the UTF-8 bytes of xml followed by input. The 16
            // hash bytes always give 24 characters. PostSigned and GetLabels send this as
            // data_digest, with the account key as input.
            System.Security.Cryptography.MD5CryptoServiceProvider md5Service = new System.Security.Cryptography.MD5CryptoServiceProvider();

            return System.Convert.ToBase64String(md5Service.ComputeHash(System.Text.Encoding.UTF8.GetBytes(xml + input)));
        }

        /// <summary>
        /// 验证登录
        /// </summary>
        /// <returns></returns>
        public static bool ValidationLogin(ViewModels viewModels)
        {
            // When no account is selected, the login dialog opens. Its OK handler sets
            // viewModels.Account, and the result tells whether the user confirmed. Otherwise this
            // returns true without showing any UI.
            if (viewModels.Account == null)
            {
                return LoginWindow.ShowWindow(null, viewModels);
            }
            return true;
        }

        /// <summary>
        /// 获取账号和密钥
        /// </summary>
        /// <returns></returns>
        public static string[] GetCusPas()
        {
            // Picks the first account flagged as default and returns it as [name, key]. Index 0 is
            // the customer id sent as ecCompanyId, and index 1 is the signing key.
            MyTypes cusPas = GetAccounts().FirstOrDefault(t => t.IsDefault);
            return new string[] { cusPas.Name, cusPas.Value };
        }
        /// <summary>
        /// Returns every line of the company's config file, or null on any failure, such as a
        /// missing file.
        /// </summary>
        public static string[] Read(LogisticsCompany company)
        {
            try
            {
                string filePath = GetConfigFile(company);
                return System.IO.File.ReadAllLines(filePath);
            }
            catch
            {
                return null;
            }
        }
        private static string GetConfigFile(LogisticsCompany company)
        {
            // The file name comes from the enum member's name, e.g. LogisticsCompany.ChinaPost
            // gives "ChinaPost.config" in the config folder.
            return System.IO.Path.Combine(GetConfigPath(), company.ToString() + ".config");
        }

        public static string GetConfigPath()
        {
            string logisticsPath = System.IO.Path.Combine(AppUtility.ExecPath, "Logistics", "Config");
            // The Logistics\Config folder is created on first use, so a later Save does not fail
            // because the directory is missing.
            if (!System.IO.Directory.Exists(logisticsPath))
            {
                System.IO.Directory.CreateDirectory(logisticsPath);
            }
            return logisticsPath;
        }
        public static List<string> GetConfigPath_Units()
        {
            string filePath = System.IO.Path.Combine(AppUtility.ExecPath, "Logistics", "计量单位.xls");
            // A missing workbook shows a dialog and returns null, so callers must handle null.
            if (!System.IO.File.Exists(filePath))
            {
                MessageBoxHelper.ShowDialogMessage(string.Format("{0}文件缺失", filePath), null);
                return null;
            }
            var items = new List<string>();
            using (System.IO.Stream stream = new System.IO.FileStream(filePath, System.IO.FileMode.Open))
            {
                var workBook = new NPOI.HSSF.UserModel.HSSFWorkbook(stream);
                var sheet = workBook.GetSheetAt(0);
                // Row 0 is skipped as a header. LastRowNum is zero-based and inclusive, so a sheet
                // with a header and 5 values yields 5 trimmed strings from column A of the first
                // sheet.
                for (int index = 1; index <= sheet.LastRowNum; index++)
                {
                    var row = sheet.GetRow(index);
                    items.Add(row.GetCell(0).StringCellValue.Trim());
                }

            }

            return items;
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="isAdd"></param>
        /// <param name="company"></param>
        /// <param name="datas"></param>
        public static void Save(bool isAdd, LogisticsCompany company, params string[] datas)
        {
            // The file is appended to only when isAdd is true and the file already exists. In
            // every other case it is rewritten from datas, so callers that edit accounts pass the
            // full list of triples.
            var fileName = GetConfigFile(company);
            if (System.IO.File.Exists(fileName))
            {
                if (isAdd)
                {
                    System.IO.File.AppendAllLines(fileName, datas);
                    return;
                }
            }
            System.IO.File.WriteAllLines(fileName, datas);
        }

        /// <summary>
        /// 获取账号配置
        /// </summary>
        /// <returns></returns>
        public static List<MyTypes> GetAccounts()
        {
            // Returns null when the config file does not exist.
            if (System.IO.File.Exists(GetConfigFile(LogisticsCompany.ChinaPost)))
            {
                var datas = Read(LogisticsCompany.ChinaPost);


                List<MyTypes> myTypes = new List<MyTypes>();
                if (datas != null && datas.Length > 0)
                {
                    if (datas.Length < 3 || (datas[2] != "true" && datas[2] != "false"))
                    {
                        myTypes.Add(new MyTypes() { Name = datas[0], IsDefault = true, Value = datas[1] });
                        return myTypes;
                    }
                }
                // Lines are read in groups of three, and integer division drops an incomplete
                // tail: 7 lines give 2 accounts. For example, "A","k1","true","B","k2","false"
                // yields A as the default and B as not default. Any flag that bool.Parse cannot
                // read throws.
                for (int i = 0; i < datas.Length / 3; i++)
                {
                    MyTypes mitem = new MyTypes();
                    mitem.Name = datas[i * 3];
                    mitem.Value = datas[i * 3 + 1];
                    mitem.IsDefault = bool.Parse(datas[i * 3 + 2]);
                    myTypes.Add(mitem);
                }
                return myTypes;
            }
            return null;
        }
    
        /// <summary>
        /// 以账号(大客户号、密钥)签名并提交一个请求：logistics_interface 为XML，data_digest 为其签名
        /// </summary>
        private static string PostSigned(string url, string[] cusPas, string msgType, string xml)
        {
            // The XML and the digest are URL-encoded because Base64 can contain '+', '/' and '='.
            string data = string.Format("logistics_interface={0}&data_digest={1}&msg_type={2}&ecCompanyId={3}&data_type=XML",
                System.Web.HttpUtility.UrlEncode(xml), System.Web.HttpUtility.UrlEncode(Encryption(xml, cusPas[1])), msgType, System.Web.HttpUtility.UrlEncode(cusPas[0]));
            try
            {
                // Any failure of the post, including timeouts and HTTP errors, is replaced by
                // NotFoundServiceException, and the original exception is dropped.
                return Post(url, data, Encoding.UTF8);
            }
            catch
            {
                throw new NotFoundServiceException();
            }
        }

        /// <summary>
        /// 应答的原因代码对应的说明(ChinaPostInformation/ErrorSource.xml)，找不到时为代码本身
        /// </summary>
        private static string GetReason(XmlDocument doc)
        {
            // Both lookups read the text of the "reason" and "msg" elements in the reply.
            string reason = doc.GetElementInnerText("reason");
            string message = doc.GetElementInnerText("msg");
            try
            {
                // Errors while loading ErrorSource.xml are ignored, so the raw reason code is
                // still reported.
                var item = GetErrorMessage().FirstOrDefault(t => t.Identity == reason);
                if (item != null)
                {
                    reason = item.Value;
                }
            }
            catch
            {
            }
            // For example, code "B01" mapped to "Bad address" with msg "zip" gives "Bad address
            // zip". With no msg, only the mapped reason is returned.
            return string.IsNullOrWhiteSpace(message) ? reason : reason + " " + message;
        }

        private static XmlDocument LoadXml(string text)
        {
            var doc = new XmlDocument { XmlResolver = null };
            try
            {
                // A reply that is not XML becomes an exception whose message is the raw reply
                // text, so Submit shows the server's own words as the order error.
                doc.LoadXml(text);
            }
            catch
            {
                throw new Exception(text);
            }
            return doc;
        }

        /// <summary>
        /// 向中邮申请一个业务类型(businessType)的邮件号
        /// </summary>
        public static string GetMailNo(string[] cusPas, string businessType)
        {
            // Asks for exactly one number. The values are XML-escaped so that '<' or '&' in them
            // cannot break the request.
            var xml = string.Format("<barCodesRequest><ecCompanyId>{0}</ecCompanyId><businessType>{1}</businessType><count>1</count></barCodesRequest>",
                System.Security.SecurityElement.Escape(cusPas[0]), System.Security.SecurityElement.Escape(businessType));
            var doc = LoadXml(PostSigned(serviceUrlRefNo, cusPas, "BAR_CODES", xml));
            // Success must be exactly "true". Anything else, including a missing element, throws
            // with the translated reason.
            if (doc.GetElementInnerText("success") != "true")
            {
                throw new Exception(GetReason(doc));
            }
            return doc.GetElementInnerText("barCode");
        }

        /// <summary>
        /// 校验并提交一个订单(LOGISTICS_BATCH_SEND)：没有有效邮件号时先申请一个，成功时把邮件号写回原订单
        /// </summary>
        public static bool Submit(string[] cusPas, Order order)
        {
            // An order already marked submitted returns true without posting again, so running a
            // batch twice does not resend it.
            if (order.IsSubmitted)
            {
                return true;
            }
            // The first non-blank error wins, checked in order: the order itself, its sender
            // address, then each product in turn.
            string error = order.Error;
            if (string.IsNullOrWhiteSpace(error) && order.Address != null)
            {
                error = order.Address.Error;
            }
            if (string.IsNullOrWhiteSpace(error) && order.ContainProduct != null)
            {
                error = order.ContainProduct.Select(p => p.Error).FirstOrDefault(e => !string.IsNullOrWhiteSpace(e));
            }
            if (!string.IsNullOrWhiteSpace(error))
            {
                order.ErrorMessage = error;
                return false;
            }
            try
            {
                // The new number is assigned before the XML is built, so the request carries it.
                // It also stays on the order if the post then fails, and a later retry reuses it
                // because it now fits the format.
                if (!VerifyTrackingNumber(order.MailNo))
                {
                    order.MailNo = GetMailNo(cusPas, order.ShipWay.Value);
                }
                var doc = LoadXml(PostSigned(serviceUrl, cusPas, "B2C_TRADE", GetOrderXml(cusPas, order)));
                if (doc.GetElementInnerText("success") != "true")
                {
                    order.ErrorMessage = GetReason(doc);
                    return false;
                }
                // The mail number from the reply is preferred, and order.MailNo is used when the
                // reply has none.
                string mailNo = doc.GetElementInnerText("mailnum");
                order.Source.NewLogistics = new LogisticsResult2(string.IsNullOrWhiteSpace(mailNo) ? order.MailNo : mailNo, order.ShipWay.Name, order.Itotlevalue, order.Totleweight, order.LogisticsOrderId);
                order.ErrorMessage = string.Empty;
                // Clearing ErrorMessage and setting IsSubmitted marks the order as done for later
                // calls.
                order.IsSubmitted = true;
                return true;
            }
            catch (Exception ex)
            {
                // Every failure, including NotFoundServiceException and non-XML replies, ends here
                // as the order's ErrorMessage and a false result.
                order.ErrorMessage = ex.Message;
                return false;
            }
        }

        private static string GetOrderXml(string[] cusPas, Order order)
        {
            var builder = new StringBuilder();
            // OmitXmlDeclaration keeps the XML as a bare element, so the digest is computed over
            // exactly the text that is sent.
            using (var writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("logisticsEventsRequest");
                writer.WriteStartElement("logisticsEvent");
                writer.WriteStartElement("eventHeader");
                writer.WriteElementString("eventType", order.EventType);
                writer.WriteElementString("eventTime", order.EventTime);
                writer.WriteElementString("eventSource", order.EventSource);
                writer.WriteElementString("eventTarget", order.EventTarget);
                writer.WriteEndElement();
                writer.WriteStartElement("eventBody");
                writer.WriteStartElement("order");
                writer.WriteStartElement("orderInfos");
                // A null product list produces an empty orderInfos element.
                foreach (var product in order.ContainProduct ?? new System.Collections.ObjectModel.ObservableCollection<OrderProduct>())
                {
                    writer.WriteStartElement("product");
                    WriteElement(writer, "productID", product.ProductId);
                    WriteElement(writer, "productNameCN", product.ProductNameCN);
                    WriteElement(writer, "productNameEN", product.ProductNameEN);
                    WriteElement(writer, "productQantity", product.ProductQantity.ToString());
                    WriteElement(writer, "productCateCN", product.ProductCateCN);
                    WriteElement(writer, "productCateEN", product.ProductCateEN);
                    // Numeric values are written with ToString in the current culture.
                    WriteElement(writer, "productWeight", product.ProductWeight.ToString());
                    WriteElement(writer, "productPrice", product.ProductPrice.ToString());
                    WriteElement(writer, "producingArea", product.ProducingArea);
                    WriteElement(writer, "productSku", product.ProductSku);
                    WriteElement(writer, "cargoSerial", product.Cargo_Serial);
                    WriteElement(writer, "unit", product.Unit);
                    WriteElement(writer, "remark", product.Mobile);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                WriteElement(writer, "ecCompanyId", cusPas[0]);
                WriteElement(writer, "whCode", order.WhCode);
                WriteElement(writer, "logisticsOrderId", order.LogisticsOrderId);
                WriteElement(writer, "tradeId", order.TradeId);
                WriteElement(writer, "mailNo", order.MailNo);
                WriteElement(writer, "logisticsCompany", order.LogisticsCompany == null ? null : order.LogisticsCompany.Value);
                WriteElement(writer, "logisticsBiz", order.ShipWay.Value);
                WriteElement(writer, "receiveAgentCode", order.ReceiveAgentCode == null ? null : order.ReceiveAgentCode.Value);
                WriteElement(writer, "rcountry", order.Rcountry);
                WriteElement(writer, "rprovince", order.Rprovince);
                WriteElement(writer, "rcity", order.Rcity);
                WriteElement(writer, "raddress", order.Raddress);
                WriteElement(writer, "rpostcode", order.Rpostcode);
                WriteElement(writer, "rname", order.Rname);
                WriteElement(writer, "rphone", order.Rphone);
                if (order.Address != null)
                {
                    WriteElement(writer, "sname", order.Address.Sname);
                    WriteElement(writer, "sprovince", order.Address.Sprovince);
                    WriteElement(writer, "scity", order.Address.Scity);
                    WriteElement(writer, "saddress", order.Address.Saddress);
                    WriteElement(writer, "sphone", order.Address.Sphone);
                    WriteElement(writer, "spostcode", order.Address.Spostcode);
                }
                WriteElement(writer, "itotleweight", order.Itotleweight.ToString());
                WriteElement(writer, "itotlevalue", order.Itotlevalue.ToString());
                WriteElement(writer, "totleweight", order.Totleweight.ToString());
                WriteElement(writer, "country", order.Country);
                WriteElement(writer, "mailKind", order.MailKind == null ? null : order.MailKind.Value);
                WriteElement(writer, "mailClass", order.MailClass);
                WriteElement(writer, "batchNo", order.BatchNo);
                WriteElement(writer, "mailType", order.MailType);
                WriteElement(writer, "faceType", order.FaceType == null ? null : order.FaceType.Value);
                WriteElement(writer, "undeliveryOption", order.UndeliveryOption == null ? null : order.UndeliveryOption.Value);
                WriteElement(writer, "hasBattery", order.HasBattery == null ? null : order.HasBattery.Value);
                WriteElement(writer, "channel", order.Channel);
                WriteElement(writer, "insureValue", order.InsureValue.HasValue ? order.InsureValue.Value.ToString() : null);
                WriteElement(writer, "insuranceValue", order.InsuranceValue.HasValue ? order.InsuranceValue.Value.ToString() : null);
                WriteElement(writer, "remark", order.Remark);
                // These four calls close order, eventBody, logisticsEvent and
                // logisticsEventsRequest, in that order. Disposing the writer flushes everything
                // into builder before ToString runs.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return builder.ToString();
        }

        private static void WriteElement(XmlWriter writer, string name, string value)
        {
            // Null, empty and whitespace values are left out entirely rather than written as empty
            // elements, so optional fields simply do not appear.
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }

        /// <summary>
        /// 邮件号的标签(PDF)；中邮以XML应答的错误抛出
        /// </summary>
        public static byte[] GetLabels(string[] cusPas, string[] mailNos, string labelType)
        {
            // All mail numbers go into a single request as one comma-joined list, e.g. ["A1","B2"]
            // becomes "A1,B2".
            var xml = string.Format("<labelRequest><ecCompanyId>{0}</ecCompanyId><mailNos>{1}</mailNos><labelType>{2}</labelType></labelRequest>",
                System.Security.SecurityElement.Escape(cusPas[0]), System.Security.SecurityElement.Escape(string.Join(",", mailNos)), System.Security.SecurityElement.Escape(labelType));
            string data = string.Format("logistics_interface={0}&data_digest={1}&msg_type=LABEL_PDF&ecCompanyId={2}&data_type=XML",
                System.Web.HttpUtility.UrlEncode(xml), System.Web.HttpUtility.UrlEncode(Encryption(xml, cusPas[1])), System.Web.HttpUtility.UrlEncode(cusPas[0]));
            byte[] result;
            string contentType;
            using (var client = new System.Net.WebClient())
            {
                client.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
                try
                {
                    // WebClient returns the raw bytes, which keeps a PDF body intact where Post
                    // would decode it as text. Transport failures become NotFoundServiceException.
                    result = client.UploadData(PrintUrl, "POST", Encoding.UTF8.GetBytes(data));
                }
                catch
                {
                    throw new NotFoundServiceException();
                }
                contentType = client.ResponseHeaders["Content-Type"] ?? string.Empty;
            }
            // Only a Content-Type starting with application/pdf counts as a label. Any other body
            // is decoded as UTF-8 XML, and its translated reason is thrown, or the raw text is
            // thrown if it is not XML.
            if (contentType.StartsWith("application/pdf"))
            {
                return result;
            }
            throw new Exception(GetReason(LoadXml(Encoding.UTF8.GetString(result))));
        }
    }
}
