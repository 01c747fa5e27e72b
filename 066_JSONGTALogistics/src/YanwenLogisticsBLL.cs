/*
 * Connects to the carrier's XML web service through WebClient to log in for an API token, list
 * shipping channels, create orders, look up a tracking number and download labels as PDF.
 * VeyifyAccount must have stored the token in Account.AccountSecretKey before the other calls,
 * since each sends it after "basic " in the Authorization header, with the account name in the URL
 * path. Replies are parsed with XmlDocument and checked via a success element before values are
 * read, and the text of NumberWays.txt decides which reply element becomes the tracking number.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using JSON.GTA.API.Contract;
using System.Net;
using System.Xml;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Data;
using System.Reflection;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics
{
    /// <summary>
    ///  燕文-渠道适配
    /// </summary>
    public class YanwenLogisticsBLL : LogisticsBLL
    {
        /// <summary>
        /// 配置路径
        /// </summary>
        private readonly string ConfigPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Yanwen");

        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new YanwenSubmitParameter();
        }

        /// <summary>
        /// Rebuilds a YanwenSubmitParameter from saved JSON text with Json.NET defaults; a JSON
        /// null literal gives null.
        /// </summary>
        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<YanwenSubmitParameter>(jsonStr);
        }

        /// <summary>
        /// 创建打印参数
        /// </summary>
        public override PrintParameterBase CreatePrintParameters()
        {
            return new YanwenPrintParameter();
        }

        /// <summary>
        /// 客户账户字段
        /// </summary>
        public override LogisticsClientAccountFields ClientAccountFields
        {
            // The flags are OR-ed, reporting that this channel uses only the name and password
            // fields of an account.
            get { return LogisticsClientAccountFields.Name | LogisticsClientAccountFields.Password; }
        }

        /// <summary>
        /// 验证用户名密码,
        /// </summary>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            // These argument checks throw before the try block, so they reach the caller as
            // exceptions, whereas failures inside the try end in a false return.
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            if (string.IsNullOrWhiteSpace(account.AccountName))
            {
                throw new Exception("授权账号不能为空");
            }
            if (string.IsNullOrWhiteSpace(account.AccountPassword))
            {
                throw new Exception("授权密码不能为空");
            }
            // Only the first account passed in is kept as this.Account; on later calls the
            // argument's name and password are copied into it after a successful login.
            if (this.Account == null)
            {
                this.Account = account;
            }
            try
            {
                // A stored token counts as already verified, so the method returns true without
                // contacting the service, whatever account was passed.
                if (string.IsNullOrWhiteSpace(this.Account.AccountSecretKey))
                {
                    using (WebClient client = new WebClient())
                    {
                        client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                        // Logs in with a GET to {root}/Common/LoginUser/{name}/{password}, each
                        // value passed through HttpUtility.UrlDecode, and reads the reply bytes as
                        // UTF-8.
                        string str = Encoding.UTF8.GetString(client.DownloadData(string.Format("{0}/Common/LoginUser/{1}/{2}", this.GetServiceUri(), HttpUtility.UrlDecode(account.AccountName), HttpUtility.UrlDecode(account.AccountPassword))));
                        XmlDocument document = new XmlDocument();
                        // A null XmlResolver stops the parser from fetching external resources,
                        // such as a DTD, named in the reply; the same setting recurs for each
                        // reply below.
                        document.XmlResolver = null;
                        document.LoadXml(str);

                        // The comparison ignores case, so "True" or "TRUE" also count as success.
                        if (string.Compare(document.GetElementInnerText("LoginSuccess"), "true", true) == 0)
                        {
                            this.Account.AccountName = account.AccountName;
                            this.Account.AccountPassword = account.AccountPassword;
                            // ApiToken becomes AccountSecretKey, which each later request sends in
                            // its Authorization header.
                            this.Account.AccountSecretKey = document.GetElementInnerText("ApiToken");
                            return true;
                        }
                        // This exception is caught by the empty catch below, so bad credentials,
                        // like a network error or malformed XML, end in a false return without
                        // this message.
                        throw new Exception("授权账号或密码有误，请重新输入");
                    }
                }
                return true;
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// 获取渠道
        /// </summary>
        public override LogisticsChannel[] GetChannels()
        {
            // Here the token goes through UrlDecode before use; Sumbit, Query and Print send it as
            // stored.
            string password = HttpUtility.UrlDecode(this.Account.AccountSecretKey);

            using (WebClient client = new WebClient())
            {
                string document = null;
                //添加URI头部
                client.Headers[HttpRequestHeader.Authorization] = "basic " + password;
                client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";

                var uri = string.Format("{0}/Users/{1}/GetChannels", this.GetServiceUri(), this.Account.AccountName);
                document = client.DownloadString(uri);


                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(document);

                IList<LogisticsChannel> sas = new List<LogisticsChannel>();

                // When CallSuccess is not "true", the loop is skipped and an empty array comes
                // back rather than an error.
                if (string.Compare(doc.GetElementInnerText("CallSuccess"), "true", true) == 0)
                {
                    foreach (XmlNode node in doc.GetElementsByTagName("ChannelType"))
                    {
                        string id = string.Empty;
                        string cname = string.Empty;
                        // Only the Id and Name children are read and others are ignored; a missing
                        // one leaves that part empty, so a ChannelType with only Name gives a
                        // channel with an empty id.
                        foreach (XmlNode channelNode in node.ChildNodes)
                        {
                            switch (channelNode.Name)
                            {
                                case "Id":
                                    id = channelNode.InnerText;
                                    break;
                                case "Name":
                                    cname = channelNode.InnerText;
                                    break;
                            }
                        }
                        sas.Add(new LogisticsChannel(cname, id));
                    }
                }
                return sas.ToArray();
            }
        }

        /// <summary>
        /// 创建订单
        /// 时间格式
        /// yyyy-MM-ddTHH:mm:ss
        /// </summary>
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            string errMsg = string.Empty;

            // A null product list skips the request and ends in the fixed message below.
            if (logisticsOrder.ProductList != null)
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        // The body is built before any header is set; its failures, such as a
                        // short order number, are caught below just like network errors.
                        string content = BuildDataForCreateOrder(logisticsOrder);
                        string document = null;

                        client.Headers[HttpRequestHeader.Authorization] = "basic " + this.Account.AccountSecretKey;
                        client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";

                        // UploadData without a method name sends a POST to
                        // {root}/Users/{name}/Expresses; the reply bytes are decoded as UTF-8.
                        document = Encoding.UTF8.GetString(client.UploadData(
                                                      string.Format("{0}/Users/{1}/Expresses", this.GetServiceUri(),
                                                      this.Account.AccountName),
                                                      Encoding.UTF8.GetBytes(content)));

                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.LoadXml(document);

                        if (string.Compare(doc.GetElementInnerText("CallSuccess"), "true", true) == 0)
                        {
                            string Epcode = doc.GetElementInnerText("Epcode");


                            NumberWays numberWays;
                            // The config text is parsed against NumberWays by name or number,
                            // case-sensitively: "Epcode" or "0" selects Epcode, "YanWenNo" or "2"
                            // selects YanWenNo, and a missing file gives an empty string, which
                            // fails to parse and falls back to ReferenceNo.
                            if (!Enum.TryParse(GetNumberWay(), out numberWays))
                            {
                                numberWays = NumberWays.ReferenceNo;
                            }
                            string TrackingNumber;

                            switch (numberWays)
                            {
                                case NumberWays.Epcode:
                                    TrackingNumber = Epcode;
                                    break;
                                case NumberWays.YanWenNo:
                                    TrackingNumber = doc.GetElementInnerText("YanwenNumber");
                                    break;
                                case NumberWays.ReferenceNo:
                                // A parsed number with no named member, for example "7", lands in
                                // default and is treated like ReferenceNo.
                                default:
                                    TrackingNumber = doc.GetElementInnerText("ReferenceNo");
                                    // An empty ReferenceNo falls back to Epcode, so a tracking
                                    // number is still returned when the reply leaves that element
                                    // blank.
                                    if (string.IsNullOrEmpty(TrackingNumber))
                                    {
                                        TrackingNumber = Epcode;
                                    }
                                    break;
                            }

                            // Convert.ToInt64 throws for a non-numeric order number; since this is
                            // inside the try, that message becomes the thrown error.
                            LogisticsSubmitReslut reslut = new LogisticsSubmitReslut(
                                                             TrackingNumber,
                                                             logisticsOrder.LogisticsWay,
                                                             logisticsOrder.Company,
                                                             this.Account.SeqId,
                                                             Convert.ToInt64(logisticsOrder.Number),
                                                             this.LogisticsRule.PlatformLogisticsWay,
                                                             this.LogisticsRule.PlatformTrackingWebsite,
                                                             this.LogisticsRule.PlatformLogisticsRemark);

                            // Totals sum UnitPrice times Quantity and DeclareWeight times Quantity
                            // over every line in decimal, e.g. lines (2.50 x 2) and (4.00 x 1)
                            // give a value of 9.00, converted to double only when stored.
                            decimal declareValue = 0m;
                            decimal weight = 0m;
                            foreach (var p in logisticsOrder.ProductList)
                            {
                                declareValue += p.UnitPrice * p.Quantity;
                                weight += p.DeclareWeight * p.Quantity;
                            }
                            reslut.DeclareValue = Convert.ToDouble(declareValue);
                            reslut.Weight = Convert.ToDouble(weight);
                            return reslut;
                        }
                        // On an unsuccessful reply, ReasonMessage becomes the error text and
                        // control falls through to the throw at the end.
                        errMsg = doc.GetElementInnerText("ReasonMessage");
                    }
                }
                catch (Exception ex)
                {
                    errMsg = ex.Message;
                }
            }
            else
            {
                errMsg = "产品为空";
            }
            // Every path that does not return a result ends here with a plain Exception carrying
            // the collected message.
            throw new Exception(errMsg);
        }

        /// <summary>
        /// 构造数据
        /// </summary>
        private string BuildDataForCreateOrder(LogisticsOrder order)
        {
            StringBuilder builder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(builder))
            {
                // WriteElement drops null or blank values, so optional fields such as Email or
                // Address2 are left out rather than sent empty.
                writer.WriteStartElement("ExpressType");

                WriteElement(writer, "Epcode", order.TrackingNumber);

                WriteElement(writer, "Userid", this.Account.AccountName.ToString());
                WriteElement(writer, "Channel", order.LogisticsWay);
                // Only the first four characters of the order number are sent, e.g. "123456789"
                // gives "1234"; a shorter number throws ArgumentOutOfRangeException, which Sumbit
                // catches.
                WriteElement(writer, "UserOrderNumber", order.Number.Substring(0, 4));
                WriteElement(writer, "SendDate", DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss"));

                writer.WriteStartElement("Receiver");
                WriteElement(writer, "Userid", this.Account.AccountName.ToString());
                WriteElement(writer, "Name", order.Name);
                WriteElement(writer, "Phone", order.Tel);
                WriteElement(writer, "Mobile", order.Mobile);
                WriteElement(writer, "Email", order.Email);
                WriteElement(writer, "Country", order.Country);
                WriteElement(writer, "Postcode", order.Postcode);
                WriteElement(writer, "State", order.Province);
                WriteElement(writer, "City", order.City);
                WriteElement(writer, "Address1", order.Street1);
                WriteElement(writer, "Address2", order.Street2);
                writer.WriteEndElement();

                // Quantity is the number of product lines, not the sum of their quantities: two
                // lines of 3 units each send "2".
                WriteElement(writer, "Quantity", order.ProductList.Count.ToString());
                // The memo comes from the first product only; an empty list fails on this index.
                WriteElement(writer, "Memo", order.ProductList[0].Remark);

                foreach (var p in order.ProductList)
                {
                    writer.WriteStartElement("GoodsName");
                    WriteElement(writer, "Userid", this.Account.AccountName.ToString());
                    WriteElement(writer, "NameCh", p.TradeNameCn);
                    WriteElement(writer, "NameEn", p.TradeNameEn);
                    // The int cast truncates toward zero, so a weight of 1.9 is sent as "1" and
                    // 0.75 as "0".
                    WriteElement(writer, "Weight", ((int)p.DeclareWeight).ToString());
                    WriteElement(writer, "DeclaredValue", p.DeclareValue.ToString("0.00"));
                    WriteElement(writer, "DeclaredCurrency", p.Unit);
                    WriteElement(writer, "HsCode", p.HSCode);
                    WriteElement(writer, "MoreGoodsName", p.SkuProperties);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }
            return builder.ToString();
        }

        /// <summary>
        /// 查询物流
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            string errMsg = string.Empty;
            using (WebClient client = new WebClient())
            {
                try
                {
                    client.Headers[HttpRequestHeader.Authorization] = "basic " + this.Account.AccountSecretKey;
                    client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    // GET to {root}/Users/{name}/Expresses with the order number as Code and a
                    // search window from three months ago to today, dates written as yyyy-MM-dd.
                    var document = client.DownloadString(string.Format("{0}/Users/{1}/Expresses?Code={2}&start={3}&end={4}",
                        this.GetServiceUri(),
                        this.Account.AccountName,
                        condition.Number,
                        DateTime.Now.AddMonths(-3).ToString("yyyy-MM-dd"),
                        DateTime.Now.ToString("yyyy-MM-dd")));

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(document);
                    // Only the first ExpressType inside an ExpressCollection is used; no match
                    // leads to the exception at the end.
                    var expressType = doc.SelectSingleNode("//ExpressCollection/ExpressType");

                    if (expressType != null)
                    {
                        // These XPaths start with //, which searches the whole document from its
                        // root rather than just expressType, so they return the first match
                        // anywhere in the reply.
                        var cname = this.GetElementInnerText(expressType, "//ChannelType/Name");
                        var Epcode = this.GetElementInnerText(expressType, "//Epcode");

                        var TrackingNumber = "";//获取面单号  邮政单号或内部单号
                        // Unlike Sumbit, only the exact text "Epcode" picks Epcode here; any other
                        // setting, "YanWenNo" included, uses ReferenceNo with the Epcode fallback.
                        if (this.GetNumberWay() == "Epcode")
                        {
                            TrackingNumber = Epcode;
                        }
                        else
                        {
                            TrackingNumber = this.GetElementInnerText(expressType, "//ReferenceNo");
                            if (string.IsNullOrEmpty(TrackingNumber))
                            {
                                TrackingNumber = Epcode;
                            }
                        }
                        // Only the tracking number is filled in; channel, company and ids are left
                        // empty or zero.
                        return new LogisticsSubmitReslut(TrackingNumber, "", LogisticsCompany.None, 0, 0, "", "", "");
                    }
                }
                catch (Exception ex)
                {
                    errMsg = ex.Message;
                }
            }
            // Reached when no record was found, with an empty message, or after an exception, with
            // its message.
            throw new NotImplementedException(errMsg);
        }

        /// <summary>
        /// 打印
        /// </summary>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            // The WPF SaveFileDialog returns a nullable bool, so == true treats cancel and null
            // alike; in the default name the quoted 'YW_' is a literal prefix before the date and
            // time.
            var save = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = "PDF文件|*.pdf",
                FilterIndex = 0,
                FileName = DateTime.Now.ToString("'YW_'yyyyMMdd_HHmmss"),
            };
            if (save.ShowDialog() == true)
            {
                var param = printParameters as YanwenPrintParameter;
                // These checks run only after a file has been chosen, so a wrong parameter type or
                // no conditions still shows the dialog first.
                if (param == null || conditions == null || conditions.Length <= 0)
                {
                    return false;
                }
                using (WebClient client = new WebClient())
                {
                    List<string> ids = new List<string>();
                    foreach (var item in conditions)
                    {
                        ids.Add(item.TrackingNumber);
                    }

                    client.Headers[HttpRequestHeader.Authorization] = "basic " + this.Account.AccountSecretKey;
                    client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";

                    string label = param.LabelSize.ToString();
                    label += "L";
                    if (param.IsDeclared)
                        label += "C";
                    if (param.IsInvoice)
                        label += "I";
                    Uri uri = new Uri(string.Format("{0}/Users/{1}/Expresses/{2}Label", this.GetServiceUri(), this.Account.AccountName, label));
                    // The body is a single string element holding each condition's TrackingNumber
                    // in order, e.g. <string>A1,B2</string>, encoded as UTF-8.
                    var bs = Encoding.UTF8.GetBytes(string.Format("<string>{0}</string>", string.Join(",", ids)));
                    var pdfbuffer = client.UploadData(uri, "POST", bs);
                    if (pdfbuffer != null)
                    {
                        File.WriteAllBytes(save.FileName, pdfbuffer);
                        LogisticsClientHelper.OpenFile(save.FileName);
                    }

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The service root has no trailing slash; every caller adds one before its path.
        /// </summary>
        private string GetServiceUri()
        {
            return "http://online.yw56.com.cn/service_sandbox";
        }

        /// <summary>
        /// Member names and numbers matter: Sumbit parses the config text against them and Query
        /// compares the text with "Epcode", so renaming a member changes which reply element is
        /// read.
        /// </summary>
        private enum NumberWays
        {
            /// <summary>
            /// 获取燕文内部单号
            /// </summary>
            [Display(Name = "获取燕文内部单号")]
            Epcode = 0,

            /// <summary>
            /// 获取邮政单号
            /// </summary>
            [Display(Name = "获取邮政单号")]
            ReferenceNo = 0x01,

            /// <summary>
            /// 获取燕文单号 如 YC开头 YW结尾
            /// </summary>
            [Display(Name = "获取燕文单号 如 YC开头 YW结尾")]
            YanWenNo = 0x02,
        }

        /// <summary>
        /// 写元素
        /// </summary>
        private void WriteElement(XmlWriter writer, string name, string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return;
            writer.WriteElementString(name, value);
        }

        /// <summary>
        /// 设置单号类型
        /// </summary>
        private void SetNumberWay(string numberWay)
        {
            try
            {
                // File.WriteAllText does not create the Yanwen folder, so if it is absent the
                // write fails, the catch swallows it and the setting stays as it was.
                File.WriteAllText(Path.Combine(ConfigPath, "NumberWays.txt"), numberWay);
            }
            catch { }

        }

        /// <summary>
        /// 获取单号类型
        /// </summary>
        private string GetNumberWay()
        {
            // The setting lives in NumberWays.txt inside the Yanwen folder next to the running
            // assembly.
            var path = Path.Combine(ConfigPath, "NumberWays.txt");
            if (File.Exists(path))
            {
                // Returned as read, without trimming, so a trailing newline becomes part of the
                // value.
                return File.ReadAllText(path);
            }
            return string.Empty;
        }

        /// <summary>
        /// Missing nodes yield an empty string, never null, so callers can test with
        /// string.IsNullOrEmpty.
        /// </summary>
        private string GetElementInnerText(XmlNode rootNode, string xPath)
        {
            var node = rootNode.SelectSingleNode(xPath);
            if (node == null) return string.Empty;
            return node.InnerText;
        }

    }
}
