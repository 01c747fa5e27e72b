/*
 * Connects to a postal shipping service through plain XML posts sent with WebClient to two fixed
 * endpoints, one for creating orders and one for label PDFs. The channel list is fixed in code and
 * order queries are not supported. The account is a single API secret key, which VeyifyAccount
 * stores through LogisticsClientHelper and which every request carries as api_key. Sumbit sends
 * one order built from the order, its sender and only the first product line, and returns the
 * barcode as the tracking number. Print sends the chosen tracking numbers and opens the returned
 * PDF link.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics;

namespace JSON.GTA.Logistics
{
    public class WishMailBLL : LogisticsBLL
    {
        /// <summary>
        /// GetPostUri receives new orders, and GetPrintUri returns links to label PDFs.
        /// </summary>
        public string GetPostUri { get { return "http://www.shpostwish.com/api_order.asp"; } }
        public string GetPrintUri { get { return "http://www.shpostwish.com/get_pdf.asp"; } }
        public override bool HasPackup { get { return true; } }
        /// <summary>
        /// 有发货地址
        /// </summary>
        public override bool HasSender { get { return true; } }

        public override PrintParameterBase CreatePrintParameters()
        {
            return new WishMailPrintParameter();
        }

        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new WishMailSubmitParameter();
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<WishMailSubmitParameter>(jsonStr);
        }
        /// <summary>
        /// 订单查询
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 获取渠道
        /// </summary>
        /// <returns></returns>
        public override LogisticsChannel[] GetChannels()
        {
            // The second value of each entry is the channel code. Sumbit sends the order's
            // LogisticsWay as otype.
            return new LogisticsChannel[]
                {
                    new LogisticsChannel("WISH邮平邮", "0"),
                    new LogisticsChannel("WISH邮挂号", "1"),
                    new LogisticsChannel("DLP平邮", "9-0"),
                    new LogisticsChannel("DLP挂号", "9-1"),
                    new LogisticsChannel("DLE", "10-0"),
                    new LogisticsChannel("E邮宝", "11-0")
                };
        }

        /// <summary>
        /// 订单打印
        /// </summary>
        /// <param name="printParameters"></param>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            // Print parameters of any other type, or null, throw ArgumentNullException.
            var param = printParameters as WishMailPrintParameter;

            if (param == null)
            {
                throw new ArgumentNullException("打印参数不能为空");
            }

            string tmp = string.Empty;
            //打印操作
            string postData = GetPostData(param, conditions);

            try
            {
                using (WebClient wt = new WebClient())
                {
                    wt.Headers.Add("Content-Type", "text/xml;charset=utf-8; Charset=UTF-8");

                    string result = Encoding.UTF8.GetString(wt.UploadData(GetPrintUri, "POST", Encoding.UTF8.GetBytes(postData)));
                    XmlDocument doc = new XmlDocument { XmlResolver = null };
                    doc.LoadXml(result);

                    

                    // A status of "0" means success: the PDF_URL is opened and true is returned.
                    if (doc.GetElementInnerText("status") == "0")
                    {
                        LogisticsClientHelper.OpenUri(doc.GetElementInnerText("PDF_URL"));

                        return true;
                    }
                    else
                    {
                        tmp = "status:" + doc.GetElementInnerText("status") + "\r\n" + doc.GetElementInnerText("error_message");
                    }

                }
            }
            catch 
            {
                
            }
            // Every failure ends here, including a non-zero status, an unreadable reply or a
            // network error, because the catch swallows all exceptions.
            return false;
        }

        /// <summary>
        /// 获取提交的XML字符串
        /// </summary>
        /// <returns></returns>
        private string GetPostData(WishMailPrintParameter param,LogisitcsQueryCondition[] conditons)
        {
            StringBuilder builder = new StringBuilder();

            // The request is assembled as text: api_key, then the language and print type as their
            // integer enum values, then one barcode per condition's TrackingNumber. For example,
            // two conditions give <barcodes><barcode>X</barcode><barcode>Y</barcode></barcodes>.
            builder.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><root>");
            builder.Append("<api_key>" + Account.AccountSecretKey + "</api_key>");
            builder.Append("<printlang>" + ((int)param.Language).ToString() + "</printlang>");
            builder.Append("<printcode>" + ((int)param.PrintType).ToString() + "</printcode>");
            builder.Append("<barcodes>");

            foreach (LogisitcsQueryCondition condition in conditons)
            {
                builder.Append("<barcode>" + condition.TrackingNumber + "</barcode>");
            }

            builder.Append("</barcodes></root>");

            return builder.ToString();
        }

        public override LogisticsClientAccountFields ClientAccountFields
        {
            get
            {
                // Only the secret key is asked for.
                return LogisticsClientAccountFields.SecretKey;
            }
        }

        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            // Returns true on every path: a missing account or key throws inside the try and is
            // caught.
            try
            {
                if (null == account)
                {
                    throw new ArgumentNullException("account");
                }

                if (string.IsNullOrWhiteSpace(account.AccountSecretKey))
                {
                    throw new ArgumentNullException("没有对应的授权码(api_key)");
                }

                // The stored keys are read back. When exactly one key is stored and it equals the
                // new one, saving is skipped; otherwise the new key replaces what is stored.
                // Either way the key is copied onto this instance's Account.
                string[] array = LogisticsClientHelper.Read(LogisticsCompany.WishMail);
                if (null != array && array.Length == 1 && array[0] == account.AccountSecretKey)
                {
                    Account.AccountSecretKey = account.AccountSecretKey;
                    return true;
                }

                LogisticsClientHelper.Save(LogisticsCompany.WishMail, new string[] { account.AccountSecretKey });

                Account.AccountSecretKey = account.AccountSecretKey;

                return true;
            }
            catch
            {
            }

            return true;
        }

        public override LogisticsSubmitReslut Sumbit(LogisticsOrder order)
        {
            string message = string.Empty;
            // At least one product line is required; otherwise the missing-fields message is
            // thrown.
            if (order.ProductList != null && order.ProductList.Count > 0)
            {
                string postData = GetPostData(order);

                using (WebClient wt = new WebClient())
                {
                    wt.Headers.Add("Content-Type", "text/xml;charset=utf-8; Charset=UTF-8");
                    try
                    {
                        string result = Encoding.UTF8.GetString(wt.UploadData(GetPostUri, "POST", Encoding.UTF8.GetBytes(postData)));

                        XmlDocument doc = new XmlDocument { XmlResolver = null };
                        doc.LoadXml(result);

                        // A status of "0" means success, and the barcode element becomes the
                        // tracking number. Any other status is thrown with its status and
                        // error_message.
                        if (doc.GetElementInnerText("status") == "0")
                        {
                            return new LogisticsSubmitReslut(doc.GetElementInnerText("barcode"), "", LogisticsCompany.None, 0, 0, "", "", "");
                        }
                        else
                        {
                            message = "status:" + doc.GetElementInnerText("status") + "\r\nerror_message:" + doc.GetElementInnerText("error_message");
                        }
                    }
                    catch
                    {
                        // Network errors and unreadable replies both end up as the fixed message
                        // that the remote server is unreachable.
                        message = "无法访问远程服务器!";
                    }

                }
            }
            else
            {
                message = "有必填字段未输入，请输入后再提交！";
            }

            // Every path that does not return ends by throwing here.
            throw new Exception(message);
        }

        private string GetPostData(LogisticsOrder order)
        {
            WishMailSubmitParameter param = order.SubmitParameters as WishMailSubmitParameter;
            StringBuilder builder = new StringBuilder();
            // The order XML is written into a StringBuilder, and WriteElement leaves out any blank
            // value.
            using (XmlWriter writer = XmlWriter.Create(builder))
            {
                writer.WriteStartElement("orders");
                WriteElement(writer, "api_key", this.Account.AccountSecretKey);
                WriteElement(writer, "mark", "");
                // bid is the local time as MMddhhmmss on a 12-hour clock, so 3:05:09 PM on 7 March
                // gives 0307030509.
                WriteElement(writer, "bid", DateTime.Now.ToString("MMddhhmmss"));

                #region 订单
                writer.WriteStartElement("order");
                WriteElement(writer, "guid", order.Number);
                WriteElement(writer, "otype", order.LogisticsWay);

                // The sender's name, street, province and city come from order.Sender and appear
                // again below as the receive_ fields.
                WriteElement(writer, "from", order.Sender.Name);
                WriteElement(writer, "sender_addres", order.Sender.Street);
                WriteElement(writer, "sender_province", order.Sender.Province);
                WriteElement(writer, "sender_city", order.Sender.City);
                WriteElement(writer, "sender_phone", order.Mobile);

                WriteElement(writer, "to", order.Name);
                WriteElement(writer, "to_local", "");

                WriteElement(writer, "recipient_addres", order.Street1);
                WriteElement(writer, "recipient_addres_local", "");

                WriteElement(writer, "recipient_country", order.CountryEn);
                WriteElement(writer, "recipient_country_short", order.Country);
                WriteElement(writer, "recipient_country_local", "");
                WriteElement(writer, "recipient_province", order.Province);
                WriteElement(writer, "recipient_province_local", "");
                WriteElement(writer, "recipient_city", order.City);
                WriteElement(writer, "recipient_city_local", "");
                
                WriteElement(writer, "recipient_postcode", order.Postcode);
                WriteElement(writer, "recipient_phone", order.Mobile);

                // Only the first product line supplies content, weight, price and remark. num is
                // the number of product lines, not a sum of quantities: two lines of 3 items each
                // give num 2.
                WriteElement(writer, "content", order.ProductList[0].TradeNameEn);
                WriteElement(writer, "type_no", ((int)param.SelectType).ToString());
                WriteElement(writer, "weight", order.ProductList[0].DeclareWeight.ToString());
                WriteElement(writer, "num", order.ProductList.Count.ToString());
                WriteElement(writer, "single_price", order.ProductList[0].UnitPrice.ToString());

                WriteElement(writer, "from_country", "China");
                WriteElement(writer, "user_desc", order.ProductList[0].Remark);
                WriteElement(writer, "trande_no", order.Number);

                // trade_amount repeats the first line's unit price.
                WriteElement(writer, "trade_amount", order.ProductList[0].UnitPrice.ToString());
                WriteElement(writer, "receive_from", order.Sender.Name);
                WriteElement(writer, "receive_province", order.Sender.Province);
                WriteElement(writer, "receive_city", order.Sender.City);

                WriteElement(writer, "receive_addres", order.Sender.Street);
                WriteElement(writer, "receive_phone", order.Sender.Mobile);

                // The warehouse and door-pickup choices, like type_no above, are sent as their
                // integer enum values.
                WriteElement(writer, "warehouse_code", ((int)param.SelectWarehouse).ToString());
                WriteElement(writer, "doorpickup", ((int)param.SelectDoorPickup).ToString());

                writer.WriteEndElement();
                #endregion

                writer.WriteEndElement();

                writer.Flush();
                writer.Close();
            }


            return builder.ToString();
        }

        /// <summary>
        /// Uses the same skip-blank rule as CreateXmlElement: null, empty or whitespace values
        /// produce no element.
        /// </summary>
        private void WriteElement(XmlWriter writer, string name, string value)
        {
            if (false == string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }
    }
}
