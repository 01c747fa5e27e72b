/*
 * Lets the user review orders and submit them one at a time or all together. The constructor wraps
 * each incoming order and pre-fills the sender from the shop's default address. Once the window
 * loads, it fetches countries and channels on a worker thread. The callback then matches each
 * receiver's country, rebinds, and maps channels from the old shipping ways. Submit validates an
 * order, posts it through Post and writes the returned barcode back onto the source order. Post
 * builds a flat XML request and turns any non-zero status into an exception, which Submit records
 * on the order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.Zalroria
{
    /// <summary>
    /// 提交到Zalroria：窗口加载后取渠道(get_channel.asp)与国家(get_country.asp)，逐单提交(api_order.asp)
    /// </summary>
    public partial class CreateOrder : BaseWindow
    {
        public CreateOrder(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            InitializeComponent();
            ShopType = type;
            // Each wrapper keeps its source order, and a successful submit writes the result to
            // Source.NewLogistics.
            Orders = new ObservableCollection<ZalroriaOrders>(datas.Select(d => new ZalroriaOrders(d)));
            Sender = new SendAddressInfo();
            // When the shop has no default address, the sender fields stay unset.
            var address = BLL.AddresserBLL.EnsureInstance().GetShopDefaultAddress(AppContext.CurrentShop);
            if (address != null)
            {
                Sender.SendContact = address.Name;
                Sender.SendProvince = address.Province;
                Sender.SendCity = address.City;
                Sender.SendAddress = address.Address;
                Sender.SendPostCode = address.Zip;
                Sender.SendTel = address.Tel;
                Sender.SendMobile = address.Mobile;
            }
            DataContext = this;
            // Loading runs off the UI thread once the window is shown. Channels and Countrys stay
            // null until LoadCallback runs, which is why MappingWays_Click checks Channels first.
            Loaded += (s, e) => ThreadProxy.Execute<object>(LoadChannels, LoadCallback);
        }

        public ShopType ShopType { get; private set; }
        public ObservableCollection<ZalroriaOrders> Orders { get; private set; }
        public SendAddressInfo Sender { get; private set; }
        public List<MyTypes> Channels { get; private set; }
        public List<Country> Countrys { get; private set; }
        public List<MyTypes> OTypes { get { return ZalroriaOrders.OTypes; } }
        public List<MyTypes> TypeNos { get { return ZalroriaOrders.TypeNos; } }

        internal static bool ShowDialog(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // A null dialog result counts as false. Called from another thread, the method
            // re-invokes itself on the dispatcher so the window is created on the UI thread.
            if (Application.Current.IsUIThread()) return new CreateOrder(datas, type).ShowDialog() == true;
            return (bool)Application.Current.Dispatcher.Invoke(new Func<ReadOnlyCollection<LogisticsOrder2>, ShopType, bool>(ShowDialog), datas, type);
        }

        private object LoadChannels()
        {
            // A failed or cancelled login returns null, and LoadCallback then closes the window
            // with false.
            if (!Helper.ValidationLogin()) return null;
            // Only the first stored value is used as the API key, while the country lookup
            // receives the whole account array.
            string key = Helper.CusIdAndToken()[0];
            Countrys = new Country().GetCountrysByJson(Helper.CusIdAndToken());
            Channels = GetChannels(key);
            return Channels;
        }

        private void LoadCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError || obj.Result == null)
            {
                if (obj.HasError) MessageBoxHelper.ShowMessage(obj.Error.Message);
                if (this.IsOpen()) DialogResult = false;
                return;
            }
            foreach (var order in Orders)
            {
                var code = order.Source.Receiver.Country == null ? null : order.Source.Receiver.Country.Code;
                // The code match ignores case, so "us" finds "US". A receiver with no country or
                // an unknown code gets null.
                order.RecipientCountry = Countrys.FirstOrDefault(c => string.Equals(c.Code, code, StringComparison.OrdinalIgnoreCase));
            }
            // Channels and Countrys raise no change notification, so clearing and restoring
            // DataContext forces every binding to read them again.
            DataContext = null;
            DataContext = this;
            // Applies the saved shipping-way mapping as soon as the channels are available.
            MappingWays_Click(null, null);
        }

        /// <summary>
        /// 渠道：root的第二个子节点是状态，其后每个节点一个渠道(文本为名称，zx_type为代码)
        /// </summary>
        public static List<MyTypes> GetChannels(string key)
        {
            var doc = Post(Helper.GetChannelUrl, new[] { "api_key", key });
            var nodes = doc.SelectSingleNode("root").ChildNodes;
            var result = new List<MyTypes>();
            // Indices 0 and 1 are skipped, so a root with five child nodes yields three channels,
            // each keyed by its zx_type attribute.
            for (int i = 2; i < nodes.Count; i++)
            {
                result.Add(new MyTypes(nodes[i].GetAttributeValue("zx_type"), nodes[i].InnerText));
            }
            return result;
        }

        /// <summary>
        /// 提交一个订单，成功时把单号写回原订单
        /// </summary>
        public static bool Submit(string key, ZalroriaOrders order, SendAddressInfo sender)
        {
            // An order that is already submitted counts as a success without a second request, so
            // repeating a batch only sends the pending orders.
            if (order.IsSubmitted) return true;
            string error = order.Error;
            // The order's own error takes priority. The sender is checked only when the order has
            // no error, and the first message found is stored on the order.
            if (string.IsNullOrWhiteSpace(error)) error = sender.Error;
            if (!string.IsNullOrWhiteSpace(error))
            {
                order.ErrorMessage = error;
                return false;
            }
            try
            {
                // Arguments alternate name and value. The phone falls back to the mobile number
                // when tel is blank, and prices use two decimals, so 12.5 becomes "12.50".
                // RecipientCountry, ZxType, OType and TypeNo are dereferenced here; if any is
                // unset the call throws and the message lands on the order.
                var doc = Post(Helper.SbPost, "api_key", key, "zx_type", order.ZxType.Key, "guid", order.Guid, "otype", order.OType.Key,
                    "from", sender.SendContact, "sender_addres", sender.SendAddress, "sender_province", sender.SendProvince, "sender_city", sender.SendCity,
                    "sender_phone", string.IsNullOrWhiteSpace(sender.SendTel) ? sender.SendMobile : sender.SendTel, "sender_postcode", sender.SendPostCode,
                    "to", order.To, "recipient_addres", order.RecippientAddres, "recipient_country", order.RecipientCountry.EnName,
                    "recipient_province", order.RecipientProvince, "recipient_city", order.RecipientCity, "recipient_postcode", order.RecipientPostCode,
                    "recipient_phone", order.RecipientPhone, "content", order.Content, "content_cn", order.Content_cn, "type_no", order.TypeNo.Key,
                    "weight", order.Weight.ToString(), "num", order.Num.ToString(), "single_price", order.SinglePrice.ToString("0.00"),
                    "from_country", order.FromCountry, "user_desc", order.UserDese, "trade_amount", order.TradeAmount.ToString("0.00"));
                string barcode = doc.GetElementInnerText("barcode");
                // The carrier name passed on is ZxType.Value, the channel's text, together with
                // the trade amount and the weight.
                order.Source.NewLogistics = new LogisticsResult2(barcode, order.ZxType.Value, order.TradeAmount, order.Weight);
                order.ErrorMessage = string.Empty;
                order.IsSubmitted = true;
                return true;
            }
            catch (Exception ex)
            {
                order.ErrorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// POST一个XML(root下逐个name/value元素)，应答status不为0时抛出其error_message
        /// </summary>
        private static XmlDocument Post(string uri, params string[] nameValues)
        {
            string request;
            using (var stream = new MemoryStream())
            {
                // UTF8Encoding(false) writes no byte order mark, so the decoded request starts
                // with the XML declaration and not an invisible BOM character.
                using (var writer = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
                {
                    writer.WriteStartElement("root");
                    // nameValues must have an even length, with each name followed by its value. A
                    // null value becomes an empty element.
                    for (int i = 0; i < nameValues.Length; i += 2)
                    {
                        writer.WriteElementString(nameValues[i], nameValues[i + 1] ?? string.Empty);
                    }
                    writer.WriteEndElement();
                }
                request = Encoding.UTF8.GetString(stream.ToArray());
            }
            string response;
            using (var client = new WebClient())
            {
                try
                {
                    response = Encoding.UTF8.GetString(client.UploadData(uri, "POST", Encoding.UTF8.GetBytes(request)));
                }
                catch (WebException)
                {
                    // Any transport failure surfaces as NotFoundServiceException; the WebException
                    // itself is not passed on.
                    throw new NotFoundServiceException();
                }
            }
            // With no resolver, external resources named in the response are not fetched.
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(response);
            // Any status text other than "0" throws with the server's error_message. Malformed XML
            // throws earlier, from LoadXml.
            if (doc.GetElementInnerText("status") != "0")
            {
                throw new Exception(doc.GetElementInnerText("error_message"));
            }
            return doc;
        }

        private void SubmitAll(ZalroriaOrders[] orders)
        {
            if (!Helper.ValidationLogin() || !MessageBoxHelper.Confirm(Confirms.SubmitAllItems)) return;
            string key = Helper.CusIdAndToken()[0];
            // Aggregate combines results with | rather than ||, so Submit runs for every order
            // even after a success. The result is true if any order succeeded.
            ThreadProxy.Execute<bool>(() => orders.Aggregate(false, (r, o) => Submit(key, o, Sender) | r), obj =>
            {
                if (obj.HasError) { MessageBoxHelper.ShowMessage(obj.Error.Message); return; }
                // The dialog closes with true only when every order in the window is submitted,
                // not just this batch. Partial success leaves it open, with messages on the failed
                // orders.
                if (Orders.All(o => o.IsSubmitted)) DialogResult = true;
            });
        }

        private void SubmitSingle_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds its order, and a single submit reuses the batch path with a
            // one-element array.
            SubmitAll(new[] { (ZalroriaOrders)((Button)sender).Tag });
        }

        private void SubmitAll_Click(object sender, RoutedEventArgs e)
        {
            SubmitAll(Orders.ToArray());
        }

        private void RemoveSingle_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(Confirms.RemoveCurrentItem))
            {
                Orders.Remove((ZalroriaOrders)((Button)sender).Tag);
                // Removing the last order ends the dialog with true.
                if (Orders.Count == 0) DialogResult = true;
            }
        }

        private void ResetSingle_Click(object sender, RoutedEventArgs e)
        {
            ((ZalroriaOrders)((Button)sender).Tag).reset();
        }

        private void SetAccount_Click(object sender, RoutedEventArgs e)
        {
            LoginWindow.ShowWindow();
        }

        private void MappingWays_Click(object sender, RoutedEventArgs e)
        {
            // Channels stays null until loading finishes, so an earlier click does nothing.
            if (Channels == null) return;
            // Sends the distinct old shipping ways and the channel names to the shared mapping
            // helper. A null result leaves every order unchanged.
            var result = new LogisticsHelper().Mapping(ShopType, LogisticsCompany.Zalroria, Orders.Select(o => o.Source.OldLogistics.ShippingWay).Distinct().ToArray(), Channels.Select(c => c.Value).ToArray(), true);
            if (result == null) return;
            foreach (var order in Orders)
            {
                string name;
                // An order whose old way has no mapping keeps its current channel. A mapped name
                // that matches no channel sets ZxType to null.
                if (result.TryGetValue(order.Source.OldLogistics.ShippingWay, out name))
                {
                    order.ZxType = Channels.FirstOrDefault(c => c.Value == name);
                }
            }
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
