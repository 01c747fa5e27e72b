/*
 * Shows a window that runs a configurable batch of steps over a set of Ali orders: delivery,
 * submitting the send-out, marking, and leaving a buyer message. Both window constructors wrap
 * each order in a MultifunctionSubmitOrder held by the nested ViewModel. Which business object
 * serves the steps depends on whether a shop or an MSOrderBLL was passed in. On load, the view
 * model reads a JSON settings file, opening a configuration dialog until one is accepted, and
 * builds the ordered step list plus a fresh result list for each order. Submitting hands the
 * selected orders to the view model's batch method, and the completion callback offers to remove
 * orders already submitted.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views.Message;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Service.Contract;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using JSON.GTA.ControlLibrary;
using Trackers = JSON.Trackers;
using message = JSON.GTA.ControlLibrary.MessageBoxHelper;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.BLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 拍下出库 的摘要说明
    /// </summary>
    public partial class OutInventory : BaseWindow
    {
        /// <summary>
        /// Shared with the click handlers, which read its order collection and call its batch and
        /// refresh methods.
        /// </summary>
        ViewModel viewModel;

        public OutInventory(OnlineShop currentShop, Entity.AliOrder[] orders)
        {
            InitializeComponent();
            // The ViewModel constructor subscribes to Loaded before the next line does, so its
            // Init (settings check and possible dialogs) runs before OutInventory_Loaded selects
            // the rows.
            this.DataContext = viewModel = new ViewModel(currentShop, orders, this);
            this.Loaded += OutInventory_Loaded;
        }

        /// <summary>
        /// Variant for callers that supply an MSOrderBLL instead of a shop; the view model then
        /// leaves its BLL.Order field null and routes every step to the MSOrderBLL.
        /// </summary>
        public OutInventory(MSOrderBLL msOrderBll, Entity.AliOrder[] orders)
        {
            InitializeComponent();
            this.DataContext = viewModel = new ViewModel(msOrderBll, orders, this);
            this.Loaded += OutInventory_Loaded;
        }

        void OutInventory_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts with every order selected, so submitting right away processes the whole list.
            listView.SelectAll();
        }

        void Config_Click(object sender, RoutedEventArgs e)
        {
            var window = new OutInventoryConfig();
            // Only an accepted dialog triggers a reload; RefreshDatas rebuilds every order's
            // result list, so statuses from earlier runs are cleared.
            if (window.ShowDialog() == true)
            {
                viewModel.RefreshDatas();
            }
        }

        void Remove_Click(object sender, RoutedEventArgs e)
        {
            RemoveSubmited();
        }

        /// <summary>
        /// 移除已提交的订单
        /// </summary>
        void RemoveSubmited()
        {
            // Asks each order whether it counts as submitted; orders that don't stay in the list
            // so they can be retried.
            var submitedOrders = viewModel.MultifuncSubmiOrders.Where(t => t.IsSubmited()).ToArray();
            // The confirmation is shown only when at least one order qualifies; declining leaves
            // the list untouched.
            if (submitedOrders != null && submitedOrders.Length > 0 && message.Confirm(Confirms.RemoveSubmitted))
            {
                foreach (var order in submitedOrders)
                {
                    viewModel.MultifuncSubmiOrders.Remove(order);
                }
                // Once the last order is removed, setting DialogResult closes the window with a
                // true result.
                if (viewModel.MultifuncSubmiOrders.Count == 0)
                {
                    this.DialogResult = true;
                }
            }
        }

        void SubmitSelects_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelectOrders())
            {
                var orders = GetSelectedItems();
                // Hands the selected orders to ThreadProxy.Execute, which runs MutiFunctionSubmit
                // on them (returning the send-out tuple) and reports completion through
                // DefaultCallback.
                ThreadProxy.Execute<MultifunctionSubmitOrder[], Tuple<MultifunctionSubmitOrder[], int>>(viewModel.MutiFunctionSubmit, orders, DefaultCallback, null);
            }
        }

        /// <summary>
        /// Runs when the batch completes; it ignores the result object, clears the busy flag set at
        /// the start of MutiFunctionSubmit, and then offers removal of submitted orders.
        /// </summary>
        void DefaultCallback(ThreadProxyCallbackResult obj)
        {
            viewModel.IsWaitting = false;
            RemoveSubmited();
        }

        /// <summary>
        /// 获取全部提交成功的订单
        /// </summary>
        List<Entity.AliOrder> GetAliOrder(MultifunctionSubmitOrder[] item1)
        {
            var aliOrders = new List<Entity.AliOrder>();
            foreach (var order in item1)
            {
                // An order is kept only if none of its step results is anything other than
                // Success; an order with an empty result list therefore also counts as fully
                // successful.
                if (!order.Results.Contains(t => t.Status != SubmitStatus.Success))
                {
                    aliOrders.Add(order.AliOrder);
                }
            }
            return aliOrders;
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so both unchecked and indeterminate states fall
            // through to UnselectAll.
            var checkBox = (System.Windows.Controls.CheckBox)sender;
            if (checkBox.IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        bool CheckIsSelectOrders()
        {
            // Shows a prompt and returns false when no row is selected, so the submit handler does
            // nothing.
            if (ListBoxExt.IsSelected(listView))
            {
                return true;
            }
            message.ShowMessage("请选中需提交的订单");
            return false;
        }

        MultifunctionSubmitOrder[] GetSelectedItems()
        {
            return ListBoxExt.GetSelectedItems<MultifunctionSubmitOrder>(listView);
        }

        /// <summary>
        /// Binding source for the window: it holds the wrapped orders, the step list read from the
        /// settings file, the mark/message flags, the message template and the progress text.
        /// </summary>
        class ViewModel: System.ComponentModel.INotifyPropertyChanged
        {
            /// <summary>
            /// Backing delegate for the explicitly implemented PropertyChanged event;
            /// OnPropertyChanged raises it only when a handler is attached.
            /// </summary>
            PropertyChangedEventHandler _propertyChanged;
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
            /// <summary>
            /// Set only by the shop constructor; null here sends each step to _msOrderBLL instead.
            /// </summary>
            BLL.Order OrderBLL;

            MSOrderBLL _msOrderBLL;
            OutInventory _owner;
            public OnlineShop CurrentShop;

            public bool IsMark { get; private set; }
            public bool IsMessage { get; private set; }

            public TemplateInfo TemplateInfo { get; private set; }

            public bool IsCheckDelivery { get; private set; }

            /// <summary>
            /// Step list that drives MutiFunctionSubmit, in the order built by RefreshDatas. Each
            /// order holds separate result objects for the same fields.
            /// </summary>
            public MultifunctionSubmitOrderResult[] Results
            {
                get; set;
            }

            string _waitMessage;
            public string WaitMessage
            {
                get
                {
                    return _waitMessage;
                }
                set
                {
                    // Raises change notification only on an actual change, so repeating the same
                    // progress text does not refresh the binding.
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }
            bool _isWaitting;
            
            public bool IsWaitting
            {
                get
                {
                    return _isWaitting;
                }
                set
                {
                    if (_isWaitting != value)
                    {
                        _isWaitting = value;
                        OnPropertyChanged("IsWaitting");
                    }
                }
            }

            /// <summary>
            /// 被选中的订单
            /// </summary>
            public ObservableCollection<MultifunctionSubmitOrder> MultifuncSubmiOrders
            { 
                get; 
                private set; 
            }
            
            /// <summary>
            /// 进行批量操作
            /// </summary>
            /// <param name="orders"></param>
            /// <returns>返回的结果中Item1表示</returns>
            public Tuple<MultifunctionSubmitOrder[], int> MutiFunctionSubmit(MultifunctionSubmitOrder[] orders)
            {
                // Marks the view model busy; DefaultCallback in the window resets this after the
                // batch ends.
                IsWaitting = true;
                // Stays null until the SubmitSmt step runs. RefreshDatas always places Mark and
                // SendMessage after SubmitSmt, so they read the tuple it returned.
                Tuple<MultifunctionSubmitOrder[], int> returns = null;
                try
                {
                    // Steps run in sequence over all passed orders. An exception from any step is
                    // swallowed by the outer catch, which skips the remaining steps and returns
                    // whatever was produced so far.
                    foreach (MultifunctionSubmitOrderResult submitResult in this.Results)
                    {
                        switch (submitResult.Field.MutilFunctionFieldType)
                        {
                            case MutilFunctionFieldType.Delivery:
                                Delivery(orders, submitResult);
                                break;
                            case MutilFunctionFieldType.SubmitSmt:
                                if (OrderBLL != null)
                                    returns = OrderBLL.SubmitSendOut(orders, submitResult, IsMessage, IsMark);
                                else
                                    returns = _msOrderBLL.SubmitSendOut(orders, submitResult, IsMessage, IsMark);
                                break;
                            case MutilFunctionFieldType.Mark:
                                // This condition guards the whole if/else below it, so marking
                                // only happens when the send-out returned a non-empty set of
                                // orders.
                                if (returns.Item1 != null && returns.Item1.Count() > 0)
                                if (OrderBLL != null)
                                    OrderBLL.MarkSham(returns.Item1, submitResult, IsMark);
                                else
                                    _msOrderBLL.MarkSham(returns.Item1, submitResult, IsMark);
                                break;
                            case MutilFunctionFieldType.SendMessage:
                                // Counter for the progress text; with Item2 = 5 it shows 1/5, 2/5
                                // and so on, one increment per order.
                                var i = 1;
                                foreach (var msOrder in returns.Item1)
                                {
                                    WaitMessage = string.Format("正在给订单留言{0}/{1}……", i++, returns.Item2);
                                    try
                                    {
                                        // Orders that CrrStatusIsSubmited reports for this step
                                        // are skipped, though the counter has already advanced for
                                        // them.
                                        if (msOrder.CrrStatusIsSubmited(submitResult)) { continue; }
                                        // A message is attempted only when at least one earlier
                                        // step succeeded for the order; otherwise its SendMessage
                                        // result is left as it was.
                                        if (msOrder.Results.Contains(t => t.Status == SubmitStatus.Success))
                                        {
                                            if (Message2BLL.Current.AddMsg(msOrder.AliOrder.CurrentShop, msOrder.AliOrder.OrderID.ToString(),
                                                msOrder.AliOrder.BuyerInfo.LoginId, TemplateInfo.Content, MsgSources.OrderMsg,
                                                TemplateInfo.ImageURL, msOrder.AliOrder.OrderID.ToString()))
                                                SetSubmitResultStatus(msOrder, submitResult, SubmitStatus.Success);
                                            else
                                                SetSubmitResultStatus(msOrder, submitResult, SubmitStatus.Fail);
                                        }
                                    }
                                    catch (JSON.GTA.Exceptions.AliApiException aliAPiExc)
                                    {
                                        // An API failure marks only this order's message step as
                                        // failed, recording the error code and text, and the loop
                                        // continues with the next order.
                                        SetSubmitResultStatus(msOrder, submitResult, SubmitStatus.Fail, string.Format("{0}:{1}", aliAPiExc.ErrorCode, aliAPiExc.ErrorMessage));
                                    }
                                   
                                }
                                break;
                            default:
                                Delivery(orders, submitResult);
                                break;
                        }
                    }
                }
                catch
                { }
                return returns;
            }

            /// <summary>
            /// Matches results by field type rather than by reference, because each order's results
            /// are separate objects from the shared Results array. The default empty message
            /// overwrites any earlier message text.
            /// </summary>
            void SetSubmitResultStatus(MultifunctionSubmitOrder order, MultifunctionSubmitOrderResult result, SubmitStatus status, string message = "")
            {
                foreach (var item in order.Results)
                {
                    if (item.Field.MutilFunctionFieldType == result.Field.MutilFunctionFieldType)
                    {
                        item.Status = status;
                        item.Message = message;
                    }
                }
            }

            void Delivery(MultifunctionSubmitOrder[] orders, MultifunctionSubmitOrderResult submitResult)
            {
                // Orders whose marks include SeqId 104 are left out of delivery; orders with no
                // marks at all are included.
                var tradeIds = orders.Where(t => t.AliOrder.Marks == null || !t.AliOrder.Marks.Contains(c => c.SeqId == 104)).ToArray();
                // The excluded orders get Wait for this step instead of a delivery attempt.
                orders.ToList().ForEach(t =>
                {
                    if (t.AliOrder.Marks != null)
                    {
                    if (t.AliOrder.Marks.Contains(c => c.SeqId == 104))
                        SetSubmitResultStatus(t, submitResult, SubmitStatus.Wait);
                    }
                });
                // When every order is excluded, no delivery call is made.
                if (tradeIds != null && tradeIds.Count() > 0)
               { 
                // SetMessage lets the business object push progress text into WaitMessage. The
                // MSOrderBLL variant also receives a fixed description string.
                if (OrderBLL != null)
                    OrderBLL.Delivery(tradeIds, new Action<string>(SetMessage), submitResult, IsCheckDelivery);
                else
                    _msOrderBLL.Delivery(tradeIds, "出库，扣库存", new Action<string>(SetMessage), submitResult, IsCheckDelivery);
               }
            }

            public void SetMessage(string message)
            {
                this.WaitMessage = message;
            }

            /// <summary>
            /// Leaves CurrentShop and OrderBLL unset. Init runs on the owner's Loaded event, so the
            /// settings are read only once the window is shown.
            /// </summary>
            public ViewModel(MSOrderBLL msOrderBLL, Entity.AliOrder[] orders, OutInventory owner)
            {
                _owner = owner;
                _msOrderBLL = msOrderBLL;
                var temp = new List<MultifunctionSubmitOrder>();
                foreach (var order in orders)
                {
                    MultifunctionSubmitOrder msOrder = new MultifunctionSubmitOrder(order);
                    temp.Add(msOrder);
                }
                this.MultifuncSubmiOrders = new ObservableCollection<MultifunctionSubmitOrder>(temp);

                _owner.Loaded += _owner_Loaded;
            }

            public ViewModel(OnlineShop currentShop, Entity.AliOrder[] orders, OutInventory owner)
            {
                // Obtains the BLL.Order through EnsureInstance for this shop; a non-null value
                // here selects this branch in every step.
                OrderBLL = BLL.Order.EnsureInstance(currentShop);
                _owner = owner;
                this.CurrentShop = currentShop;

                var temp = new List<MultifunctionSubmitOrder>();
                foreach (var order in orders)
                {
                    MultifunctionSubmitOrder msOrder = new MultifunctionSubmitOrder(order);
                    temp.Add(msOrder);
                }
                this.MultifuncSubmiOrders = new ObservableCollection<MultifunctionSubmitOrder>(temp);

                _owner.Loaded += _owner_Loaded;
            }

            void _owner_Loaded(object sender, RoutedEventArgs e)
            {
                Init();
            }

            /// <summary>
            /// 获取配置文件路径
            /// </summary>
            /// <returns></returns>
            string GetConfigFile()
            {
                var name = "Ali.MultifunctionSubmitSmt";
                // The settings file has a fixed name with a .settings extension inside the
                // settings directory, and OutInventoryConfig is expected to write it there.
                var configPath = Path.Combine(GetConfigPath(), name.ToString() + ".settings");
                return configPath;
            }

            /// <summary>
            /// 配置文件目录
            /// </summary>
            /// <returns></returns>
            public string GetConfigPath()
            {
                // Path.Combine with a single argument returns that path unchanged. The directory
                // is created on first use so later reads and writes have a target.
                var configPath = Path.Combine(AppUtility.SettingsPath);
                if (!Directory.Exists(configPath))
                {
                    Directory.CreateDirectory(configPath);
                }
                return configPath;
            }

            /// <summary>
            /// 第一次加载，物流配置不存在时，需要提示用户配置信息
            /// </summary>
            void Init()
            {
                // Repeats until the settings file exists or the configuration dialog is accepted.
                // Cancelling shows a prompt and reopens the dialog, so the window cannot proceed
                // without settings.
                while (true)
                {
                    var ret = true;
                    var configPath = GetConfigFile();
                    if (!File.Exists(configPath))
                    {
                        var window = new OutInventoryConfig();
                        // The dialog is only shown when the file is missing; if the file exists,
                        // ret stays true and the data is loaded directly.
                        ret = window.ShowDialog().Value;
                    }
                    if (ret)
                    {
                        RefreshDatas();
                        break;
                    }
                    message.ShowDialogMessage("请先配置默认提交项");
                }
            }

            /// <summary>
            /// 重载数据
            /// </summary>
            public void RefreshDatas()
            {
                // Reset on every reload, so it is true only while the current settings ask for
                // delivery with DeliveryFirsCheck.
                IsCheckDelivery = false;
                var configObj = JObject.Parse(File.ReadAllText(GetConfigFile()));
                var fields = new List<MutilFunctionField>();
                //物流信息
                var sendExpress = configObj.Value<bool>("IsDelivery");
                // SubmitSort stays 0 when delivery is off, and neither ordering branch below can
                // then apply.
                SubmitSort submitSort = 0;
                if (sendExpress)
                {
                    submitSort = (SubmitSort)configObj.Value<int>("SubmitSort");
                }

                if (sendExpress && submitSort == SubmitSort.DeliveryFirsCheck)
                {
                    IsCheckDelivery = true;
                }

                if (sendExpress)
                {
                    fields.Add(new MutilFunctionField(MutilFunctionFieldType.Delivery, IsCheckDelivery));
                }
                fields.Add(new MutilFunctionField(MutilFunctionFieldType.SubmitSmt));
                // Reverse works here because the list holds exactly Delivery and SubmitSmt at this
                // point. For example, delivery on with SubmitSmtFirst gives SubmitSmt then
                // Delivery, and enabling marking then appends Mark.
                if (sendExpress && submitSort == SubmitSort.SubmitSmtFirst)
                {
                    fields.Reverse();
                }
                //标记配置信息
                IsMark = configObj.Value<bool>("IsMark");
                if (IsMark)
                {
                    fields.Add(new MutilFunctionField(MutilFunctionFieldType.Mark));
                }

                //消息发送信息
                IsMessage = configObj.Value<bool>("IsMessage");
                if (IsMessage)
                {
                    fields.Add(new MutilFunctionField(MutilFunctionFieldType.SendMessage));
                }

                var templeteInfo = configObj["CrrTemplateInfo"] as Newtonsoft.Json.Linq.JObject;
                // TemplateInfo is replaced only when CrrTemplateInfo is a JSON object; otherwise
                // the previous value, or null on first load, is kept for the message step.
                if (templeteInfo != null)
                {
                    var temp = templeteInfo.ToString();
                    TemplateInfo = SerializeHelper.DeserializeString<TemplateInfo>(temp, SerializeType.Json);
                }
                var results = new List<MultifunctionSubmitOrderResult>();
                foreach (var field in fields)
                {
                    var item = new MultifunctionSubmitOrderResult(field);
                    results.Add(item);
                }
                // The shared step list and each order's results are built from the same fields but
                // as distinct objects, so statuses are tracked per order.
                this.Results = results.ToArray();
                foreach (var item in MultifuncSubmiOrders)
                {
                    var orderResults = new List<MultifunctionSubmitOrderResult>();
                    foreach (var field in fields)
                    {
                        var items = new MultifunctionSubmitOrderResult(field);
                        orderResults.Add(items);
                    }
                    // Assigning a new collection discards any statuses from an earlier run for
                    // every order still in the list.
                    item.Results = new ObservableCollection<MultifunctionSubmitOrderResult>(orderResults);
                }
            }
        }
    }
}
