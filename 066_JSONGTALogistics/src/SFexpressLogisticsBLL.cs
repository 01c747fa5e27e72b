/*
 * Submits shipping orders to the SF Express web service and checks the client account used to sign
 * them. Sumbit finds the channel whose name matches the order's LogisticsWay. For the channel with
 * value "29" it also loads a two-line per-shop settings file and requires a recipient email.
 * CreateXmlData builds the Request XML from the order, its submit parameters, the sender address
 * and the inherited Account. Sumbit then escapes that XML into a SOAP envelope, posts it to
 * ServerUrl and reads the mail number from the reply. VeyifyAccount fills Account, which
 * CreateXmlData later reads for the Head credentials and custid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.BLL;
using System.IO;
using JSON.GTA.Caching;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using Newtonsoft.Json;
using System.Xml;
using System.Net;
using System.Collections.ObjectModel;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 顺丰物流业务实现
    /// </summary>
    public class SFexpressLogisticsBLL : LogisticsBLL
    {
        public SFexpressLogisticsBLL()
        {
        }

        public ReadOnlyCollection<Map> ErrorSource
        {
            get;
            private set;
        }

        public string ServerUrl
        {
            // Fixed WSDL address that Sumbit posts the SOAP request to.
            get { return "https://bsp-oisp.sf-express.com/bsp-oisp/ws/expressService?wsdl"; }
        }

        /// <summary>
        /// Sumbit relies on this: an order without a Sender is rejected before any request is made.
        /// </summary>
        public override bool HasSender
        {
            get { return true; }
        }

        public override PrintParameterBase CreatePrintParameters()
        {
            throw new NotImplementedException();
        }

        public override SubmitParameterBase CreateSubmitParameters()
        {
            // Returns a fresh parameter object with default values; the JSON overload below
            // produces the same type.
            SFHLExpressSubmitParameter a = new SFHLExpressSubmitParameter();
            return a;
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<SFHLExpressSubmitParameter>(jsonStr);
        }

        public override LogisticsSubmitReslut Sumbit(LogisticsOrder order)
        {
            string excStr = string.Empty;
            string[] shopMsg = null;
            // Matching is by display name, while the check below uses the channel's code value,
            // such as "29" for the e-commerce express channel.
            var channel = GetChannels().FirstOrDefault(t => t.Name == order.LogisticsWay);
            if (channel.Value == "29")
            {
                // shopMsg stays null for every other channel, which makes CreateXmlData leave out
                // the Extra element.
                shopMsg = this.Read(this.GetConfigPath());
                if (shopMsg == null || shopMsg.Length != 2 || string.IsNullOrWhiteSpace(order.Email))
                {
                    excStr = "店铺信息未填写\r\n顺丰俄罗斯电商专递 必须填写店铺信息及收件人邮箱！";
                    // Thrown outside the try block, so the caller gets this message directly and
                    // no request is sent.
                    throw new NotImplementedException(excStr);
                }
            }

            if (string.IsNullOrWhiteSpace(excStr) && order.Sender != null)
            {
                try
                {
                    using (WebClient webclient = new WebClient())
                    {
                        var sfsubmitParm = order.SubmitParameters;
                        // SOAP 1.1 style headers: an XML content type and an empty SOAPAction.
                        webclient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                        webclient.Headers["SOAPAction"] = "";
                        string data = this.CreateXmlData(order, shopMsg);
                        // The whole request XML is entity-escaped so it travels as text inside
                        // arg0. For example, "<Head>" becomes "&lt;Head&gt;&#xD;", and each ">"
                        // also gains an escaped carriage return.
                        data = data.Replace("<", "&lt;");
                        data = data.Replace(">", "&gt;&#xD;");
                        string pre = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><sfexpressService xmlns=\"http://appservice.sfexpress.business.ieca.sf.com/\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"><arg0 xmlns=\"\">";
                        string end = string.Format("</arg0></sfexpressService></s:Body></s:Envelope>");
                        string body = pre + data + end;

                        string resulet = string.Empty;
                        // The envelope is posted as UTF-8 bytes and the reply is decoded as UTF-8
                        // before it is parsed.
                        resulet = Encoding.UTF8.GetString(webclient.UploadData(this.ServerUrl, "POST", Encoding.UTF8.GetBytes(body)));
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(resulet);
                        // Success is decided only by the Head text being exactly "OK". Any other
                        // value takes the ERROR branch.
                        if (string.Compare(doc.GetElementInnerText("Head"), "OK") == 0)
                        {
                            string sentCode = string.Empty;
                            string agentCode = string.Empty;
                            string mailNo = string.Empty;
                            XmlNodeList nodeList = doc.GetElementsByTagName("OrderResponse");
                            if (nodeList.Count > 0)
                            {
                                var node = nodeList[0];
                                if (((SFexpressSubmitParameter)order.SubmitParameters).SFOrderType == SFNumberType.SFexpress)
                                {
                                    sentCode = node.GetAttributeValue("mailno");
                                    agentCode = node.GetAttributeValue("agent_mailno");
                                }
                                else
                                {
                                    agentCode = node.GetAttributeValue("agent_mailno");
                                    sentCode = node.GetAttributeValue("mailno");
                                }
                                // Only the mailno attribute of the first OrderResponse reaches the
                                // result. If no OrderResponse exists, mailNo stays empty.
                                mailNo = node.GetAttributeValue("mailno");
                            }
                            // Apart from the mail number, the result carries blank strings, zeros
                            // and LogisticsCompany.None.
                            return new LogisticsSubmitReslut(mailNo, "", LogisticsCompany.None, 0, 0, "", "", "");
                        }
                        else
                        {
                            // The service's ERROR text becomes the message thrown at the end of
                            // the method.
                            excStr = doc.GetElementInnerText("ERROR");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Network, XML parsing and cast failures are all turned into the message that
                    // is thrown below.
                    excStr = ex.Message;
                }
            }
            else
            {
                excStr = "请查看寄件人地址是否填写";
            }
            // Every path that does not return a result ends here, throwing NotImplementedException
            // with the collected message.
            throw new NotImplementedException(excStr);
        }

        private string CreateXmlData(LogisticsOrder order, string[] shopMsg)
        {
            LogisticsAddress senderAddress = order.Sender;
            // The cast is done with "as", so parameters is null if the order carries a different
            // parameter type.
            SFexpressSubmitParameter parameters = order.SubmitParameters as SFexpressSubmitParameter;
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            // UTF-8 without a byte order mark, so the decoded string at the end does not start
            // with a BOM character.
            settings.Encoding = new System.Text.UTF8Encoding(false);
            // Indentation puts newlines between elements. Sumbit escapes these along with the
            // tags.
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                writer.WriteStartElement("Request");
                // Attributes go through CreateArrtibuteString, so empty optional values are left
                // out rather than sent as "".
                this.CreateArrtibuteString(writer, "service", "OrderService");
                this.CreateArrtibuteString(writer, "lang", "zh-CN");
                // The credentials travel as the account name and secret key joined by a comma.
                writer.WriteElementString("Head", Account.AccountName+","+Account.AccountSecretKey);
                writer.WriteStartElement("Body");
                writer.WriteStartElement("Order");
                this.CreateArrtibuteString(writer, "orderid", order.Number);
                this.CreateArrtibuteString(writer, "d_address", order.Street1);
                this.CreateArrtibuteString(writer, "parcel_quantity", "1");
                this.CreateArrtibuteString(writer, "d_city",order.City);
                this.CreateArrtibuteString(writer, "d_company", "");
                this.CreateArrtibuteString(writer, "d_contact", order.Name);
                this.CreateArrtibuteString(writer, "d_country", order.Country);
                this.CreateArrtibuteString(writer, "declared_value_currency", parameters.DeclaredCurrency.ToString());
                this.CreateArrtibuteString(writer, "declared_value", parameters.DeclaredValue.ToString());
                this.CreateArrtibuteString(writer, "d_deliverycode", parameters.DeliveryDode);
                this.CreateArrtibuteString(writer, "express_type", order.LogisticsWay);
                this.CreateArrtibuteString(writer, "mailno", order.TrackingNumber);
                this.CreateArrtibuteString(writer, "d_mobile", order.Mobile);
                // The pay method enum is sent as its numeric value.
                this.CreateArrtibuteString(writer, "pay_method", ((int)parameters.PayMethod).ToString());
                this.CreateArrtibuteString(writer, "d_province", order.Province);
                this.CreateArrtibuteString(writer, "d_post_code", order.Postcode);
                this.CreateArrtibuteString(writer, "remark", parameters.Remark);
                // "N" leaves the attribute out; any other value sends "1".
                this.CreateArrtibuteString(writer, "need_return_tracking_no", parameters.ReturnTrackingNo.ToString() == "N" ? null : "1");
                // A null start time leaves the attribute out. Otherwise it is sent in "yyyy-MM-dd
                // HH:mm:ss" form.
                this.CreateArrtibuteString(writer, "sendstarttime", parameters.SendStartTime == null ? null : Convert.ToDateTime(parameters.SendStartTime).ToString("yyyy-MM-dd HH:mm:ss"));
                this.CreateArrtibuteString(writer, "j_shippercode", parameters.ShipperCode);
                this.CreateArrtibuteString(writer, "d_tel", order.Tel);
                this.CreateArrtibuteString(writer, "cargo_total_weight", parameters.TotalWeight.ToString());
                this.CreateArrtibuteString(writer, "waybill_size", parameters.WaybillSize);
                // custid is only sent when the account has an id.
                if (Account.AccountId.HasValue)
                {
                    this.CreateArrtibuteString(writer, "custid", Account.AccountId.ToString());
                }
                this.CreateArrtibuteString(writer, "j_address", senderAddress.Street);
                this.CreateArrtibuteString(writer, "j_city", senderAddress.City);
                this.CreateArrtibuteString(writer, "j_company", parameters.SendCompany);
                this.CreateArrtibuteString(writer, "j_contact", senderAddress.Name);
                this.CreateArrtibuteString(writer, "j_country", senderAddress.Country);
                this.CreateArrtibuteString(writer, "j_county", senderAddress.County);
                this.CreateArrtibuteString(writer, "j_shippercode", parameters.J_shippercode);
                this.CreateArrtibuteString(writer, "j_mobile", senderAddress.Mobile);
                this.CreateArrtibuteString(writer, "j_post_code", senderAddress.Postcode);
                this.CreateArrtibuteString(writer, "j_province", senderAddress.Province);
                this.CreateArrtibuteString(writer, "j_tel", senderAddress.Tel);
                // Each product becomes one Cargo element. Currency, source area and unit come from
                // the shared parameters, not from the product.
                foreach (var product in order.ProductList)
                {
                    writer.WriteStartElement("Cargo");
                    this.CreateArrtibuteString(writer, "amount", product.DeclareValue.ToString());
                    this.CreateArrtibuteString(writer, "count", product.Quantity.ToString());
                    this.CreateArrtibuteString(writer, "currency", parameters.Currency.ToString());
                    this.CreateArrtibuteString(writer, "name", product.TradeNameEn);
                    this.CreateArrtibuteString(writer, "source_area", parameters.SourceArea);
                    this.CreateArrtibuteString(writer, "unit", parameters.CargoUint.ToString());
                    this.CreateArrtibuteString(writer, "weight", product.DeclareWeight.ToString());
                    writer.WriteEndElement();
                }
                // Only set on the channel "29" path in Sumbit.
                if (shopMsg != null)
                {
                    writer.WriteStartElement("Extra");
                    var str = System.Web.HttpUtility.HtmlEncode("<d_email>" + order.Email + "</d_email><order_website>" + shopMsg[1] + "</order_website><order_shopname>" + shopMsg[0] + "</order_shopname>");
                    this.CreateArrtibuteString(writer, "e6", str);
                    writer.WriteEndElement();
                }
                // Closes Order, Body and Request, in that order.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            // The using block has disposed the writer, which flushes it, so the stream holds the
            // complete document here.
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public override LogisticsChannel[] GetChannels()
        {
            // Three channels, each a display name paired with a code value. Sumbit matches on the
            // name and checks the code.
            return new List<LogisticsChannel>() { 
                new LogisticsChannel("顺丰俄罗斯平邮","9"),
                new LogisticsChannel("顺丰俄罗斯挂号","10"),
                new LogisticsChannel("顺丰俄罗斯电商专递","29")
            }.ToArray();
        }

        public override LogisticsClientAccountFields ClientAccountFields
        {
            get
            {
                // Flags naming the account fields this carrier takes: join-up number, check code
                // and month card number.
                return LogisticsClientAccountFields.JoinUpNo |
                    LogisticsClientAccountFields.CheckCode |
                     LogisticsClientAccountFields.MonthCardNo;
            }
        }

        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            // A null account or an empty name or key throws. The two Chinese messages are passed
            // as the exception's parameter name.
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            if (string.IsNullOrWhiteSpace(account.AccountName))
            {
                throw new ArgumentNullException("接入编号不能为空");
            }
            if (string.IsNullOrWhiteSpace(account.AccountSecretKey))
            {
                throw new ArgumentNullException("校验码不能为空");
            }
            try
            {
                // A stored record counts as a match only when it has exactly two entries equal to
                // the given name and key. Then name, key and id are copied into Account.
                string[] parameter = LogisticsClientHelper.Read(LogisticsCompany.SFexpress);
                if (parameter != null && parameter.Length == 2
                    && parameter[0] == account.AccountName
                    && parameter[1] == account.AccountSecretKey
                    )
                {
                    this.Account.AccountName = account.AccountName;
                    this.Account.AccountSecretKey = account.AccountSecretKey;
                    this.Account.AccountId = account.AccountId;
                    return true;
                }
                // Otherwise the name, key and id are saved as three entries. Only the name and key
                // are copied into Account.
                LogisticsClientHelper.Save(LogisticsCompany.SFexpress, new string[]{
                        account.AccountName,account.AccountSecretKey,
                        account.AccountId.ToString()});
                this.Account.AccountName = account.AccountName;
                this.Account.AccountSecretKey = account.AccountSecretKey;
                return true;
            }
            catch
            {
            }
            return false;
        }

        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            throw new NotImplementedException();
        }

        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Null, empty or whitespace values write nothing, so the attribute is simply missing from
        /// the element.
        /// </summary>
        private void CreateArrtibuteString(XmlWriter writer, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteAttributeString(name, value);
            }
        }

        /// <summary>
        /// Builds "Settings/&lt;ShopId&gt;.config" under the executable path for the current shop,
        /// creating the Settings folder if it is absent.
        /// </summary>
        private string GetConfigPath()
        {
            var dir = Path.Combine(AppUtility.ExecPath, "Settings");
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string fileName = AppContext.CurrentShop.ShopId.ToString();
            return Path.Combine(dir, fileName + ".config");
        }

        /// <summary>
        /// Any read error, such as a missing file, gives null. Sumbit treats null as missing shop
        /// information.
        /// </summary>
        private string[] Read(string filePath)
        {
            try
            {
                return File.ReadAllLines(filePath);
            }
            catch
            {
                return null;
            }
        }
    }
}
