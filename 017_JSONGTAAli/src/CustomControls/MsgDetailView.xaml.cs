/*
 * Shows the message history for an order, a buyer or a message relation, and lets the user reply
 * with text, emoji placeholders and one image. A change to Value or CurrentShop unpacks the value
 * into order-id and buyer-id fields and calls RefreshDatas. RefreshDatas starts a background
 * ThreadProxy query tagged with a new CurrentVersion, and LoadDatasCallback drops any result whose
 * tag is not the latest. The accepted items are optionally translated, drawn into the FlowDocument
 * and split into order messages and other messages for the orderIds filter, whose selected index
 * is saved to a text file. Sending runs AddMessage in the background, which uploads the image when
 * needed and picks the order or message-center channel from Value and the selected filter.
 */
using JSON.GTA.BLL;
using JSON.GTA.CaptureData;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;


using JSON.GTA.Ali.BLL;
using System.IO;
using JSON.Translators;
using SO = JSON.GTA.Ali.Views.SendMessage2;
using SelectImageType = JSON.GTA.Entity.SelectImageType;

namespace JSON.GTA.Ali.CustomControls
{
    using Controls = JSON.GTA.Controls;

    /// <summary>
    /// MsgDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class MsgDetailView
    {
        /// <summary>
        /// One entry of the orderIds filter combo: which message group it stands for and how many
        /// loaded messages fall in that group. setOrderIds builds these entries.
        /// </summary>
        private class OrderInfo
        {
            public MsgType MsgType { get; set; }
            public int Count { get; set; }
        }
        /// <summary>
        /// The three filter groups, whose Display names are the labels shown to the user.
        /// orderIds_SelectionChanged draws _currentOrder, _centerMsg or results depending on which
        /// group is selected.
        /// </summary>
        private enum MsgType
        {
            [Display(Name = "当前订单留言")]
            CurrentMsg,
            [Display(Name = "站内信")]
            CenterMsg,
            [Display(Name = "站内信与订单留言")]
            AllMsg
        }

        /// <summary>
        /// Registered without a change callback, so setting CanSendMsg triggers no reload here.
        /// </summary>
        public static readonly DependencyProperty CanSendMsgProperty = DependencyProperty.Register("CanSendMsg",
            typeof(bool), typeof(MsgDetailView), new PropertyMetadata(default(bool)));
        /// <summary>
        /// Every change to Value runs OnValueChanged, which resets the target fields and reloads
        /// the messages.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(object), typeof(MsgDetailView), new PropertyMetadata(default(object), new PropertyChangedCallback(OnValueChanged)));
        /// <summary>
        /// The change callback only copies the value into _buyerLoginId and does not reload. The
        /// new login id therefore takes effect on the next RefreshDatas, for example one caused by
        /// a later change to Value or CurrentShop.
        /// </summary>
        public static readonly DependencyProperty BuyerLoginIdProperty = DependencyProperty.Register("BuyerLoginId",
            typeof(string), typeof(MsgDetailView), new PropertyMetadata(default(string), new PropertyChangedCallback(OnBuyerLoginIdValueChanged)));
        /// <summary>
        /// Any shop change reloads. While the shop is null, RefreshDatas clears the document and
        /// starts no query.
        /// </summary>
        public static readonly DependencyProperty CurrentShopProperty = DependencyProperty.Register("CurrentShop", typeof(OnlineShop),
            typeof(MsgDetailView), new PropertyMetadata(default(OnlineShop), new PropertyChangedCallback(OnCurrentShopChanged)));

        /// <summary>
        /// The AliOrder passed through Value. It is null when Value has any other type.
        /// </summary>
        private AliOrder _order;
        private BuyerPersonInfo _buyer;
        /// <summary>
        /// The single order used for queries and for sending. For a merged order it starts as the
        /// first child order, and cmbOrderIds_SelectionChanged can switch it to another child.
        /// </summary>
        private long? _orderId;
        /// <summary>
        /// Every order id counted as the current order when setOrderIds splits the loaded messages.
        /// </summary>
        private long[] _orderIds;
        private string _buyerId;
        /// <summary>
        /// Set when Value is a MsgRelationResult. RefreshDatas queries by it only when no order id
        /// and no buyer id is known.
        /// </summary>
        private MsgRelationResult _msgRelation;
        /// <summary>
        /// Incremented before each query and passed as the callback tag. A slower, older query that
        /// finishes late is then ignored by LoadDatasCallback.
        /// </summary>
        private long CurrentVersion;
        /// <summary>
        /// True when a refresh was requested while the control was hidden.
        /// MessageList_IsVisibleChanged runs the refresh once the control becomes visible.
        /// </summary>
        private bool IsHasRefreshDatas;
        /// <summary>
        /// Sender name that CreateMessageContent compares against to colour the buyer's own
        /// messages differently.
        /// </summary>
        private string _buyerName;
        private bool _showMessage = true;
        


        /// <summary>
        /// Text file that stores the last selected filter index as a plain integer.
        /// </summary>
        string setterPath = Path.Combine(AppUtility.SettingsPath, "MsgDetailViewSerret");
        private List<long> translationItem = new List<long>();
        

        public MsgDetailView()
        {
            InitializeComponent();
            // Placeholder text, shown until the first load clears the document.
            DisplayMessage(lang.NoMessage);
            this.IsVisibleChanged += MessageList_IsVisibleChanged;
            // Subscribing here lets changed display settings apply to messages that are already
            // shown.
            MsgDetailSettingBLL.Current.CurrentSettingChanged += Current_CurrentSettingChanged;
            SettingSendPanelIsShow();

            // The emoji menu is filled from the emoji data file. The getter returns null when that
            // file cannot be read.
            miEmoji.ItemsSource = AliEmojiList;
            
        }

        /// <summary>
        /// Redraws the last shown items without querying again, so settings such as the timestamp
        /// offset and the image size take effect at once. It then reapplies the height of the reply
        /// panel.
        /// </summary>
        private void Current_CurrentSettingChanged(object sender, EventArgs e)
        {
            if(_currentItems != null)
            {
                document.Blocks.Clear();
                document.Blocks.AddRange(CreateMessageList(_currentItems));
            }
            SettingSendPanelIsShow();
        }

        /// <summary>
        /// Setting false collapses the message element. Setting true again only records the flag
        /// and does not change message.Visibility.
        /// </summary>
        public bool ShowMessage
        {
            get
            {
                return _showMessage;
            }
            set
            {
                if (_showMessage != value)
                {
                    if (!value)
                    {
                        message.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    _showMessage = value;
                }
            }
        }

        /// <summary>
        /// A row height of 93 shows the reply panel and a height of 0 hides it. The panel stays in
        /// the layout either way.
        /// </summary>
        private void SettingSendPanelIsShow()
        {
            if (MsgDetailSettingBLL.Current.MsgDetailsSettings.IsShowDialogue)
            {
                sendMessageRow.Height = new GridLength(93);
            }
            else
            {
                sendMessageRow.Height = new GridLength(0);
            }
        }

        /// <summary>
        /// Runs a refresh that was deferred while the control was hidden.
        /// </summary>
        private void MessageList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible && IsHasRefreshDatas)
            {
                RefreshDatas();
            }
        }
        /// <summary>
        /// 获取或者设置是否能允许发送消息
        /// </summary>
        public bool CanSendMsg
        {
            get { return (bool)GetValue(CanSendMsgProperty); }
            set { SetValue(CanSendMsgProperty, value); }
        }
        /// <summary>
        /// 获取或者设置当前选择的值
        /// </summary>
        public object Value
        {
            get { return (object)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// 值发生变化
        /// </summary>
        /// <param name="d">依赖属性为附属的对象</param>
        /// <param name="e">附加属性的参数</param>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MsgDetailView)d).OnValueChanged(e.OldValue, e.NewValue);
        }
        /// <summary>
        /// 当前值发生变化时发生
        /// </summary>
        private void OnValueChanged(object oldValue, object newValue)
        {
            // Value can be an AliOrder, a BuyerPersonInfo, a string or a MsgRelationResult. Each
            // `as` cast below leaves only the field that matches the actual type non-null.
            translationItem.Clear(); 
            
            _order = newValue as AliOrder;
            _buyer = newValue as BuyerPersonInfo;
            long id;
            // When the text of Value parses as a long, for example "123456", it becomes the single
            // order id. A string Value is also kept as _buyerId below, and RefreshDatas tests
            // _orderId first.
            if (Value != null && long.TryParse(Value.ToString(), out id))
            {
                _orderId = id;
                _orderIds = new long[] { id };
            }
            _buyerId = Value as string;
            _buyerId = newValue as string;
            _msgRelation = newValue as MsgRelationResult;

            if (_order != null && _order != null)
            {
                // A merged order acts as its first child order, and all child ids count as
                // current. A merged order without children leaves no order id, so no order query
                // is made for it.
                if (_order.MergeFlag)
                {
                    if (_order.ChildOrders != null)
                    {
                        _orderId = _order.ChildOrders.First().OrderID;
                        _orderIds = _order.ChildOrderIds;
                    }
                    else
                    {
                        _orderId = null;
                        _orderIds = null;
                    }
                }
                else
                {
                    _orderId = _order.OrderID;
                    _orderIds = new long[] { _order.OrderID };
                }

                // The order picker is shown only when more than one id exists. ItemsSource and
                // SelectedIndex are set in both branches so that cmbOrderIds stays in step with
                // _orderId.
                if (_orderIds != null && _orderIds.Length > 1)
                {
                    cmbOrderIds.ItemsSource = _orderIds;
                    cmbOrderIds.SelectedIndex = 0;
                    txtTitle.Visibility = System.Windows.Visibility.Visible;
                    cmbOrderIds.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    cmbOrderIds.ItemsSource = _orderIds;
                    cmbOrderIds.SelectedIndex = 0;
                    txtTitle.Visibility = System.Windows.Visibility.Collapsed;
                    cmbOrderIds.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else if (_buyer != null)
            {
                // For a buyer, the login id becomes the key for the buyer query in RefreshDatas.
                _buyerId = _buyer.LoginId;
            }
            RefreshDatas();
        }
        /// <summary>
        /// Mirror of BuyerLoginId, written only by OnBuyerLoginIdValueChanged.
        /// </summary>
        private string _buyerLoginId
        {
            get;
            set;
        }
        /// <summary>
        /// 获取或者设置留言发送者的登录ＩＤ
        /// </summary>
        public string BuyerLoginId
        {
            get { return (string)GetValue(BuyerLoginIdProperty); }
            set { SetValue(BuyerLoginIdProperty, value); }
        }
        /// <summary>
        /// 值发生变化
        /// </summary>
        /// <param name="d">依赖属性为附属的对象</param>
        /// <param name="e">附加属性的参数</param>
        private static void OnBuyerLoginIdValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MsgDetailView)d).OnBuyerLoginIdValueChanged(e.OldValue, e.NewValue);
        }
        /// <summary>
        /// 当前值发生变化时发生
        /// </summary>
        private void OnBuyerLoginIdValueChanged(object oldValue, object newValue)
        {
            _buyerLoginId = newValue as string;
        }
        /// <summary>
        /// 获取或者设置当前店铺
        /// </summary>
        public OnlineShop CurrentShop
        {
            get { return (OnlineShop)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }
        /// <summary>
        /// 当前店铺发生变化
        /// </summary>
        /// <param name="d">依赖属性为附属的对象</param>
        /// <param name="e">附加属性的参数</param>
        private static void OnCurrentShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MsgDetailView)d).RefreshDatas();
        }
        /// <summary>
        /// 刷新数据
        /// </summary>
        private void RefreshDatas()
        {
            // Queries are chosen in this priority: an order id without a login id gives an order
            // query, then a login id or buyer id gives a buyer query, then a message relation
            // gives a detail query. Without any of these the control shows the no-message text.
            if (IsVisible)
            {
                IsHasRefreshDatas = false;
                // Clearing results makes orderIds_SelectionChanged skip redrawing until the new
                // data arrives.
                results = null;
                document.Blocks.Clear();
                if (CurrentShop != null)
                {
                    CurrentVersion++;
                    progressBar.IsShow = true;
                    if (_orderId.HasValue && string.IsNullOrWhiteSpace(_buyerLoginId))
                    {
                        // When the active order is the loaded AliOrder or one of its children, the
                        // order object is passed to UpdateOrderMsgCount. Otherwise the messages
                        // are queried by shop and order id.
                        AliOrder order = GetDispalyOrder();
                        if (order != null)
                        {
                            _buyerName = order.BuyerInfo.Name;
                            ThreadProxy.Execute<AliOrder, MsgDetailResult[]>(Message2BLL.Current.UpdateOrderMsgCount, order, LoadDatasCallback, CurrentVersion);
                        }
                        else
                        {
                            ThreadProxy.Execute<OnlineShop, long, MsgDetailResult[]>(Message2BLL.Current.QueryOrderMsgList, CurrentShop, _orderId.Value, LoadDatasCallback, CurrentVersion);
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(_buyerLoginId) || !string.IsNullOrWhiteSpace(_buyerId))
                    {
                        // BuyerLoginId takes priority over the buyer id taken from Value.
                        string key = !string.IsNullOrWhiteSpace(_buyerLoginId) ? _buyerLoginId : _buyerId;
                        // The BuyerPersonInfo object is used only when its login id equals the
                        // chosen key; otherwise the messages are queried by the key string.
                        if (_buyer != null && _buyer.LoginId == key)
                        {
                            _buyerName = _buyer.Name;
                            ThreadProxy.Execute<BuyerPersonInfo, MsgDetailResult[]>(Message2BLL.Current.UpdateBuyerMsgCount, _buyer, LoadDatasCallback, CurrentVersion);
                        }
                        else
                        {
                            ThreadProxy.Execute<OnlineShop, string, MsgDetailResult[]>(Message2BLL.Current.QueryBuyerMsgList, CurrentShop, key, LoadDatasCallback, CurrentVersion);
                        }
                    }
                    else if (_msgRelation != null)
                    {
                        _buyerName = _msgRelation.OtherName;
                        ThreadProxy.Execute<MsgRelationResult, MsgDetailResult[]>(Message2BLL.Current.QueryMsgDetailList, _msgRelation, LoadDatasCallback, CurrentVersion);
                    }
                    else
                    {
                        // No target is known. CurrentVersion has still been incremented, so the
                        // callback of any earlier query is discarded.
                        DisplayMessage(lang.NoMessage);
                        progressBar.IsShow = false;
                    }
                }
            }
            else
            {
                // The control is hidden, so the refresh is remembered and run when it becomes
                // visible.
                IsHasRefreshDatas = true;
            }
        }

        #region 表情相关
        /// <summary>
        /// Each access reads and deserializes the emoji file again, as XML. Any failure yields null
        /// instead of an exception.
        /// </summary>
        public List<AliEmoji> AliEmojiList
        {
            get
            {
                try
                {
                    var path = Path.Combine(AppUtility.ExecPath, "Platforms", "Ali", "Data", "AliEmoji.txt");
                    return SerializeHelper.Deserialize<List<AliEmoji>>(path, SerializeType.Xml);
                }
                catch
                {
                    return null;
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns the order object that matches _orderId: the matching child of a merged order, or
        /// _order itself when the ids are equal. It returns null when there is no order or no
        /// match.
        /// </summary>
        private AliOrder GetDispalyOrder()
        {
            AliOrder result = null;
            if (_order != null)
            {
                if (_order.MergeFlag)
                {
                    result = _order.ChildOrders.FirstOrDefault(o => o.OrderID == _orderId);
                }
                else if (_order.OrderID == _orderId)
                {
                    result = _order;
                }
            }
            return result;
        }
        /// <summary>
        /// Runs when a background query completes. Only a tag equal to CurrentVersion is handled,
        /// so an older query can never overwrite newer data.
        /// </summary>
        private void LoadDatasCallback(ThreadProxyCallbackResult obj)
        {
            if ((long)obj.Tag == CurrentVersion)//只接受最后一次请求结果
            {
                if (obj.HasError)
                {
                    progressBar.IsShow = false;
                    DisplayMessage(obj.Error.Message);
                }
                else
                {
                    MsgDetailResult[] items = obj.Result as MsgDetailResult[];
                    // With translation on, the items are changed in place on a background thread
                    // and drawn only after that finishes. setOrderIds below runs straight away
                    // with the same array, so the full list drawn by the translation callback
                    // replaces whatever filtered view it drew.
                    if (MsgDetailSettingBLL.Current.MsgDetailsSettings.IsTranste)
                    {
                        ThreadProxy.Execute<MsgDetailResult[]>(this.Translate, items, (result) =>
                        {
                            progressBar.IsShow = false;
                            DisplayDatas(items);
                        });
                    }
                    else
                    {
                        progressBar.IsShow = false;
                        DisplayDatas(items);
                    }
               
                    // Marking as read runs in the background through updateMsgRead, which uses the
                    // channel of the first drawn item.
                    if (MsgDetailSettingBLL.Current.MsgDetailsSettings.IsMarkRead)
                    {
                        ThreadProxy.Execute<object, bool>(updateMsgRead, Value, (result) =>
                            {
                                if (obj.HasError)
                                {
                                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                                }
                            });
                    }
                    // results keeps the full list for the AllMsg filter. setOrderIds splits the
                    // same items into the order group and the message-center group.
                    results = items;
                    setOrderIds(items);
                }
            }
        }

        /// <summary>
        /// Non-order messages all go to _centerMsg, while order messages go to _currentOrder only
        /// when their TypeId is in _orderIds. For example, two order messages for current ids, one
        /// for another order and three others give counts of 2, 3 and 6.
        /// </summary>
        private void setOrderIds(MsgDetailResult[] datas)
        {
            List<OrderInfo> ss = new List<OrderInfo>();
            var orderDatas = new List<MsgDetailResult>();
            var otherDatas = new List<MsgDetailResult>();
            foreach (var d in datas)
            {
                if (d.MessageType == MsgTypes.Order)
                {
                    if (_orderIds != null && _orderIds.Any() && _orderIds.Contains(d.TypeId))
                    {
                        orderDatas.Add(d);
                    }
                }
                else
                {
                    otherDatas.Add(d);
                }
            }
            _currentOrder = orderDatas.ToArray();
            _centerMsg = otherDatas.ToArray();
            // The CurrentMsg entry is added only when matching order messages exist or Value is an
            // order, so the combo holds either two or three entries.
            if (orderDatas.Any() || _order != null)
            {
                ss.Add(new OrderInfo() { MsgType = MsgType.CurrentMsg, Count = orderDatas.Count() });
            }
            ss.Add(new OrderInfo() { MsgType = MsgType.CenterMsg, Count = otherDatas.Count() });
            ss.Add(new OrderInfo() { MsgType = MsgType.AllMsg, Count = datas.Count() });
            orderIds.ItemsSource = ss.ToArray();
            // Restores the saved index, and the resulting SelectionChanged draws that group. The
            // index is positional, so a saved 0 means CurrentMsg when that entry exists and
            // CenterMsg otherwise.
            orderIds.SelectedIndex = readerSetter();
            
        }

        /// <summary>
        /// Overwrites the settings file with the index text.
        /// </summary>
        private void saveSetter(string value)
        {
            System.IO.File.WriteAllText(setterPath, value);
        }
        /// <summary>
        /// Returns the saved integer, or 0 when the file is missing or its text is not a number.
        /// </summary>
        private int readerSetter()
        {
            int index;
            string value = null;
            if (System.IO.File.Exists(setterPath))
            {
                value = System.IO.File.ReadAllText(setterPath);
            }
            if(int.TryParse(value,out index))
            {
                return index;
            }
            return 0;
        }

        /// <summary>
        /// Saves the index and keeps the group in selectItem, which Send_Click and AddMessage use
        /// to choose the channel. The list is redrawn only after data has loaded.
        /// </summary>
        private void orderIds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OrderInfo order = orderIds.SelectedItem as OrderInfo;
            if (order != null)
            {
                saveSetter(orderIds.SelectedIndex.ToString());
                selectItem = order;
                if (results != null)
                {
                    document.Blocks.Clear();
                    if (order.MsgType == MsgType.CurrentMsg)
                    {
                        DisplayDatas(_currentOrder);
                        // The order picker is relevant only to the current-order group, so the
                        // other groups hide it.
                        if (_orderIds != null && _orderIds.Length > 1)
                        {
                            txtTitle.Visibility = System.Windows.Visibility.Visible;
                            cmbOrderIds.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                    else if (order.MsgType == MsgType.CenterMsg)
                    {
                        DisplayDatas(_centerMsg);
                        txtTitle.Visibility = System.Windows.Visibility.Collapsed;
                        cmbOrderIds.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else if (order.MsgType == MsgType.AllMsg)
                    {
                        DisplayDatas(results);
                        txtTitle.Visibility = System.Windows.Visibility.Collapsed;
                        cmbOrderIds.Visibility = System.Windows.Visibility.Collapsed;
                    }
                }
            }
        }
        /// <summary>
        /// 更新状态我已读
        /// </summary>
        /// <param name="value">User</param>
        /// <returns>No use</returns>
        private bool updateMsgRead(object value)
        {
            try
            {
                Message2BLL.Current.UpdateMsgRead(CurrentShop, _currentItems[0].ChannelId, MsgSources.MsgCenter);
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Changes each item's Content in place by adding the EN-to-CN translation in parentheses
        /// on a new line, so "Hi" becomes "Hi\r\n(" plus the translation plus ")". Blank content is
        /// skipped, and each remaining item needs one translator call.
        /// </summary>
        public void Translate(MsgDetailResult[] items)
        {

            TranslatorBLL tblETranslatorBLL = new TranslatorBLL();
            foreach (var item in items)
            {
                if (!string.IsNullOrWhiteSpace(item.Content))
                {
                    string content = item.Content;
                    if (content.Length >= 0)
                    {
                        string translateResult = tblETranslatorBLL.Translate(item.Content, TransloatorLanguages.EN, TransloatorLanguages.CN);
                        item.Content = string.Format("{0}\r\n({1})",content, translateResult);
                    }  
                }
            }
        }
        /// <summary>
        /// 显示错误
        /// </summary>
        /// <param name="message">错误信息</param>
        private void DisplayMessage(string message)
        {
            document.Blocks.Add(CreateErrorMessage(message));
        }
        /// <summary>
        /// Full list from the last accepted query, used by the AllMsg filter. It stays null until a
        /// load completes.
        /// </summary>
        MsgDetailResult[] results;
        /// <summary>
        /// Order messages whose TypeId is in _orderIds, from the last load.
        /// </summary>
        MsgDetailResult[] _currentOrder;
        /// <summary>
        /// Every non-order message from the last load.
        /// </summary>
        MsgDetailResult[] _centerMsg;
        /// <summary>
        /// Last chosen filter group. It is null until the user or setOrderIds selects an entry.
        /// </summary>
        OrderInfo selectItem;
        /// <summary>
        /// Items currently drawn. A settings change redraws them, and updateMsgRead reads the first
        /// one.
        /// </summary>
        MsgDetailResult[] _currentItems;
        /// <summary>
        /// 显示数据
        /// </summary>
        /// <param name="items">数据</param>
        private void DisplayDatas(MsgDetailResult[] items)
        {
            _currentItems = items;
            if (_currentItems != null)
            {
                document.Blocks.Clear();
                document.Blocks.AddRange(CreateMessageList(_currentItems));
            }
            else
            {
                document.Blocks.Clear();
                document.Blocks.AddRange(CreateNoMessage());
            }
        }
        /// <summary>
        /// 创建出错消息
        /// </summary>
        /// <param name="message">消息</param>
        /// <returns>块级类型</returns>
        private Block CreateErrorMessage(string message)
        {
            return new Paragraph(new Run(message) { Foreground = Brushes.Red });
        }
        /// <summary>
        /// 创建无消息提示
        /// </summary>
        /// <returns></returns>
        private IEnumerable<Block> CreateNoMessage()
        {
            return new[] { CreateErrorMessage(lang.NoMessage) };
        }
        /// <summary>
        /// 创建消息列表
        /// </summary>
        /// <param name="items">数据项</param>
        /// <returns>消息列表</returns>
        private IEnumerable<Block> CreateMessageList(MsgDetailResult[] items)
        {
            // Null or empty input gives one placeholder block. Otherwise there is one Section per
            // item, in input order.
            if (items == null || items.Length == 0)
            {
                return CreateNoMessage();
            }
            else
            {
                Block[] blocks = new Block[items.Length];
                for (int i = 0; i < blocks.Length; i++)
                {
                    blocks[i] = CreateMessageContent(items[i]);
                }
                return blocks;
            }
        }

        /// <summary>
        /// 创建消息
        /// </summary>
        /// <param name="item">消息项</param>
        /// <returns>消息</returns>
        private Block CreateMessageContent(MsgDetailResult item)
        {
            Section section = new Section();
            section.Margin = new Thickness(0);
            section.Padding = new Thickness(0);
            // 创建 标题 和 时间
            Paragraph title = new Paragraph();
            title.Margin = new Thickness(0, 10, 0, 0);
            title.Padding = new Thickness(0);
            // Names are compared exactly. Messages from the buyer are blue (0,0,255) and all
            // others get a second colour.
            if (item.SenderName == _buyerName )
            {
                title.Foreground = new SolidColorBrush(Color.FromRgb(0,0,255));
            }
            else
            {
                title.Foreground = new SolidColorBrush(Color.FromRgb(66,180,117));
            }
            // Padding the sender name with spaces to 80 characters pushes the time further along
            // the header line.
            title.Inlines.Add(new Run(item.SenderName.PadRight(80)));
            // When the CurrentTimeZone setting is 8, GmtCreate is shown as stored. Any other value
            // shows it 15 hours earlier.
            if (MsgDetailSettingBLL.Current.MsgDetailsSettings.CurrentTimeZone == 8)
            {
                title.Inlines.Add(new Run(item.GmtCreate.ToString("yyyy-MM-dd HH:mm    ")));
            }
            else
            {
                title.Inlines.Add(new Run(item.GmtCreate.AddHours(-15).ToString("yyyy-MM-dd HH:mm    ")));
            }
            // The message is passed as CommandParameter, and TranslationButton_Click reads it back
            // from e.Source.
            Hyperlink link = new Hyperlink(new Run("翻译"));
            link.CommandParameter = item;
            link.Click += TranslationButton_Click;
            title.Inlines.Add(link);
            section.Blocks.Add(title);
            // 创建 内容


            Paragraph contentPrgh = new Paragraph(new Run(item.Content)) { Padding = new Thickness(0), Margin = new Thickness(10, 0, 5, 0) };
            // Order messages append "(title id)", where the id opens Summary.OrderUrl when
            // clicked. Summary must be non-null for order messages here.
            if (item.MessageType == MsgTypes.Order)
            {
                contentPrgh.Inlines.Add(new Run("(") { FontWeight =FontWeights.Bold});
                contentPrgh.Inlines.Add(new Run(lang.MessageAboutOrderTitle) { FontStyle = FontStyles.Italic, FontWeight = FontWeights.Bold });

                Run orderText = new Run(item.TypeId.ToString());
                orderText.TextDecorations.Add(TextDecorations.Underline);
                orderText.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 255));
                orderText.Cursor = Cursors.Hand;
                orderText.Tag = item.Summary.OrderUrl;
                orderText.MouseLeftButtonDown += OpenUrl_Click;
                contentPrgh.Inlines.Add(orderText);
                contentPrgh.Inlines.Add(new Run(")") { FontWeight = FontWeights.Bold });
            }
            // Attached files start on a new line, with one clickable image each.
            if (item.FilePath != null && item.FilePath.Length > 0)
            {
                contentPrgh.Inlines.Add(new LineBreak());
                foreach (var fItem in item.FilePath)
                {
                    contentPrgh.Inlines.Add(CreateImage(fItem));
                }
            }
            section.Blocks.Add(contentPrgh);
            // 如果有产品信息，则附加产品信息
            if (item.MessageType == MsgTypes.Product && item.Summary != null)
            {
                // The first column is 130 units wide for the product image and the second takes
                // the remaining width for the product name link.
                Table productInfo = new Table() { Padding = new Thickness(0), Margin = new Thickness(0), Background =new SolidColorBrush(Color.FromRgb(247,247,247)) };
                productInfo.Columns.Add(new TableColumn() { Width = new GridLength(130) });
                productInfo.Columns.Add(new TableColumn());

                TableRow imageProduct = new TableRow();
                TableCell imageCell = new TableCell();
               
                var image = new Controls.Image();
                image.MinWidth = 100;
                image.MinHeight = 100;
                image.IsThumbnail = false;
                image.UriSource = item.Summary.ProductImageUrl;
                imageCell.Blocks.Add(new BlockUIContainer(image));
                imageCell.Padding = new Thickness(3);
                imageProduct.Cells.Add(imageCell);

                TableCell textCell = new TableCell();
                Paragraph PrgTip = new Paragraph();
                PrgTip.Inlines.Add(new Run("关于该产品：") { FontStyle = FontStyles.Italic, FontWeight = FontWeights.Bold });
                PrgTip.Inlines.Add(new LineBreak());
                Run run = new Run(item.Summary.ProductName);
                run.TextDecorations.Add(TextDecorations.Underline);
                run.Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 255));
                run.Cursor = Cursors.Hand;
                run.Tag = item.Summary.ProductDetailUrl;
                run.MouseLeftButtonDown += OpenUrl_Click;
                PrgTip.Inlines.Add(run);
                textCell.Blocks.Add(PrgTip);
                imageProduct.Cells.Add(textCell);
                TableRowGroup tableGroup = new TableRowGroup();
                tableGroup.Rows.Add(imageProduct);
                productInfo.RowGroups.Add(tableGroup);
                section.Blocks.Add(productInfo);
            }
            return section;
        }

        /// <summary>
        /// The tag holds the large, medium and small paths in that order. A CurrentImageSize of 1,
        /// 2 or 3 picks index 0, 1 or 2, so 2 shows MPath. Any value outside 1 to 3 sets no source.
        /// </summary>
        private static  Controls.Image CreateImage(MsgFilePath2 fItem)
        {
            string[] iamges = new[] { fItem.LPath, fItem.MPath, fItem.SPath };
            var imageSize = MsgDetailSettingBLL.Current.MsgDetailsSettings.CurrentImageSize;
            Controls.Image image = new Controls.Image();
            image.MinWidth = 100;
            image.MinHeight = 100;
            image.Tag = iamges;
            image.IsThumbnail = false;
            image.Cursor = Cursors.Hand;
            image.ToolTip = "单击可切换图片大小";
            if (imageSize > 0 && imageSize < 4)
            {
                image.UriSource = iamges[imageSize - 1];
            }
            image.MouseLeftButtonDown += Img_MouseDoubleClick;
            return image;
        }

        /// <summary>
        /// This handler is attached to MouseLeftButtonDown, so a single click cycles the size.
        /// Large goes to small, medium to large and small to medium, and a source not found in the
        /// tag leaves the image unchanged.
        /// </summary>
        static void Img_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var img = (Controls.Image)sender;
            string[] items = img.Tag as string[];
            if (items != null && items.Length > 0)
            {
                int index = items.IndexOf(img.UriSource);
                if (index == 0)
                {
                    img.UriSource = items[2];
                }

                if (index == 1)
                {
                    img.UriSource = items[0];
                }

                if (index == 2)
                {
                    img.UriSource = items[1];
                }
            }
        }

        /// <summary>
        /// Opens the translator dialog modally with the original Content of the clicked message.
        /// </summary>
        private void TranslationButton_Click(object sender, RoutedEventArgs e)
        {
            TranslatorTools child = new TranslatorTools(((e.Source as ICommandSource).CommandParameter as MsgDetailResult).Content);
            child.ShowDialog();
        }


        /// <summary>
        /// The Tag of the clicked Run holds the order URL or the product URL set in
        /// CreateMessageContent.
        /// </summary>
        private void OpenUrl_Click(object sender, MouseButtonEventArgs e)
        {
            ProcessHelper.OpenUri((sender as Run).Tag.ToString());
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshDatas();
        }

        /// <summary>
        /// When a filter other than the current order is selected and Value is an order, the dialog
        /// targets the buyer instead of the order. The list reloads afterwards either way.
        /// </summary>
        private void Send_Click(object sender, RoutedEventArgs e)
        {
            if (CurrentShop != null && Value != null)
            {
                try
                {
                    if (selectItem != null && selectItem.MsgType != MsgType.CurrentMsg)
                    {
                        if (Value is AliOrder)
                        {
                            SO.ShowMessage(CurrentShop, false, Window.GetWindow(this), (Value as AliOrder).BuyerInfo, null);
                        }
                        else
                        {
                            SO.ShowMessage(CurrentShop, false, Window.GetWindow(this), Value);
                        }
                    }
                    else
                    {
                        SO.ShowMessage(CurrentShop, false, Window.GetWindow(this), Value);
                    }
                    RefreshDatas();
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }
            }
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            MsgDetailSetting setting = new MsgDetailSetting();
            setting.ShowDialog();
        }

        /// <summary>
        /// The menu is opened in code by SendMsg_Click instead, placed above the button.
        /// </summary>
        private void Button_Initialized(object sender, EventArgs e)
        {
            btnSend.ContextMenu = null;//清楚上下文菜单，使它不再显示
        }

        /// <summary>
        /// After verification, each emoji placeholder such as "[smile]" is replaced by that emoji's
        /// ShortCut before sending. Empty text opens the shortcut-reply menu when replies are
        /// configured and shows a warning otherwise.
        /// </summary>
        private void SendMsg_Click(object sender, RoutedEventArgs e)
        {
            if (!VerifyHelper.VerifyAli(JSON.GTA.API.Contract.Modules.Message, false, true)) return;
            if (!string.IsNullOrWhiteSpace(txtContent.Text))
            {
                string message = txtContent.Text;
                foreach (var a in AliEmojiList)
                {
                    if (message.Contains(CreateKey(a.Meaning)))
                    {
                        message = message.Replace(CreateKey(a.Meaning), a.ShortCut);
                    }
                }
                sendMessage(message);
            }
            else
            {
                if (MsgDetailSettingBLL.Current.MsgDetailsSettings.ShortcutReply != null &&
                    MsgDetailSettingBLL.Current.MsgDetailsSettings.ShortcutReply.Count > 0)
                {
                    menu.PlacementTarget = btnSend;
                    menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
                    menu.IsOpen = true;
                }
                else
                    MessageBoxHelper.ShowMessage("发送内容不能为空！");
            }
        }
        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="content"></param>
        private void sendMessage(string content)
        {
            // Value and the image text are read on the UI thread, before the background work
            // starts.
            progressBar.IsShow = true;
            var value = Value;
            var img = txtImage.Text;
            
            ThreadProxy.Execute<string, string,object, OnlineShop>(AddMessage, content, img, value,CurrentShop, DefaultCallBack);
        }

        /// <summary>
        /// Image URLs that match this pattern are sent as they are, and every other image is
        /// uploaded first.
        /// </summary>
        const string ProductImagePattern = @"https?://[^\.]+\.[^\.]+\.alicdn\.com";
        private string UploadTempImage(string imageURL, string fileName, OnlineShop shop)
        {
            if (Regex.IsMatch(imageURL, ProductImagePattern, RegexOptions.IgnoreCase))
            {
                return imageURL;
            }
            // Uploads through ImageBLL for the given shop under a name built from the current tick
            // count.
            return new ImageBLL(shop).UploadTempImage(imageURL, DateTime.Now.Ticks.ToString());
        }

        /// <summary>
        /// Runs on a background thread. An order Value sends to the buyer through the message
        /// center when a non-order filter is selected, and as an order message otherwise. A buyer
        /// id and a MsgRelationResult choose their own channels below.
        /// </summary>
        private void AddMessage(string content,string imageUrl,object value,OnlineShop currentShop)
        {
            if (!string.IsNullOrWhiteSpace(imageUrl))
            {
                imageUrl = UploadTempImage(imageUrl, DateTime.Now.Ticks.ToString(), currentShop);
            }
            if (value is AliOrder)
            {
                AliOrder order = GetDispalyOrder();
                if (selectItem != null && selectItem.MsgType != MsgType.CurrentMsg)
                {
                    Message2BLL.Current.AddMsg(currentShop, "", order.BuyerInfo.LoginId, content, MsgSources.MsgCenter, imageUrl, null);
                }
                else
                {
                    Message2BLL.Current.AddMsg(currentShop, order.OrderID.ToString(), order.BuyerInfo.LoginId, content, MsgSources.OrderMsg, imageUrl, order.OrderID.ToString());
                }
            }
            else if (!string.IsNullOrWhiteSpace(_buyerId))
            {
                // A numeric Value such as "123456" sets both _orderId and _buyerId, so with a
                // known login id it is sent as an order message for that order.
                if (_orderId.HasValue && _buyerId == _orderId.ToString() && _buyerLoginId != null)
                {
                    Message2BLL.Current.AddMsg(currentShop, _buyerId, _buyerLoginId, content, MsgSources.OrderMsg, imageUrl, _orderId.ToString());
                }
                else
                {
                    // Any other buyer id is treated as the buyer's login id and messaged through
                    // the message center.
                    Message2BLL.Current.AddMsg(currentShop, null, _buyerId, content, MsgSources.MsgCenter, imageUrl, null);
                }
            }
            else if (value is MsgRelationResult)
            {
                MsgRelationResult mrr = value as MsgRelationResult;
                // A relation supplies its own channel, other party, source and order id.
                Message2BLL.Current.AddMsg(currentShop, mrr.ChannelId, mrr.OtherLoginId, content, mrr.MsgSources, imageUrl, mrr.OrderId);
            }
        }
        /// <summary>
        /// On success, both input boxes are cleared, and clearing txtImage also clears the preview
        /// through ImageInput_Changed.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            progressBar.IsShow = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                MessageBoxHelper.ShowMessage("发送成功！");
                txtContent.Text = string.Empty;
                txtImage.Text = string.Empty;
            }
        }

        /// <summary>
        /// Ctrl+Enter sends the text as typed. Unlike SendMsg_Click, it does no emoji placeholder
        /// replacement and no VerifyAli check.
        /// </summary>
        private void Send_KeyDown(object sender, KeyEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && e.Key == Key.Return && !string.IsNullOrWhiteSpace(txtContent.Text))
            {
                sendMessage(txtContent.Text);
            }
        }

        /// <summary>
        /// Sends the command parameter's text as the message.
        /// </summary>
        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            sendMessage(e.Parameter.ToString());
        }

        /// <summary>
        /// Switching the order only changes _orderId for later queries and sends. It does not
        /// reload the list.
        /// </summary>
        private void cmbOrderIds_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string value = cmbOrderIds.SelectedItem?.ToString();
            if (!string.IsNullOrWhiteSpace(value))
            {
                _orderId = Convert.ToInt64(value);
            }
        }

        /// <summary>
        /// 生成消息格式
        /// </summary>
        public static string CreateKey(string key)
        {
            return "[" + key + "]";
        }

        /// <summary>
        /// Inserts the placeholder text, not the shortcut; SendMsg_Click converts it when sending.
        /// </summary>
        private void AddEmoji_Click(object sender, RoutedEventArgs e)
        {
            var item = (e.OriginalSource as MenuItem).Header as AliEmoji;
            this.txtContent.AppendText(CreateKey(item.Meaning));
        }

        /// <summary>
        /// Handles three sources. When the user does not confirm, e.Cancel stays true and e.Images
        /// is left untouched. Local and online picks are converted to absolute URI strings, and the
        /// image manager returns strings directly.
        /// </summary>
        private void productImages_SelectImage(object sender, SelectImageEventArgs e)
        {
            if (e.Type == SelectImageType.Local)
            {
                IEnumerable<Uri> images;
                e.Cancel = !SelectImageHelper.SelectLocalImages(out images);
                if (!e.Cancel)
                {
                    e.Images = images.Select(item => item.AbsoluteUri);
                }
            }
            else if (e.Type == SelectImageType.Url)
            {
                IEnumerable<Uri> images;
                e.Cancel = !SelectImageHelper.SelectOnlineImages(out images);
                if (!e.Cancel)
                {
                    e.Images = images.Select(item => item.AbsoluteUri);
                }
            }
            else
            {
                String[] images;
                e.Cancel = !Ali.Views.ImageManage.SelectOnlineImages(CurrentShop, out images);
                if (!e.Cancel)
                {
                    e.Images = images;
                }
            }
        }


        /// <summary>
        /// Only the first selected image is used, and it becomes the preview and the image text
        /// together.
        /// </summary>
        private void selectLocalImage_Click(object sender, RoutedEventArgs e)
        {
            SelectImageEventArgs args = new SelectImageEventArgs(CurrentShop, SelectImageType.Local);
            productImages_SelectImage(this, args);
            string imageURL = string.Empty;
            if (!args.Cancel && args.Images != null)
            {
                imageURL = args.Images.FirstOrDefault();
            }

            if (!string.IsNullOrWhiteSpace(imageURL))
            {
                msgImage.UriSource = imageURL;
                msgImage.ToolTip = imageURL;
                txtImage.Text = imageURL;
            }
        }
        private void selectOnlineImage_Click(object sender, RoutedEventArgs e)
        {
            SelectImageEventArgs args = new SelectImageEventArgs(CurrentShop, SelectImageType.Url);
            productImages_SelectImage(this, args);
            string imageURL = string.Empty;
            if (!args.Cancel && args.Images != null)
            {
                imageURL = args.Images.FirstOrDefault();
            }

            if (!string.IsNullOrWhiteSpace(imageURL))
            {
                msgImage.UriSource = imageURL;
                msgImage.ToolTip = imageURL;
                txtImage.Text = imageURL;
            }
        }


        /// <summary>
        /// A confirmed dialog with a non-empty path sets the preview and the image text to the
        /// captured photo's local path.
        /// </summary>
        private void shootPhoto_Click(object sender, RoutedEventArgs e)
        {
            ShootPhoto sp = new ShootPhoto();
            var r = sp.ShowDialog();
            if (r == true)
            {
                if (!string.IsNullOrWhiteSpace(sp.ImagePath))
                {

                    msgImage.UriSource = sp.ImagePath;
                    msgImage.ToolTip = sp.ImagePath;
                    txtImage.Text = sp.ImagePath;
                }
            }
        }

        /// <summary>
        /// Clears the preview and the image text, so the next send carries no image.
        /// </summary>
        private void removeImage_Click(object sender, RoutedEventArgs e)
        {
            msgImage.UriSource = null;
            msgImage.ToolTip = null;
            txtImage.Text = null;
        }

        /// <summary>
        /// Uses the first image chosen from the shop's image manager.
        /// </summary>
        private void selectImageBank_Click(object sender, RoutedEventArgs e)
        {
            SelectImageEventArgs args = new SelectImageEventArgs(CurrentShop, SelectImageType.ImageManage);
            productImages_SelectImage(this, args);
            string imageURL = string.Empty;
            if (!args.Cancel && args.Images != null)
            {
                imageURL = args.Images.FirstOrDefault();
            }
            if (imageURL != null)
            {
                msgImage.UriSource = imageURL;
                msgImage.ToolTip = imageURL;
                txtImage.Text = imageURL;
            }
        }

        /// <summary>
        /// Keeps the preview in step with txtImage, whether the user types in it or code sets it.
        /// Blank text clears the preview.
        /// </summary>
        private void ImageInput_Changed(object sender, TextChangedEventArgs e)
        {
            string s = txtImage.Text;
            if (!string.IsNullOrWhiteSpace(s))
            {
                msgImage.UriSource = s;
                msgImage.ToolTip = s; ;
            }
            else
            {
                msgImage.UriSource = null;
                msgImage.ToolTip = null; ;
            }
        }
    }
}
