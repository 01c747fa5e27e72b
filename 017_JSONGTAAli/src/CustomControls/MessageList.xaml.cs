/*
 * Shows the message history for one order or buyer in a flow document, with the load running on a
 * background thread. The Value property decides the target: an order, a buyer, an order id or a
 * buyer login id. Either Value or CurrentShop changing triggers RefreshDatas, which defers while
 * the control is hidden. Otherwise it starts a background query tagged with a version number, so
 * only the newest callback renders. The static builders turn each message into a section with the
 * sender header, content, a clickable order link and an optional image.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// MessageList.xaml 的交互逻辑
    /// </summary>
    public partial class MessageList : UserControl
    {
        public MessageList()
        {
            InitializeComponent();
            // Until a Value and a shop arrive, the document holds this red placeholder;
            // RefreshDatas clears it on its first visible run.
            DisplayMessage(Lang.InvalidParameter);

            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(MessageList_IsVisibleChanged);
        }

        private void MessageList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Catches up on a refresh that RefreshDatas skipped while the control was hidden.
            if (this.IsVisible && IsHasRefreshDatas)
            {
                this.RefreshDatas();
            }
        }

        /// <summary>
        /// Value Dependency Property
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(MessageList),
                new PropertyMetadata((object)null,
                    new PropertyChangedCallback(OnValueChanged)));

        /// <summary>
        /// Gets or sets the Value property: an order, a buyer, an order id or a buyer login id.
        /// </summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Handles changes to the Value property.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MessageList)d).OnValueChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Only one of the four is non-null after a Value change, except that _orderId or _buyerId
        /// is then filled from the order or buyer object.
        /// </summary>
        private AliOrder _order;
        private BuyerPersonInfo _buyer;
        private long? _orderId;
        private string _buyerId;

        /// <summary>
        /// Increased before each background load and sent as the callback tag, so results of
        /// superseded loads can be recognised and dropped.
        /// </summary>
        private long CurrentVersion;

        /// <summary>
        /// Set when a refresh was requested while hidden; cleared once a visible refresh runs.
        /// </summary>
        private bool IsHasRefreshDatas;

        /// <summary>
        /// Handles changes to the Value property.
        /// </summary>
        private void OnValueChanged(object oldValue, object newValue)
        {
            _order = this.Value as AliOrder;
            _buyer = this.Value as BuyerPersonInfo;
            // The cast only matches a boxed long; a boxed int or other numeric type leaves
            // _orderId null.
            _orderId = this.Value as long?;
            _buyerId = this.Value as string;
            if (_order != null)
            {
                moer.Visibility = Visibility.Visible;
                if (_order.MergeFlag)
                {
                    if (_order.ChildOrders != null)
                    {
                        // A merged order is shown one child at a time; the selector lists the
                        // child ids.
                        orderIds.ItemsSource = _order.ChildOrders.Select(o => o.OrderID).ToArray();
                        // Returning skips the refresh here: the selection change handler sets
                        // _orderId from the chosen child and refreshes.
                        orderIds.SelectedIndex = 0;
                        return;
                    }
                    else
                    {
                        // With no children there is no id, and _buyerId is also null, so
                        // RefreshDatas ends in the invalid parameter message.
                        _orderId = null;
                    }
                }
                else
                {
                    _orderId = _order.OrderID;
                }
            }
            else if (_buyer != null)
            {
                moer.Visibility = Visibility.Visible;
                _buyerId = _buyer.LoginId;
            }
            else
            {
                // Plain ids and login ids, or an unrecognised Value, hide the moer element; the
                // ids set by the casts above are still loaded.
                moer.Visibility = Visibility.Collapsed;
            }
            RefreshDatas();
        }

        public static readonly DependencyProperty CurrentShopProperty =
            DependencyProperty.Register("CurrentShop", typeof(OnlineShop), typeof(MessageList),
                new PropertyMetadata((OnlineShop)null,
                    new PropertyChangedCallback(OnCurrentShopChanged)));

        public OnlineShop CurrentShop
        {
            get { return (OnlineShop)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }

        private static void OnCurrentShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MessageList)d).RefreshDatas();
        }

        private void RefreshDatas()
        {
            // Hidden controls do no work; the visibility handler replays the refresh later.
            if (!this.IsVisible)
            {
                this.IsHasRefreshDatas = true;
                return;
            }

            markRead.Visibility = System.Windows.Visibility.Collapsed;
            this.IsHasRefreshDatas = false;

            // Cleared before the shop check, so with no shop the document stays empty and no load
            // starts.
            document.Blocks.Clear();
            if (this.CurrentShop != null)
            {
                this.CurrentVersion++;
                this.progressBar.IsShow = true;
                if (_orderId != null)
                {
                    // When the loaded order object is at hand, the count update call is given it;
                    // otherwise only the id is queried.
                    var order = GetDispalyOrder();

                    if (order != null)
                    {
                        ThreadProxy.Execute(MessageBLL.EnsureInstance(this.CurrentShop).UpdateOrderMsgCount, order, LoadDatasCallback, this.CurrentVersion);
                    }
                    else
                    {
                        ThreadProxy.Execute(MessageBLL.EnsureInstance(this.CurrentShop).QueryOrderMsgList, _orderId.Value, LoadDatasCallback, this.CurrentVersion);
                    }
                }
                else if (!string.IsNullOrEmpty(_buyerId))
                {
                    // The buyer object is used only if its login id still matches the one being
                    // shown.
                    if (_buyer != null && _buyer.LoginId == _buyerId)
                    {
                        ThreadProxy.Execute(MessageBLL.EnsureInstance(this.CurrentShop).UpdateBuyerMsgCount, _buyer, LoadDatasCallback, this.CurrentVersion);
                    }
                    else
                    {
                        ThreadProxy.Execute(MessageBLL.EnsureInstance(this.CurrentShop).QueryBuyerMsgList, _buyerId, LoadDatasCallback, this.CurrentVersion);
                    }
                }
                else
                {
                    this.DisplayMessage(Lang.InvalidParameter);
                    this.progressBar.IsShow = false;
                }
            }
        }

        /// <summary>
        /// Returns the order object for the current _orderId: the matching child of a merged order,
        /// or the order itself when its id matches. Returns null for a plain id value, or when
        /// _orderId is null, because the lifted comparison with null is false.
        /// </summary>
        private AliOrder GetDispalyOrder()
        {
            AliOrder order = null;
            if (_order != null)
            {
                if (_order.MergeFlag)
                {
                    order = _order.ChildOrders.FirstOrDefault(o => o.OrderID == _orderId);
                }
                else if (_order.OrderID == _orderId)
                {
                    order = _order;
                }
            }
            return order;
        }

        private void LoadDatasCallback(ThreadProxyCallbackResult obj)
        {
            // Example: refreshes with versions 1 and 2 start quickly; the callback tagged 1 sees
            // CurrentVersion 2 and is ignored, leaving the progress bar to the newer load.
            var currentVersion = (long)obj.Tag;
            if (currentVersion == this.CurrentVersion)
            {
                this.progressBar.IsShow = false;
                if (obj.HasError)
                {
                    DisplayMessage(obj.Error.Message);
                }
                else
                {
                    // A null result shows the no-message text through DisplayDatas.
                    var result = obj.Result as AliMessage[];
                    DisplayDatas(result);
                    // The mark-read button appears only when the shown order, or failing that the
                    // buyer, still has unread messages.
                    var order = GetDispalyOrder();
                    if (order != null)
                    {
                        if (order.MsgUnreadCount > 0)
                        {
                            markRead.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                    else if (_buyer != null)
                    {
                        if (_buyer.MsgUnreadCount > 0)
                        {
                            markRead.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
            }
        }

        private void DisplayMessage(string message)
        {
            document.Blocks.Add(CreateErrorMessage(message));
        }

        private static Block CreateErrorMessage(string message)
        {
            // Used for errors, the invalid parameter notice and the no-message text alike.
            return new Paragraph(new Run(message) { Foreground = Brushes.Red });
        }

        private void DisplayDatas(AliMessage[] items)
        {
            if (items != null)
            {
                document.Blocks.AddRange(CreateMessageList(items, this.CurrentShop));
            }
            else
            {
                document.Blocks.AddRange(CreateNoMessage());
            }
        }

        private static IEnumerable<Block> CreateNoMessage()
        {
            return new Block[] { CreateErrorMessage(lang.NoMessage) };
        }

        /// <summary>
        /// Builds one block per message, or a single no-message block for a null or empty array.
        /// Public and static, so it needs no control instance.
        /// </summary>
        public static IEnumerable<Block> CreateMessageList(AliMessage[] items, OnlineShop currentShop)
        {
            if (items != null && items.Length > 0)
            {
                var blocks = new Block[items.Length];
                // With no shop the id is null; string.Compare treats two nulls as equal, so a
                // message with a null sender id then counts as the shop's own.
                var loginId = currentShop == null ? null : currentShop.ShopIdentity;
                for (int i = 0; i < blocks.Length; i++)
                {
                    // The comparison ignores case, so sender ids differing from the shop identity
                    // only in letter case are still treated as the shop's own.
                    blocks[i] = CreateMessageContent(items[i], string.Compare(items[i].SenderLoginId, loginId, true) == 0);
                }
                return blocks;
            }
            else
            {
                return CreateNoMessage();
            }
        }

        public static Block CreateMessageContent(AliMessage item, bool isSelf)
        {
            var document = new Section();
            document.Margin = new Thickness(0);
            document.Padding = new Thickness(0);

            // The header holds sender name, send time and an unread marker; own messages are green
            // and the rest blue.
            var user = new Paragraph();
            user.Margin = new Thickness(0, 10, 0, 0);
            user.Padding = new Thickness(0);
            if (isSelf)
            {
                user.Foreground = new SolidColorBrush(Color.FromRgb(66, 180, 117));
            }
            else
            {
                user.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 255));
            }
            user.Inlines.Add(new Run(item.SenderName));
            // The leading space in the format string separates the time from the name.
            user.Inlines.Add(new Run(item.SendTime.ToString(" yyyy-MM-dd HH:mm:ss")));
            if (!item.IsRead)
            {
                user.Inlines.Add(new Run(" 新") { Foreground = Brushes.Red });
            }

            document.Blocks.Add(user);
            // Content is indented 10 units under the header.
            var msg = new Paragraph(new Run(item.Content)) { Padding = new Thickness(0), Margin = new Thickness(10, 0, 0, 0) };
            switch (item.Type)
            {
                case AliMessateType.Order:
                    // Only order messages with a positive TypeId get the parenthesised, clickable
                    // order link appended.
                    if (item.TypeId > 0)
                    {
                        msg.Inlines.Add(new Run("(") { FontWeight = FontWeights.Bold });
                        msg.Inlines.Add(new Run(lang.MessageAboutOrderTitle) { FontStyle = FontStyles.Italic, FontWeight = FontWeights.Bold });
                        msg.Inlines.Add(GetOrderId(item.TypeId));
                        msg.Inlines.Add(new Run(")") { FontWeight = FontWeights.Bold });
                    }
                    break;
                default:
                    break;
            }
            if (item.HasFile)
            {
                Image img = new Image();
                img.BeginInit();
                img.Height = 200;
                // DecodePixelHeight decodes the bitmap at the 200-unit display height instead of
                // full size, and OnLoad reads the whole image when it loads.
                img.Source = new BitmapImage(new Uri(item.FileUrl)) { DecodePixelHeight = 200, CacheOption = BitmapCacheOption.OnLoad };
                img.HorizontalAlignment = HorizontalAlignment.Left;
                img.EndInit();
                var b = new BlockUIContainer(img) { Margin = new Thickness(0), Padding = new Thickness(0) };
                // A Figure lets the image container sit inline within the message paragraph.
                msg.Inlines.Add(new Figure(b) { Margin = new Thickness(0), Padding = new Thickness(5) });
            }
            document.Blocks.Add(msg);
            return document;
        }

        private static Inline GetOrderId(long orderId)
        {
            var order = new Run(orderId.ToString());
            order.TextDecorations.Add(TextDecorations.Underline);
            order.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 255));
            order.Cursor = System.Windows.Input.Cursors.Hand;
            // The id is kept in Tag so the shared static click handler can build the link from the
            // clicked run.
            order.Tag = orderId;
            order.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(ordder_MouseLeftButtonDown);
            return order;
        }

        private static void ordder_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            WebUtility.OpenUrl(WebUtility.GetHref(HrefFormats.Order, ((Inline)sender).Tag.ToString()));
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            this.RefreshDatas();
        }

        private void Send_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentShop != null)
            {
                // Only order and buyer objects can be messaged; a raw id or login id Value does
                // nothing here.
                if (Value is AliOrder)
                {
                    Views.SendMessage.ShowOrderMessage(CurrentShop, false, Window.GetWindow(this), new AliOrder[] { Value as AliOrder });
                    // Reloads as soon as the send dialog call returns so a newly sent message can
                    // appear.
                    RefreshDatas();
                }
                else if (Value is BuyerPersonInfo)
                {
                    Views.SendMessage.ShowBuyerMessage(CurrentShop, false, Window.GetWindow(this), new BuyerPersonInfo[] { Value as BuyerPersonInfo });
                    RefreshDatas();
                }
            }
        }

        private void MarkRead_Click(object sender, RoutedEventArgs e)
        {
            // The same order-then-buyer priority as the callback decides what gets marked read.
            var order = GetDispalyOrder();
            if (order != null)
            {
                if (MessageBoxHelper.Confirm(Confirms.MarkReadSelectForOrderMsg))
                {
                    this.progressBar.IsShow = true;
                    ThreadProxy.Execute(MessageBLL.EnsureInstance(this.CurrentShop).MarkReadOrderMsg, order, Callback);
                }
            }
            else if (_buyer != null)
            {
                if (MessageBoxHelper.Confirm(Confirms.MarkReadSelectForBurerMsg))
                {
                    this.progressBar.IsShow = true;
                    ThreadProxy.Execute(MessageBLL.EnsureInstance(this.CurrentShop).MarkReadBuyerMsg, _buyer, Callback);
                }
            }
        }

        /// <summary>
        /// Only hides the progress bar and reports any error; the list is not reloaded and the
        /// mark-read button stays visible.
        /// </summary>
        private void Callback(ThreadProxyCallbackResult result)
        {
            this.progressBar.IsShow = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        private void orderIds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Null when nothing is selected, which makes RefreshDatas fall through to the buyer
            // branch.
            _orderId = orderIds.SelectedItem as long?;
            RefreshDatas();
        }
    }
}
