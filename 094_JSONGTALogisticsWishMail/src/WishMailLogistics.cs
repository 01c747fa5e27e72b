/*
 * Hands orders to the carrier. CreateOrders opens the CreateOrder window, whose rows call Submit;
 * Submit posts one XML order built by GetPostData and reads the status and barcode from the reply.
 * Labels are either printed through the PrintLabels window or downloaded as a PDF by tracking
 * number. Tracking lookup is not offered, because the tracking number comes back with the order.
 */
namespace JSON.GTA.Logistics.WishMail
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Xml;

    /// <summary>
    /// Wish邮(WishPost v2)：提交订单(CreateOrder窗口，create_order返回跟踪号)、打印标签(generate_label返回PDF地址)
    /// </summary>
    public class WishMailLogistics : ILogistics2, ILogistics5, IDisposable
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.WishMail; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Any short-circuits, so when no order has a receiver with a country the window is not
            // opened and false is returned.
            return datas.Any(d => d.Receiver != null && d.Receiver.Country != null) && CreateOrder.ShowDialog(datas, type);
        }

        /// <summary>
        /// 跟踪号在提交时已经返回，没有单独的查询
        /// </summary>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            throw new NotSupportedException();
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            return Helper.ValidationLogin() && new PrintLabels(packageList.Select(p => p.TrackingNumber).ToArray()).ShowDialog() == true;
        }

        /// <summary>
        /// 英语、10*10的标签
        /// </summary>
        public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
        {
            using (var client = new WebClient())
            {
                // Downloads the label synchronously for one tracking number; a network or HTTP
                // error surfaces to the caller as a WebException.
                return client.DownloadData(Helper.GetPintPdfUrl("1", "2", new[] { package.TrackNumber }));
            }
        }

        /// <summary>
        /// 提交一个订单(用当前选中帐号的access_token)，成功时跟踪号写入Source.NewLogistics
        /// </summary>
        public static bool Submit(WishMailOrder order, SendAddressInfo sender)
        {
            // Collects the order's own validation text and each product's, drops blank ones and
            // joins the rest with new lines. An order with two faulty products and no other
            // problem yields two lines.
            var error = string.Join(Environment.NewLine, new[] { order.Error }.Concat(order.ProductList.Select(p => p.Error)).Where(e => !string.IsNullOrWhiteSpace(e)));
            // A missing sender is checked only when validation has passed, since GetPostData reads
            // the sender fields directly.
            if (error.Length == 0 && sender == null) error = "发货地址不能为空";
            if (error.Length == 0)
            {
                try
                {
                    using (var client = new WebClient())
                    {
                        client.Headers.Add("Content-Type", "text/xml;charset=utf-8; Charset=UTF-8");
                        var response = Encoding.UTF8.GetString(client.UploadData(Helper.getPostUri, "POST", Encoding.UTF8.GetBytes(GetPostData(order, sender))));
                        // Logging the raw reply before parsing keeps it even when the XML that
                        // follows fails to load.
                        Helper.LoggerInfo("create_order", order.Guid, response);
                        // A null XmlResolver stops the parser from fetching external resources
                        // referenced by the reply.
                        var doc = new XmlDocument { XmlResolver = null };
                        doc.LoadXml(response);
                        if (doc.GetElementInnerText("status") == "0")
                        {
                            // The declared value is unit price times quantity; for example, 2.5
                            // and 4 give 10. The barcode element becomes the tracking number.
                            order.Source.NewLogistics = new LogisticsResult2(doc.GetElementInnerText("barcode"), order.Otype.Name, order.Single_price * order.Num, order.Weight, order.Guid);
                            order.IsSubmitted = true;
                        }
                        else
                        {
                            error = "status:" + doc.GetElementInnerText("status") + "\r\nerror_message:" + doc.GetElementInnerText("error_message");
                        }
                    }
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
            }
            // ErrorMessage is always overwritten, with an empty string after a success.
            order.ErrorMessage = error;
            return order.IsSubmitted;
        }

        private static string GetPostData(WishMailOrder order, SendAddressInfo sender)
        {
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder))
            {
                writer.WriteStartElement("orders");
                // First throws when no account is selected; the catch in Submit turns that into
                // the error message.
                Write(writer, "access_token", Helper.GetAccounts().First(a => a.IsSelected).AccessToken);
                Write(writer, "mark", order.Mark);
                Write(writer, "bid", order.Bid);
                writer.WriteStartElement("order");
                Write(writer, "guid", order.Guid);
                Write(writer, "online_guid", order.OnlineGuid);
                Write(writer, "otype", order.Otype.Value);
                Write(writer, "from", sender.SendContact);
                Write(writer, "sender_province", sender.SendProvince);
                Write(writer, "sender_city", sender.SendCity);
                Write(writer, "sender_addres", sender.SendAddress);
                Write(writer, "sender_zipcode", sender.SendPostCode);
                // Mobile is used unless it is null. An empty mobile is not replaced by the
                // telephone number and is then skipped by Write.
                Write(writer, "sender_phone", sender.SendMobile ?? sender.SendTel);
                Write(writer, "to", order.To);
                Write(writer, "recipient_country", order.Recipient_country);
                Write(writer, "recipient_country_short", order.CountryCode);
                Write(writer, "recipient_province", order.Recipient_province);
                Write(writer, "recipient_city", order.Recipient_city);
                Write(writer, "recipient_addres", order.Recipient_address);
                Write(writer, "recipient_postcode", order.Recipient_postcode);
                Write(writer, "recipient_phone", order.Recipient_phone);
                Write(writer, "content", order.Content);
                Write(writer, "content_cn", order.ContentCN);
                // The null-conditional reads leave the element out when no type, sensitivity or
                // warehouse is chosen.
                Write(writer, "type_no", order.Type_no?.Value);
                Write(writer, "type_sensitivity", order.Type_sensitivity?.Value);
                Write(writer, "weight", order.Weight.ToString());
                Write(writer, "num", order.Num.ToString());
                Write(writer, "single_price", order.Single_price.ToString());
                Write(writer, "from_country", order.From_country);
                Write(writer, "user_desc", order.User_desc);
                Write(writer, "trande_no", order.Trande_no);
                Write(writer, "trade_amount", order.Trade_amount.ToString());
                Write(writer, "product_hs_code", order.Product_hs_code);
                Write(writer, "product_url", order.ProductUrl);
                Write(writer, "remark", order.Remark);
                Write(writer, "warehouse_code", order.Warehouser_code?.Value);
                Write(writer, "doorpickup", order.Doorpickup.Key.ToString());
                Write(writer, "pickup_service", order.PickupService.Key);
                Write(writer, "electrification", order.Electrification.Key.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return builder.ToString();
        }

        /// <summary>
        /// 空值不写
        /// </summary>
        private static void Write(XmlWriter writer, string name, string value)
        {
            // Null, empty or whitespace values produce no element at all rather than an empty one.
            if (!string.IsNullOrWhiteSpace(value))
            {
                writer.WriteElementString(name, value);
            }
        }

        /// <summary>
        /// Nothing to release: each WebClient is disposed inside the method that creates it.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
