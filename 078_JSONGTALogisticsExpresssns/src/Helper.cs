/*
 * Keeps the carrier account (a key and a secret) and sends requests to its SOAP order service.
 * GetAccount reads the stored pair, and ValidationLogin falls back to the login window when no
 * valid pair exists. Callers pass the returned array to GetFreightWays and Submit, which use index
 * 0 as the key and index 1 as the secret. Each call opens its own client from Create. Submit
 * checks the order, builds the waybill XML by hand, sends it, and writes the carrier's number back
 * onto the source order.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml;
using JSON.GTA.Logistics.Expresssns.ExpresssnsService;

namespace JSON.GTA.Logistics.Expresssns
{
    /// <summary>
    /// 快递速递(Expresssns)的账号(AppKey、AppSecret，保存在 Logistics/Config/Expresssns.config)与 OrderOnlineService.asmx 的调用
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// 服务地址：appSettings ExpresssnsServiceUri，否则为物流公司的地址
        /// </summary>
        public static readonly string ServiceUri = ConfigurationManager.AppSettings["ExpresssnsServiceUri"] ?? "http://api.aprche.net/OrderOnlineService.asmx";

        /// <summary>
        /// Returns the stored entries only when there are exactly two and neither is blank. A blank
        /// secret, one entry, or three entries all give null, and callers treat null as not logged
        /// in.
        /// </summary>
        public static string[] GetAccount()
        {
            var account = LogisticsClientHelper.Read(LogisticsCompany.Expresssns);
            return account != null && account.Length == 2 && account.All(a => !string.IsNullOrWhiteSpace(a)) ? account : null;
        }

        /// <summary>
        /// The || short-circuits, so the window opens only when no valid account is stored. The
        /// result is true when an account already exists or the user confirms the dialog.
        /// </summary>
        public static bool ValidationLogin()
        {
            return GetAccount() != null || LoginWindow.ShowWindow();
        }

        /// <summary>
        /// Every request gets a new client, which callers dispose with using.
        /// MaxReceivedMessageSize is raised to int.MaxValue so replies larger than
        /// BasicHttpBinding's default limit of 65536 bytes are accepted.
        /// </summary>
        public static OrderOnlineServiceSoapClient Create()
        {
            return new OrderOnlineServiceSoapClient(new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new EndpointAddress(ServiceUri));
        }

        /// <summary>
        /// 物流渠道(FreightWayId 与中文名)
        /// </summary>
        public static MyTypes[] GetFreightWays(string[] account)
        {
            using (var client = Create())
            {
                // The token category "1" matches the ToKenCategory element that Submit writes.
                var node = client.Load_Freight_Channels(account[0], account[1], "1");
                var ways = node.SelectNodes(".//FreightWay").Cast<XmlNode>()
                    .Select(n => new MyTypes { Value = n.SelectSingleNode("FreightWayId").InnerText, Name = n.SelectSingleNode("FreightWayName_CN").InnerText }).ToArray();
                // An empty channel list is treated as a failure. The exception carries the reply's
                // Error text when the reply has one, and the NotSupport resource when it does not.
                if (ways.Length == 0)
                {
                    var error = node.SelectSingleNode(".//Error");
                    throw new UnlicensedException(error == null ? Properties.Resources.NotSupport : error.InnerText);
                }
                return ways;
            }
        }

        /// <summary>
        /// 校验并提交一个运单(INSERT_WAYBILL)，成功时把服务单号写回原订单
        /// </summary>
        public static bool Submit(string[] account, ExpresssnsOrder order)
        {
            // An order that is already submitted returns true without being sent again.
            if (order.IsSubmitted)
                return true;
            // Error is the order's own check. When it is non-empty, it becomes ErrorMessage and
            // the method returns before any network call.
            var error = order.Error;
            if (!string.IsNullOrWhiteSpace(error))
            {
                order.ErrorMessage = error;
                return false;
            }
            var text = new StringWriter();
            // The writer escapes the values. Leaving out the declaration makes the sent string
            // start at the InsertWaybillService root. Disposing the writer at the end of this
            // block flushes it into text, which must happen before text.ToString() is read below.
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("InsertWaybillService");
                writer.WriteStartElement("AuthToKen");
                writer.WriteElementString("AppKey", account[0]);
                writer.WriteElementString("AppSecret", account[1]);
                writer.WriteElementString("ToKenCategory", "1");
                writer.WriteEndElement();
                writer.WriteStartElement("WaybillInfo");
                writer.WriteElementString("WaybillNumber", order.WaybillNumber);
                writer.WriteElementString("Weight", order.Weight.ToString());
                writer.WriteElementString("FreightWayId", order.FreightWay.Value);
                writer.WriteElementString("PackageType", order.PackageType.ToString());
                writer.WriteElementString("IsReject", order.IsReject ? "1" : "0");
                // The enum is sent as its numeric code, not as its name. IsInsure below is sent
                // the same way.
                writer.WriteElementString("SystemStatus", ((int)order.SystemStatus).ToString());
                writer.WriteElementString("BuyerFullName", order.BuyerFullName);
                writer.WriteElementString("BuyerCountryId", order.BuyerCountryId);
                writer.WriteElementString("BuyerState", order.BuyerState);
                writer.WriteElementString("BuyerCity", order.BuyerCity);
                writer.WriteElementString("BuyerZip", order.BuyerZip);
                writer.WriteElementString("BuyerAddress", order.BuyerAddress);
                writer.WriteElementString("BuyerPhone", order.BuyerPhone);
                writer.WriteElementString("IsInsure", ((int)order.IsInsure).ToString());
                // Each product becomes one CustomsInfo element. An order with no products still
                // sends an empty CustomsInfoList.
                writer.WriteStartElement("CustomsInfoList");
                foreach (var product in order.ContainProduct)
                {
                    writer.WriteStartElement("CustomsInfo");
                    writer.WriteElementString("CommodityName", product.Name);
                    writer.WriteElementString("Quantity", product.Quantity.ToString());
                    writer.WriteElementString("UnitPrice", product.UnitPrice.ToString());
                    writer.WriteElementString("SKU", product.Sku);
                    writer.WriteEndElement();
                }
                // These three calls close CustomsInfoList, WaybillInfo and the root, in that
                // order.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            try
            {
                XmlNode result;
                using (var client = Create())
                {
                    result = client.INSERT_WAYBILL(text.ToString());
                }
                var status = result.SelectSingleNode(".//Result");
                // Success requires the Result text to equal the fixed success string exactly. In
                // every other case, the whole reply text becomes the order's error message.
                if (status == null || status.InnerText != "创建订单成功")
                {
                    order.ErrorMessage = result.InnerText;
                    return false;
                }
                var number = result.SelectSingleNode(".//ServiceNumber");
                // The tracking number is ServiceNumber when it is present and not blank, otherwise
                // the order's own WaybillNumber. The value is the sum of UnitPrice × Quantity; for
                // example, products at 3 × 2.5 and 1 × 4 give 11.5.
                order.Source.NewLogistics = new LogisticsResult2(number == null || string.IsNullOrWhiteSpace(number.InnerText) ? order.WaybillNumber : number.InnerText,
                    order.FreightWay.Name, order.ContainProduct.Sum(p => p.UnitPrice * p.Quantity), order.Weight, order.WaybillNumber);
                order.ErrorMessage = null;
                // Setting IsSubmitted makes the next Submit call return true straight away.
                order.IsSubmitted = true;
                return true;
            }
            catch (CommunicationException)
            {
                // Transport and fault errors become the NotFoundServiceException message, and the
                // method returns false. Other exception types reach the caller.
                order.ErrorMessage = new NotFoundServiceException().Message;
                return false;
            }
        }
    }
}
