/*
 * Sends shipping orders to a remote server and queries tracking, using a base server name plus a
 * client id and key held in Account. The constructor loads the saved account and may open the
 * account dialog at once when it is invalid. CreateOrder first asks GetTrackingNumber for a
 * number, then builds an XML fragment signed with GenMD5 and posts it. QueryLogisticsInfo and
 * GetTrackingNumber sign their query strings the same way, appending the account key to the signed
 * text before hashing. Each request uses its own WebClient and reads numeric error codes or
 * comma-separated text back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Xml;
using JSON.GTA.API.Contract;
using Newtonsoft.Json.Linq;

namespace JSON.GTA.Logistics.Ems
{
    public class EmsLogistics : ILogistics2, IDisposable, INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Epoch base for ToTimestamp; the millisecond count since this instant is sent as the
        /// timestamp in tracking number requests.
        /// </summary>
        private static readonly DateTime _startDate = new DateTime(1970, 1, 1, 0, 0, 0);
        /// <summary>
        /// Base address that CreateApiUri prefixes to every request path.
        /// </summary>
        private readonly string _serverName;
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        #region Constructor

        /// <summary>
        /// Loading the account before CheckAndInputClientAccount matters: that check reads
        /// Account.Error to decide whether the input dialog must be shown, so constructing an
        /// instance can block on a modal dialog.
        /// </summary>
        public EmsLogistics(LogisticsCompany company, string serverName)
        {
            Company = company;
            _serverName = serverName;
            Account = new Models.ClientAccount(LogisticsClientHelper.Read(Company));
            CheckAndInputClientAccount();
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Properties

        public Models.ClientAccount Account { get; private set; }

        public string Error
        {
            get { return this["ClientId"]; }
        }

        /// <summary>
        /// Only the "Account" column is validated here, by delegating to the account's own error
        /// text; any other column name returns an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "Account")
                {
                    return Account.Error;
                }
                return string.Empty;
            }
        }

        #endregion

        #region Interface methods

        public LogisticsCompany Company { get; private set; }

        public bool CreateOrders(System.Collections.ObjectModel.ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            return JSON.GTA.Logistics.Ems.CreateOrders.ShowDialog(datas, type, this);
        }

        /// <summary>
        /// An unlicensed state stops the call with UnlicensedException before any request is sent;
        /// otherwise only the package code is used and the shop type is ignored.
        /// </summary>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            string error = Error;
            if (string.IsNullOrEmpty(error))
            {
                return QueryLogisticsInfo(package.PackageCode);
            }
            throw new UnlicensedException(error);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Looks up a tracking number with a GET request whose md5 parameter signs the number plus
        /// the account key. A body that is a bare integer is an error code and becomes an
        /// exception; anything else is read as lines of "number,field,field". For number "ab12" the
        /// line "AB12,x,y" matches, since the number comparison ignores case, and yields
        /// LogisticsResult2("x", "y").
        /// </summary>
        private LogisticsResult2 QueryLogisticsInfo(string number)
        {
            StringBuilder apiUri = new StringBuilder();
            apiUri.Append(CreateApiUri("EmsApiQuery"));
            var opts = string.Format("&icid={0}&cno={1}&ntype=1000", Account.AccountId, number);
            apiUri.Append(opts);
            apiUri.Append("&md5=");
            apiUri.Append(GenMD5(number));
            using (WebClient client = new WebClient())
            {
                var str = client.DownloadString(apiUri.ToString());
                long errCode;
                // A numeric body always means failure: the known negative codes map to fixed
                // messages and any other value is reported with its code, so no numeric reply
                // reaches the parsing below.
                if (long.TryParse(str, out errCode))
                {
                    string msg;
                    switch (errCode)
                    {
                        case -9:
                            msg = "数据库内部错误"; break;
                        case -5:
                            msg = "服务器版本类型不支持"; break;
                        case -4:
                            msg = "系统未获有效注册"; break;
                        case -3:
                            msg = "运单号长度不对(8-30)"; break;
                        case -7:
                            msg = "MD5验证失败"; break;
                        default:
                            msg = string.Format("未知错误，错误代码：{0}", errCode);
                            break;
                    }
                    throw new Exception(msg);
                }
                else
                {
                    char[] splitors = new char[] { '\r', '\n' };
                    var texts = str.Split(splitors, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var text in texts)
                    {
                        var span = text.Split(',');
                        // A line counts only with exactly three fields, a first field equal to the
                        // number ignoring case, and both other fields non-blank; the first such
                        // line wins.
                        if (span.Length == 3 && string.Compare(span[0], number, true) == 0 && !string.IsNullOrWhiteSpace(span[1]) && !string.IsNullOrWhiteSpace(span[2]))
                        {
                            return new LogisticsResult2(span[1], span[2]);
                        }
                    }
                }

                // Reached when no line matched, including an empty body.
                throw new NotFindNumberException();
            }
        }

        /// <summary>
        /// Milliseconds elapsed since 1970-01-01 as read from DateTime.Now, truncated to a whole
        /// number.
        /// </summary>
        internal long ToTimestamp()
        {
            return (long)(DateTime.Now - _startDate).TotalMilliseconds;
        }

        /// <summary>
        /// Asks the server for a new tracking number for a shipping kind. Both the URL-encoded kind
        /// and the signed text use GB2312, and the signature covers the kind followed by the
        /// timestamp, so the two must use the same timestamp value. A reply "1,NUMBER" returns
        /// "NUMBER"; any other reply, such as "0,x", three fields or an empty body, returns an
        /// empty string rather than throwing.
        /// </summary>
        internal string GetTrackingNumber(string cemskind)
        {
            string error = Error;
            if (string.IsNullOrEmpty(error))
            {
                StringBuilder apiUri = new StringBuilder();
                apiUri.Append(CreateApiUri("EmsApiGetNo"));
                var timestamp = ToTimestamp();
                var encoding = System.Text.Encoding.GetEncoding("gb2312");
                var opts = string.Format("&icid={0}&cemskind={1}&timestamp={2}", Account.AccountId, System.Web.HttpUtility.UrlEncode(cemskind, encoding), timestamp);
                apiUri.Append(opts);
                apiUri.Append("&md5=");
                apiUri.Append(GenMD5(cemskind + timestamp, encoding));
                using (WebClient client = new WebClient())
                {
                    var str = client.DownloadString(apiUri.ToString());
                    if (!string.IsNullOrEmpty(str))
                    {
                        var texts = str.Split(',');
                        int isSuccess;
                        if (texts.Length == 2 && int.TryParse(texts[0], out isSuccess) && isSuccess == 1)
                        {
                            return texts[1];
                        }
                    }
                    return string.Empty;
                }
            }
            else
            {
                throw new UnlicensedException(error);
            }
        }

        /// <summary>
        /// Each WebClient is created and disposed inside its own call, so there is nothing to
        /// release here.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Fetches the list of shipping kinds as JSON and returns each entry's "oName". When the
        /// "List" array is missing or empty, one placeholder entry is added, so the returned array
        /// always has at least one element.
        /// </summary>
        internal string[] GetLogisticsWay()
        {
            using (WebClient client = new WebClient())
            {
                var result = JObject.Parse(client.DownloadString(CreateApiUri("ajxEmsQueryEmsKind")));
                var array = result.Value<JArray>("List");
                var list = new List<string>();
                if (array != null)
                {
                    foreach (var item in array)
                    {
                        list.Add(item.Value<string>("oName"));
                    }
                }
                if (list.Count == 0)
                {
                    list.Add("未知");
                }
                return list.ToArray();
            }
        }

        /// <summary>
        /// Submits one order and reports the outcome only through the order: every exception is
        /// caught and its message stored in ErrorMessage, so callers must read that property rather
        /// than expect a throw. Checks run in order: account, then order validation, then tracking
        /// number, XML build and upload.
        /// </summary>
        internal void CreateOrder(EmsOrder order)
        {
            try
            {
                string errorMessage = Error;
                if (string.IsNullOrEmpty(errorMessage))
                {
                    errorMessage = order.Error;
                    if (string.IsNullOrWhiteSpace(errorMessage))
                    {
                        // A fresh number from the server replaces the order's number; an empty
                        // reply keeps the one already on the order.
                        var transportNumber = GetTrackingNumber(order.ShippingType);
                        if (!string.IsNullOrEmpty(transportNumber))
                        {
                            order.TrackingNumber = transportNumber;
                        }
                        var data = BuildDataForCreateOrder(order);
                        using (WebClient client = new WebClient())
                        {
                            var str = Encoding.UTF8.GetString(client.UploadData(CreateApiUri("EmsApi"), Encoding.UTF8.GetBytes(data)));
                            var texts = str.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                            long errCode;
                            // Only the first non-empty line of the reply is read as the result
                            // code; if it is not an integer, the whole reply text becomes the
                            // error message.
                            if (texts.Length > 0 && long.TryParse(texts[0], out errCode))
                            {
                                // Success path: setting IsSubmitted to true also clears the
                                // order's ErrorMessage. The totals are built from the order's
                                // products; DeclarePrice is already a line total, so it is summed
                                // as is, while weight is per unit and is multiplied by quantity.
                                // Two units of weight 0.3 priced 10 in total give amount 10 and
                                // weight 0.6.
                                if (errCode > 0)
                                {
                                    order.IsSubmitted = true;
                                    double totalAmount = 0;
                                    double totalWeight = 0;
                                    foreach (var p in order.ContainProducts)
                                    {
                                        totalAmount += p.DeclarePrice;
                                        totalWeight += p.DeclareWeight * p.DeclareQuantity;
                                    }
                                    order.Source.NewLogistics = new LogisticsResult2(order.TrackingNumber, order.ShippingType, totalAmount, totalWeight);
                                    // Returning here skips the ErrorMessage assignment below, so a
                                    // submitted order keeps the empty message set by IsSubmitted.
                                    return;
                                }
                                else
                                {
                                    string msg;
                                    switch (errCode)
                                    {
                                        case -1:
                                            msg = "客户ID不存在，请检查客户ID是否正确"; break;
                                        case -2:
                                            msg = "运单号重复，该运单号在系统中已经存在"; break;
                                        case -3:
                                            msg = "GInfo系统未能读取初始化数据定义，不支持"; break;
                                        case -4:
                                            msg = "GInfo系统版本错误，不是授权的快递专业版"; break;
                                        case -6:
                                            msg = "没有解析到<MD5>标记数据"; break;
                                        case -7:
                                            msg = "MD5签名校验失败，请注意密钥的统一！"; break;
                                        case -9:
                                            msg = "数据库错误，GInfo平台问题"; break;
                                        case -11:
                                            msg = "客户ID错误，没有定义默认客户ID或者<ICID>数据有问题"; break;
                                        case -14:
                                            msg = "运单号格式不正确（长度7-30 ASCII码字符）"; break;
                                        // Zero and unlisted negative codes fall back to the raw
                                        // reply text.
                                        default:
                                            msg = str; break;
                                    }
                                    errorMessage = msg;
                                }
                            }
                            else
                            {
                                errorMessage = str;
                            }
                        }
                    }
                }
                // Holds whichever failure came first: the account error, the order's validation
                // error, or the server's message.
                order.ErrorMessage = errorMessage;
            }
            catch (Exception e)
            {
                order.ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// Request paths carry the method name as the first query item, which is why callers append
        /// further parameters starting with "&amp;".
        /// </summary>
        private string CreateApiUri(string methodName)
        {
            return _serverName + "/cgi-bin/GInfo.dll?" + methodName;
        }

        /// <summary>
        /// Writes the fields inside a temporary Xml root, then cuts out only the text between
        /// "&lt;Xml&gt;" and "&lt;/Xml&gt;"; the +5 skips the length of "&lt;Xml&gt;". This drops
        /// the XML declaration and the root, leaving sibling elements. ICID and DATE are always
        /// written, so the root is never written in self-closing form and both markers are found.
        /// The MD5 element signs exactly that fragment plus the account key.
        /// </summary>
        private string BuildDataForCreateOrder(EmsOrder order)
        {
            StringBuilder builder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(builder))
            {
                writer.WriteStartElement("Xml");
                WriteElement(writer, "ICID", Account.AccountId.ToString());
                WriteElement(writer, "DATE", DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));
                WriteElement(writer, "CODEPAGE", "65001");
                WriteElement(writer, "NUM", order.Number);
                WriteElement(writer, "CRNO", order.Number);
                WriteElement(writer, "CNNO", order.TrackingNumber);
                WriteElement(writer, "EMSKIND", order.ShippingType);
                WriteElement(writer, "RECEIVER", order.ContactName);
                WriteElement(writer, "DES", order.Country);
                WriteElement(writer, "RADDR", GetStreet(order));
                WriteElement(writer, "RCITY", order.City);
                WriteElement(writer, "RPROVINCE", order.Province);
                WriteElement(writer, "RCOUNTRY", order.Country);
                WriteElement(writer, "REMAIL", order.Email);
                WriteElement(writer, "RPOSTCODE", order.Postcode);
                // Joins only the non-blank numbers: Tel "123" and Mobile "456" give "123/456", and
                // a single filled one is sent alone.
                WriteElement(writer, "RPHONE", string.Join("/", (new string[] { order.Tel, order.Mobile }.Where((v) => !string.IsNullOrWhiteSpace(v)))));
                // Declared value is the sum of line totals with two decimals, e.g. 10 and 5.5 give
                // "15.50".
                WriteElement(writer, "DVALUE", order.ContainProducts.Sum((p) => p.DeclarePrice).ToString("0.00"));
                writer.WriteStartElement("GOODS");
                // Product elements are written flat under GOODS, four per product in a fixed
                // order, with no wrapper per product, so the server depends on that order to group
                // them.
                foreach (var p in order.ContainProducts)
                {
                    WriteElement(writer, "GNAME", p.DeclareNameEn);
                    WriteElement(writer, "GQUANTITY", p.DeclareQuantity.ToString());
                    WriteElement(writer, "GPRICE", p.DeclarePrice.ToString("0.00"));
                    WriteElement(writer, "GOODSA", p.DeclareNameCn);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.Flush();
                writer.Close();
            }
            var data = builder.ToString();
            var startIndex = data.IndexOf("<Xml>") + 5;
            var endIndex = data.IndexOf("</Xml>");
            data = data.Substring(startIndex, endIndex - startIndex);
            return string.Format("{0}<MD5>{1}</MD5>", data, GenMD5(data));
        }

        private string GenMD5(string data)
        {
            return GenMD5(data, System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Hashes the text followed by the account key in the given encoding and returns lowercase
        /// hex; PadLeft keeps two digits per byte, so byte 0x0A becomes "0a" and the result is
        /// always 32 characters.
        /// </summary>
        private string GenMD5(string data, System.Text.Encoding encoding)
        {
            byte[] bytes = encoding.GetBytes(data + Account.AccountKey);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] md5Bytes = md5.ComputeHash(bytes);
            StringBuilder md5Builder = new StringBuilder();
            for (int i = 0; i < md5Bytes.Length; ++i)
            {
                md5Builder.Append(md5Bytes[i].ToString("x").PadLeft(2, '0'));
            }
            return md5Builder.ToString();
        }

        /// <summary>
        /// Blank values are left out entirely instead of being written as empty elements.
        /// </summary>
        private void WriteElement(XmlWriter writer, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }

        /// <summary>
        /// Non-blank street lines joined by the platform newline; with only Street2 set, just that
        /// line is returned.
        /// </summary>
        private string GetStreet(EmsOrder order)
        {
            return string.Join(Environment.NewLine, (new string[] { order.Street1, order.Street2 }.Where((str) => !string.IsNullOrWhiteSpace(str))));
        }

        /// <summary>
        /// Shows the account dialog when forced or when the current account is invalid. Confirming
        /// saves the id and key through LogisticsClientHelper and returns true; cancelling returns
        /// false and saves nothing. A valid account with no force returns true without any prompt.
        /// </summary>
        internal bool CheckAndInputClientAccount(bool isForce = false)
        {
            if (isForce || !string.IsNullOrWhiteSpace(Account.Error))
            {
                if (InputClientAccount.ShowDialog(Account))
                {
                    LogisticsClientHelper.Save(Company, new string[] { Account.AccountId.ToString(), Account.AccountKey });
                    return true;
                }
                return false;
            }
            return true;
        }
        #endregion

        /// <summary>
        /// EMS无获取对应面单接口
        /// </summary>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            throw new NotSupportedException();
        }
    }
}
