/*
 * Connects to a carrier's SOAP web service to fetch the channel list, submit waybills and check
 * accounts against a locally saved credential pair; printing and tracking are not offered.
 * Envelopes are written with XmlTextWriter, with WriteXmlHeader opening Envelope and Body. They
 * are posted by WebClient with a SOAPAction header naming the operation. AppKey and AppSecret in
 * each request come from Account.AccountSecretKey and Account.AccountPassword, so Account has to
 * be set before GetChannels or Sumbit. A submission nests a second, escaped XML document inside
 * the envelope's xml element.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Logistics.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
namespace JSON.GTA.Logistics
{
    public class ExpresssnsLogisticsBLL : LogisticsBLL
    {
        /// <summary>
        /// 物流渠道
        /// </summary>
        public string LogisticsWayUrl
        {
            // GetChannels posts GET_FREIGHT_WAY to this address; Sumbit posts INSERT_WAYBILL to
            // ServerUrl.
            get { return @"http://api.aprche.net/OrderOnlineService.asmx"; }
        }

        /// <summary>
        /// 下订单地址
        /// </summary>
        public string ServerUrl
        {
            get { return @"http://api.aprche.net/OrderOnlineService.asmx "; }
        }

        /// <summary>
        /// Label printing is not offered for this carrier; both print members throw.
        /// </summary>
        public override PrintParameterBase CreatePrintParameters()
        {
            throw new NotImplementedException();
        }

        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            throw new NotImplementedException();
        }

        #region 答应查询物流轨迹
        /// <summary>
        /// 获取物流轨迹
        /// </summary>
        /// <param name="condition">查询条件</param>
        /// <returns></returns>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            // Tracking lookup yields null instead of a result, so callers have to check for it.
            return null;
        }
        #endregion

        #region 获取物流渠道
        /// <summary>
        /// 获取常规的物流方式：不同的物流是不一样的
        /// </summary>
        /// <returns>物流渠道集合</returns>
        public override LogisticsChannel[] GetChannels()
        {
            // The body is built first, reading credentials from Account; a null Account throws
            // before any request is made.
            var xml = GetFreightWayXmlData();
            using (WebClient webClient = new WebClient())
            {
                var channelXml = string.Empty;
                webClient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                // The SOAPAction value has to name the same GET_FREIGHT_WAY operation as the body
                // element.
                webClient.Headers["SOAPAction"] = "http://tempuri.org/GET_FREIGHT_WAY";

                channelXml = Encoding.UTF8.GetString(webClient.UploadData(LogisticsWayUrl, "POST", Encoding.UTF8.GetBytes(xml)));
                if (!string.IsNullOrWhiteSpace(channelXml))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.LoadXml(channelXml);
                    var ns = new XmlNamespaceManager(doc.NameTable);
                    ns.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                    ns.AddNamespace("a", "http://tempuri.org/");
                    // The channel list lies three first-child steps below the response element;
                    // each child of that node is one channel with FreightWayId and
                    // FreightWayName_CN.
                    var ss = doc.SelectSingleNode("/soap:Envelope/soap:Body/a:GET_FREIGHT_WAYResponse", ns).FirstChild.FirstChild.FirstChild;
                   List< LogisticsChannel> listChannel= new List<LogisticsChannel>() ;
                    foreach (XmlNode node in ss.ChildNodes)
                    {
                        // A channel node missing either element throws NullReferenceException,
                        // which propagates to the caller.
                        var id = node.SelectSingleNode("FreightWayId").InnerText;
                        var wayName = node.SelectSingleNode("FreightWayName_CN").InnerText;
                        // The Chinese name becomes the display name and the FreightWayId the
                        // channel code.
                        listChannel.Add(new LogisticsChannel(wayName,id));
                    }
                    return  listChannel.ToArray();
                }
            }
            // An empty reply falls through to this exception.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Opens Envelope and Body, writes GET_FREIGHT_WAY with both credentials, then three closes
        /// end it, Body and Envelope; blank credentials are omitted by WriteElement.
        /// </summary>
        private string GetFreightWayXmlData()
        {
            string s = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter xmlTextWriter = new XmlTextWriter(sw);
                WriteXmlHeader(xmlTextWriter);
                xmlTextWriter.WriteStartElement("GET_FREIGHT_WAY", "http://tempuri.org/");
                // APPKEY carries the secret key and APPSECRET the password field, the same pairing
                // as AppKey and AppSecret in GetSumbitXmlData.
                WriteElement(xmlTextWriter, "APPKEY", Account.AccountSecretKey);
                WriteElement(xmlTextWriter, "APPSECRET", Account.AccountPassword);
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.Flush();
                xmlTextWriter.Close();
                s = sw.ToString();
            }
            return s;
        }
        #endregion

        #region 账号
        /// <summary>
        /// 获取物流账号字段要求
        /// </summary>
        public override LogisticsClientAccountFields ClientAccountFields
        {
            get
            {
                // VeyifyAccount in turn requires both AccountPassword and AccountSecretKey to be
                // non-blank.
                return (LogisticsClientAccountFields.SecretKey | LogisticsClientAccountFields.SecretKey2);
            }
        }

        /// <summary>
        /// 真实验证账号
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            // Blank credentials throw ArgumentNullException, using the message as the parameter
            // name, before the saved pair is read.
            if (account == null)
            {
                throw (new ArgumentNullException("account"));
            }
            if (string.IsNullOrWhiteSpace(account.AccountPassword))
            {
                throw (new ArgumentNullException("授权码不能为空"));
            }
            if (string.IsNullOrWhiteSpace(account.AccountSecretKey))
            {
                throw (new ArgumentNullException("授权秘钥不能为空"));
            }
            try
            {
                // No server call is made: the account is compared with the pair saved by
                // LogisticsClientHelper for this company, index 0 the password and index 1 the
                // secret key.
                string[] s = LogisticsClientHelper.Read(JSON.GTA.Logistics.LogisticsCompany.Expresssns);
                if (s != null)
                {
                    // A match copies the saved pair onto Account; a different pair is copied onto
                    // Account and saved over the old one, so both branches return true.
                    if (string.Compare(account.AccountPassword, s[0]) == 0 && string.Compare(account.AccountSecretKey, s[1]) == 0)
                    {
                        this.Account.AccountPassword = s[0];
                        this.Account.AccountSecretKey = s[1];
                        return true;
                    }
                    else
                    {
                        this.Account.AccountPassword = account.AccountPassword;
                        this.Account.AccountSecretKey = account.AccountSecretKey;
                        LogisticsClientHelper.Save(JSON.GTA.Logistics.LogisticsCompany.Expresssns, new string[] { account.AccountPassword, account.AccountSecretKey });
                        return true;
                    }
                }
            }
            catch
            {
            }
            // False results only when no saved pair exists or a step inside the try threw.
            return false;
        }
        #endregion

        #region 下物流订单
        /// <summary>
        /// 创建提交需要的参数
        /// </summary>
        /// <returns></returns>
        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new ExpresssnsSubmitParameter();
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<ExpresssnsSubmitParameter>(jsonStr);
        }

        /// <summary>
        /// 提交订单
        /// </summary>
        /// <param name="logisticsOrder">订单</param>
        /// <returns></returns>
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            // Builds an empty SOAP envelope and a separate InsertWaybillService document, escapes
            // the inner document's angle brackets and splices it in after the xml tag, so the
            // service receives it as text content.
            string message = string.Empty;
            try
            {
                string data1 = GetSumbitXmlData();
                string data = GetSumbitXmlData(logisticsOrder);
                data = data.Replace("<", "&lt;");
                data = data.Replace(">", "&gt;");
                // IndexOf plus 5 points just past the five-character opening tag, e.g. a tag found
                // at 120 puts the insert at 125.
                data = data1.Insert(data1.IndexOf("<xml>") + 5, data);
                using (WebClient webClient = new WebClient())
                {
                    string s = string.Empty;
                    webClient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    webClient.Headers["SOAPAction"] = "http://tempuri.org/INSERT_WAYBILL";
                    s = Encoding.UTF8.GetString(webClient.UploadData(ServerUrl, "POST", Encoding.UTF8.GetBytes(data)));
                    if (!string.IsNullOrWhiteSpace(s))
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(s);
                        var ns = new XmlNamespaceManager(doc.NameTable);
                        ns.AddNamespace("soap", "http://schemas.xmlsoap.org/soap/envelope/");
                        ns.AddNamespace("a", "http://tempuri.org/");
                        // ss sits two first-child steps below the response element; its last child
                        // is expected to hold ServiceNumber.
                        var ss = doc.SelectSingleNode("/soap:Envelope/soap:Body/a:INSERT_WAYBILLResponse", ns).FirstChild.FirstChild;
                        // Success is recognised only by this exact Result text.
                        if (doc.GetElementInnerText("Result") == "创建订单成功")
                        {
                            var doc1 = ss.LastChild.SelectSingleNode("ServiceNumber").InnerText;
                            // A blank ServiceNumber falls back to the order Number; every other
                            // field of the result is empty or zero.
                            return new LogisticsSubmitReslut(string.IsNullOrWhiteSpace(doc1) ? logisticsOrder.Number : doc1, "", LogisticsCompany.None, 0, 0, "", "", "");
                        }
                        message = doc.SelectSingleNode("InsertWaybillService").InnerText;
                    }
                    else
                    {
                        message = "提交失败，没有返回结果";
                    }
                }
            }
            catch (Exception ex)
            {
                message = ex.Message;
            }
            // Each non-success path ends here, with the server text, the no-reply text or the
            // caught exception's message.
            throw new NotImplementedException(message);
        }

        /// <summary>
        /// Writes the outer envelope with an xml element inside INSERT_WAYBILL; the three closes
        /// after it end INSERT_WAYBILL, Body and Envelope.
        /// </summary>
        private string GetSumbitXmlData()
        {
            string s = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter xmlTextWriter = new XmlTextWriter(sw);
                WriteXmlHeader(xmlTextWriter);
                xmlTextWriter.WriteStartElement("INSERT_WAYBILL", "http://tempuri.org/");
                xmlTextWriter.WriteStartElement("xml");
                // WriteFullEndElement forces a separate opening and closing tag instead of a
                // self-closing one, which Sumbit relies on to find the opening xml tag.
                xmlTextWriter.WriteFullEndElement();
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndElement();
                s = sw.ToString();
            }
            return s;
        }

        /// <summary>
        /// Writes the waybill as a standalone document: credentials under AuthToKen, order and
        /// parameter fields under WaybillInfo, and one CustomsInfo per product. Unlike
        /// WriteElement, WriteElementString writes blank or null values as empty elements.
        /// </summary>
        private string GetSumbitXmlData(LogisticsOrder order)
        {
            // Parameters of another type become null here, and the first field access throws,
            // which Sumbit catches and reports.
            ExpresssnsSubmitParameter submitParan = (order.SubmitParameters as ExpresssnsSubmitParameter);
            string s = string.Empty;
            using (StringWriter sw = new StringWriter())
            {
                XmlTextWriter xmlTextWriter = new XmlTextWriter(sw);
                xmlTextWriter.WriteStartElement("InsertWaybillService");
                xmlTextWriter.WriteStartElement("AuthToKen");
                xmlTextWriter.WriteElementString("AppKey", Account.AccountSecretKey);
                xmlTextWriter.WriteElementString("AppSecret", Account.AccountPassword);
                xmlTextWriter.WriteElementString("ToKenCategory", "1");
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteStartElement("WaybillInfo");
                xmlTextWriter.WriteElementString("WaybillNumber", order.Number);
                xmlTextWriter.WriteElementString("ServiceNumber", submitParan.ServiceNumber);//服务 单号
                // Numbers and booleans use plain ToString, so booleans appear as True or False.
                xmlTextWriter.WriteElementString("Weight", submitParan.Weight.ToString());//材料重量
                xmlTextWriter.WriteElementString("Long", submitParan.Long.ToString());//长
                xmlTextWriter.WriteElementString("Wide", submitParan.Wide.ToString());//宽
                xmlTextWriter.WriteElementString("High", submitParan.High.ToString());//高
                xmlTextWriter.WriteElementString("FreightWayId", order.LogisticsWay);//物流渠道
                xmlTextWriter.WriteElementString("PackageType", submitParan.PackageType.ToString());//发货类型
                xmlTextWriter.WriteElementString("IsReject", submitParan.IsReject.ToString());//是否退回
                xmlTextWriter.WriteElementString("SystemStatus", submitParan.SystemStatus.ToString());//订单状态
                xmlTextWriter.WriteElementString("BuyerFullName", order.Name);
                xmlTextWriter.WriteElementString("BuyerCompany", submitParan.BuyerCompany);
                xmlTextWriter.WriteElementString("BuyerCountryId", order.Country);//国家
                xmlTextWriter.WriteElementString("BuyerState", order.Province);
                xmlTextWriter.WriteElementString("BuyerCity", order.City);
                xmlTextWriter.WriteElementString("BuyerZip", order.Postcode);
                xmlTextWriter.WriteElementString("BuyerAddress", order.Street1);
                xmlTextWriter.WriteElementString("BuyerPhone", order.Tel);
                xmlTextWriter.WriteElementString("BuyerMobile", order.Mobile);
                xmlTextWriter.WriteElementString("BuyerId", submitParan.BuyerId);
                xmlTextWriter.WriteElementString("IsInsure", submitParan.IsInsure.ToString());
                xmlTextWriter.WriteElementString("FreightWayInsureId", submitParan.FreightWayInsureId);
                xmlTextWriter.WriteElementString("InsureValues", submitParan.InsureValues.ToString());
                xmlTextWriter.WriteStartElement("CustomsInfoList");
                // A null ProductList throws here and is reported through Sumbit's catch.
                foreach (var product in order.ProductList)
                {
                    xmlTextWriter.WriteStartElement("CustomsInfo");
                    xmlTextWriter.WriteElementString("CommodityName", product.Subject);
                    xmlTextWriter.WriteElementString("Quantity", product.Quantity.ToString());
                    xmlTextWriter.WriteElementString("Unit", null);
                    xmlTextWriter.WriteElementString("UnitPrice", product.UnitPrice.ToString());
                    xmlTextWriter.WriteElementString("ItemInfo", null);
                    xmlTextWriter.WriteElementString("CustomsNumber", "");
                    xmlTextWriter.WriteElementString("CustomsNotes", product.Remark);
                    xmlTextWriter.WriteElementString("ItemInfo", product.DeclareValue.ToString());
                    xmlTextWriter.WriteElementString("SKU", product.SkuCode);
                    xmlTextWriter.WriteEndElement();

                }
                xmlTextWriter.WriteEndElement();
                // These two closes end WaybillInfo and InsertWaybillService; CustomsInfoList was
                // closed just above.
                xmlTextWriter.WriteEndElement();
                xmlTextWriter.Flush();
                xmlTextWriter.Close();
                s = sw.ToString();
            }
            return s;
        }
        #endregion

        /// <summary>
        /// Leaves Envelope and Body open for the caller, who writes the operation element and then
        /// closes all of them.
        /// </summary>
        private void WriteXmlHeader(XmlTextWriter xmlTextWriter)
        {
            xmlTextWriter.WriteStartElement("s", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
            xmlTextWriter.WriteStartElement("s", "Body", null);
            // The xsi and xsd prefixes are declared as attributes on the Body element.
            xmlTextWriter.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
            xmlTextWriter.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
        }

        /// <summary>
        /// Drops blank values, so a missing credential is absent from the GET_FREIGHT_WAY request
        /// rather than sent empty.
        /// </summary>
        private void WriteElement(XmlWriter writer, string name, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }

    }
}
