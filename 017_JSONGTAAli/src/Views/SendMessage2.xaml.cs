/*
 * Drives a modal dialog that sends messages to buyers about orders. It either receives a ready
 * task record through the static ShowMessage and ShowBuyerMessage entry points, or, through the
 * public constructor, fetches the orders awaiting buyer review on a BackgroundWorker and builds
 * the record from them. In either case the record becomes both _viewModel and, in most paths, the
 * DataContext, and message templates are then requested through ThreadProxy.Execute with
 * LoadTemplates as the work and LoadCallback as the callback, which fills both template lists.
 * Sending starts in OK_Click, which validates, asks for confirmation, uploads a chosen image first
 * when there is one, and only then calls Run on the record. The remaining handlers edit the
 * message text, pick images, copy fields of ticked rows to the clipboard and switch the layout.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views.Message;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Tasks;
using System.Windows.Input;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using ArgumentsEnum = JSON.GTA.Ali.Views.Message.ArgumentsEnum;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// SendMessage.xaml 的交互逻辑
    /// </summary>
    public partial class SendMessage2 : JSON.GTA.ControlLibrary.BaseWindow
    {
        #region Private Properties
        /// <summary>
        /// The task record the dialog works on. Handlers read its Datas, ImageUri, CurrentShop and
        /// flags at the time they run, because the fetch completion can replace it with a new
        /// record.
        /// </summary>
        private SendMessageTaskRecord2 _viewModel;
        /// <summary>
        /// Created by GetOrderDatas and disposed in its completion handler. It stays null when the
        /// window comes from the private constructor, and OnClosed reads it inside a try block with
        /// an empty catch.
        /// </summary>
        private BackgroundWorker _backgroundWorker { get; set; }
        /// <summary>
        /// The template last written into the message box. SelectTemplate compares its Content with
        /// the current text to decide whether the user has edited it and must confirm an overwrite.
        /// </summary>
        private TemplateInfo _currentTemplate;
        /// <summary>
        /// Gates the one-time offer in LoadCallback to upload locally saved templates. It starts
        /// true, may be replaced by the flag in config.txt, and is set to false once the offer has
        /// run, so later reloads skip it.
        /// </summary>
        private bool isLoadUpload = true;

        /// <summary>
        /// Used only by the static ShowMessage overload that takes a built record. Unlike the
        /// public constructor, it fetches no orders and goes straight to loading templates.
        /// </summary>
        private SendMessage2(SendMessageTaskRecord2 data)
        {
            InitializeComponent();
            // In the designer this block is skipped, so the design surface neither fills the menu
            // nor starts a template load.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The insert-argument menu lists every ArgumentsEnum value. InsertArgument_Click
                // later turns the clicked item's Tag into a placeholder key.
                menuParam.ItemsSource = Enum.GetValues(typeof(ArgumentsEnum));
                // Binding and handler state share one instance, so changes made through _viewModel
                // show in the view.
                this.DataContext = _viewModel = data;
                // The wait indicator stays on until LoadCallback clears it when the templates
                // arrive.
                data.IsWaiting = true;
                // The returned bool? is not read; the outcome arrives only through LoadCallback.
                bool? result = ThreadProxy.Execute<TemplateInfo[]>(LoadTemplates, LoadCallback);
            }
            // The template settings entry is hidden for accounts that are not the main account.
            if (!AppContext.IsMainAccount)
            {
                setterTempate.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// 初始化(还未开始获取数据)
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="orderBLL"></param>
        public SendMessage2(MsgSources msgType, object orderBLL)
        {
            InitializeComponent();
            // Unlike the private path, which sets Owner in ShowMessage, this window is centred on
            // screen, activated and shown in the taskbar.
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.ShowActivated = true;
            this.ShowInTaskbar = true;
            // A provisional record built from the given order object and message type.
            // backgroundWorker_RunWorkerCompleted replaces it when the fetch yields at least one
            // order.
            this.DataContext = _viewModel = new SendMessageTaskRecord2(orderBLL, msgType);
            this.Title = "一键催评 - 发送催评留言  ";

            if (!AppContext.IsMainAccount)
            {
                setterTempate.Visibility = Visibility.Collapsed;
            }

            // Starts the order fetch. Templates for this path are loaded only after the fetch
            // completes, in backgroundWorker_RunWorkerCompleted.
            GetOrderDatas();
        }

        /// <summary>
        /// 获取待评价的订单
        /// </summary>
        public void GetOrderDatas()
        {
            // Also called from the completion handler when the user asks to retry. That handler
            // has already unhooked and disposed the previous worker, so a fresh one is built here
            // each time.
            _viewModel.IsWaiting = true;

            _backgroundWorker = new BackgroundWorker();
            // Lets OnClosed call CancelAsync while the fetch is running.
            _backgroundWorker.WorkerSupportsCancellation = true;
            _backgroundWorker.DoWork += backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
            _backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// 获取待评价的订单的线程方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. The wait text asks the user to sign in before the capture
            // starts.
            _viewModel.WaitMessage = "获取线上等待买家评价的订单,请先登录速卖通...";
            var waitEvaluationOrders = _viewModel.CaptureEvaluationOrders(sender as BackgroundWorker);
            SendMessageTaskRecord2 record = null;
            // A null or empty result yields no record. The tuple still carries the array itself,
            // so the completion handler can tell a null result from a short list.
            if (waitEvaluationOrders != null && waitEvaluationOrders.Length > 0)
            {
                // Positional flags match the ShowBuyerMessage call: isTask is true and
                // isMergeByBuyer is false, with the source fixed to order messages.
                record = SendMessageTaskRecordData2.CreateTaskRecord(true, waitEvaluationOrders, MsgSources.OrderMsg, false);
            }
            // Item1 is the raw order array and Item2 is the new record, or null when no orders
            // were fetched.
            e.Result = new Tuple<AliOrder[], SendMessageTaskRecord2>(waitEvaluationOrders, record);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // CancelAsync only sets CancellationPending, so the fetch stops early only if the
            // capture checks that flag. The empty catch also covers a window whose worker was
            // never created.
            try
            {
                if (_backgroundWorker.IsBusy)
                {
                    _backgroundWorker.CancelAsync();
                }
            }
            catch
            { }
            base.OnClosed(e);
        }
        /// <summary>
        /// 获取待评价订单的线程异步方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
             
            // Unhooking and disposing happen before any branch, so a retry through GetOrderDatas
            // starts with a new worker and this handler runs once per fetch.
            _viewModel.IsWaiting = false;
            _backgroundWorker.DoWork -= backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted -= backgroundWorker_RunWorkerCompleted;
            _backgroundWorker.Dispose();
            // A cancelled run leaves the dialog as it is, with the wait indicator already cleared
            // above.
            if (!e.Cancelled)
            {
                if (e.Error != null)
                {
                    // An error whose message is blank is not reported, and the window stays open
                    // with the provisional record.
                    if (!string.IsNullOrWhiteSpace(e.Error.Message)) { ControlLibrary.MessageBoxHelper.ShowMessage(e.Error.Message); this.Close();return; }
                }
                else
                {
                    var result = e.Result as Tuple<AliOrder[], SendMessageTaskRecord2>;
                    // A null array means the fetch returned nothing. The user either retries,
                    // which restarts the worker, or closes the window.
                    if (result.Item1 == null)
                    {
                        if (ControlLibrary.MessageBoxHelper.Confirm("未获取到等待买家评价的订单,是否重新获取?"))
                        {
                            GetOrderDatas();
                        }
                        else
                        {
                            Close();
                        }
                    }
                    else if (result.Item1.Count() <= 1)
                    {
                        // One order or fewer is treated as no match for the current shop. For
                        // example, an array of length 1 lands here and one of length 2 does not.
                        // The Confirm answer is not read, and the window is closed.
                        ControlLibrary.MessageBoxHelper.Confirm("当前店铺未匹配到订单数据,请确认店铺是否正确!");
                        Close();
                    }
                    // Item2 is non-null only when DoWork received at least one order, so after a
                    // null result this block is skipped entirely.
                    if (result.Item2 != null)
                    {
                        // Reassigning both keeps the bindings and the handlers on the same new
                        // record before the template load starts.
                        this.DataContext = _viewModel = result.Item2;
                        bool? r = ThreadProxy.Execute<TemplateInfo[]>(LoadTemplates, LoadCallback);
                    }
                }
            }
        }
        /// <summary>
        /// 获取待评价的订单的回调方法
        /// </summary>
        /// <param name="obj"></param>
        private void ReadOrderTaskRecordCallbackMethod(ThreadProxyCallbackResult obj)
        {
            // Makes the same decisions as backgroundWorker_RunWorkerCompleted, but for a
            // ThreadProxy result. Here, choosing to retry only keeps the window open, and a new
            // record replaces _viewModel without rebinding DataContext.
            _viewModel.IsWaiting = false;
            if (obj.HasError)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(obj.Error.Message);
                Close();
            }

            else
            {
                var result = obj.Result as Tuple<AliOrder[], SendMessageTaskRecord2>;
                if (result.Item1 == null)
                {
                    ControlLibrary.MessageBoxHelper.ShowMessage("未获取到等待买家评价的订单!");
                    if (!ControlLibrary.MessageBoxHelper.Confirm("是否重新获取?"))
                    {
                        Close();
                    }
                }
                else if (result.Item1.Count() <= 1)
                {
                    ControlLibrary.MessageBoxHelper.Confirm("当前店铺未匹配到订单数据,请确认店铺是否正确!");
                    this.Close();
                }
                if (result.Item2 != null)
                {
                    _viewModel = result.Item2;
                }
            }
            // Templates are requested on every path through this method, including after an error.
            bool? r = ThreadProxy.Execute<TemplateInfo[]>(LoadTemplates, LoadCallback);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// 确认发送留言
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Error comes from the view model. Any non-blank text blocks sending; it is shown, and
            // focus moves to the message box.
            var error = _viewModel.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                // count is the number of ticked rows. The confirmation formats it together with
                // the source title and the total row count, for example 3 ticked out of 10 rows.
                int count = _viewModel.Datas.Count(tmp => { return tmp.IsSelected; });
                if (ControlLibrary.MessageBoxHelper.Confirm(string.Format(
                 lang.ConfirmSendMessage, count, SendMessageTaskRecord2.GetMsgSourceTitle(_viewModel.MsgSource), _viewModel.Datas.Count())))
                {
                    // With an image chosen, Run is deferred to ImageUploadCallBack, so the message
                    // goes out only after the upload finishes without error.
                    if (!string.IsNullOrWhiteSpace(_viewModel.ImageUri))
                    {
                        _viewModel.IsWaiting = true;
                        _viewModel.WaitMessage = "正在上传图片...";
                        ThreadProxy.Execute(_viewModel.ImageUpload, ImageUploadCallBack);
                        // Returning here keeps Run from being called twice; the upload callback
                        // owns the send.
                        return;
                    }
                    _viewModel.Run();
                }
            }
            else
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(error);
                message.Focus();
            }
        }
        /// <summary>
        /// 上传图片的回调
        /// </summary>
        /// <param name="result"></param>
        private void ImageUploadCallBack(ThreadProxyCallbackResult result)
        {
            // Waiting is cleared first on every path. A null result sends nothing, and an error is
            // shown, after which the user can press OK again.
            _viewModel.IsWaiting = false;
            if (result != null)
            {
                if (result.HasError)
                {
                    ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                _viewModel.Run();
            }
        }

        /// <summary>
        /// 关闭窗体之前的验证
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing is refused while a non-task record cannot be edited, that is while its
            // messages are being sent. Task records may close at any time.
            if (!_viewModel.CanEdit && !_viewModel.IsTask)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(JSON.GTA.Ali.lang.IsSendingAMessageCanNotBeClosed);
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, and that close still
            // passes through OnClosing's check.
            this.DialogResult = false;
        }


        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate (null) check state counts as unchecked.
            bool isSelected = ((CheckBox)sender).IsChecked == true;
            this.SetAllIsSelected(isSelected);
        }
        /// <summary>
        /// 设置全选
        /// </summary>
        /// <param name="isSelected"></param>
        private void SetAllIsSelected(bool isSelected)
        {
            // Applies to every row in Datas, regardless of highlighting in the list.
            foreach (var item in _viewModel.Datas)
            {
                item.IsSelected = isSelected;
            }
        }
        /// <summary>
        /// 插入留言参数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InsertArgument_Click(object sender, RoutedEventArgs e)
        {
            // The Tag names the argument, and CreateKey turns it into placeholder text. Assigning
            // SelectedText replaces the highlighted text, or inserts at the caret when nothing is
            // highlighted.
            MenuItem menu = (MenuItem)e.OriginalSource;
            this.message.SelectedText = SendMessageTaskRecordData2.CreateKey(menu.Tag.ToString());
        }
        /// <summary>
        /// 设置留言模板菜单功能的回调方法
        /// </summary>
        /// <param name="e"></param>
        private void WindowCloseCallck(ThreadProxyCallbackResult e)
        {
            // Acts as the callback handed to the template settings window. On success, templates
            // are reloaded so that edits appear in both lists.
            if (e.HasError)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(e.Error.Message);
            }
            else
            {
                bool? result = ThreadProxy.Execute<TemplateInfo[]>(LoadTemplates, LoadCallback, null);
            }
        }
        /// <summary>
        /// 获取留言模板线程方法
        /// </summary>
        /// <returns></returns>
        private TemplateInfo[] LoadTemplates()
        {
            //加载来自服务器上的模板
            MemberMsgTemplate[] tempResult = new JSON.GTA.BLL.MsgTemplateBLL().RefreshMesTemplateFoType(MsgTemplateType.TEMPLATE_TYPE_1);
            //加载
            Dictionary<int, bool> configs = JSON.GTA.ControlLibrary.TemplateEdit.GetTemplateSetting();
            // Server templates whose SeqId matches a key in the local template settings are left
            // out, whatever bool that key maps to.
            List<TemplateInfo> list = new List<TemplateInfo>();
            // An empty server array adds nothing, and the method goes straight to appending the
            // empty entry.
            if (tempResult.Length > 0)
            {
                foreach (var item in tempResult)
                {
                    if (!configs.Contains(m => { return m.Key == item.SeqId; }))
                    {
                        list.Add(new TemplateInfo
                        {
                            SqlId = item.SeqId,
                            Title = item.Title,
                            Content = item.Content
                        });
                    }
                }
            }
            // Older placeholder names in content are rewritten to the current ones, for example
            // "[相关订单号]" becomes "[订单号]". Null content is left as is.
            foreach (var item in list)
            {
                if (item.Content != null)
                {
                    item.Content = item.Content.Replace("[相关订单号]", "[订单号]").Replace("[相关订单数]", "[订单数]");
                }
            }
            // TemplateInfo.Empty is always appended last, so the array has at least one item.
            // LoadCallback relies on this when it treats a length of 1 or less as having no server
            // templates.
            list.Add(TemplateInfo.Empty);
            return list.ToArray();
        }
        /// <summary>
        /// 选中内置模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectTemplate_Click(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag is cast directly to TemplateInfo.
            this.SelectTemplate((TemplateInfo)((MenuItem)e.OriginalSource).Tag);
        }

        /// <summary>
        /// 选中模板内容
        /// </summary>
        /// <param name="template"></param>
        private void SelectTemplate(TemplateInfo template)
        {
            // Overwrites without asking when the box is blank, or when it still holds exactly the
            // last applied template's text; otherwise the user must confirm. For example, after
            // applying A and leaving it untouched, choosing B replaces it silently, while editing
            // A's text first brings up the prompt.
            if (string.IsNullOrWhiteSpace(this.message.Text) || (_currentTemplate != null && _currentTemplate.Content == message.Text) || JSON.GTA.ControlLibrary.MessageBoxHelper.Confirm(string.Format(lang.ConfirmSelectTemplate, template.Title)))
            {
                message.Text = template.Content;
                _currentTemplate = template;
            }
        }
        
        /// <summary>
        /// 选中留言模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Templates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection has been cleared, and then nothing is
            // applied.
            if (templates.SelectedItem != null)
            {
                this.SelectTemplate((TemplateInfo)templates.SelectedItem);
            }
        }

        /// <summary>
        /// 显示发送留言窗体
        /// </summary>
        /// <param name="currentShop">当前店铺信息</param>
        /// <param name="isTask">是否任务</param>
        /// <param name="owner">弹出窗体的父窗体</param>
        /// <param name="datas"></param>
        /// <param name="msgSources"></param>
        public static void ShowMessage(JSON.GTA.Entity.OnlineShop currentShop, bool isTask, System.Windows.Window owner, object datas, MsgSources? msgSources = null)
        {
            // Builds the record for the given shop and passes it to the record overload, which
            // opens the modal dialog.
            ShowMessage(SendMessageTaskRecordData2.CreateTaskRecord(currentShop, isTask, datas, msgSources), owner);
        }

        /// <summary>
        /// 显示发送买家留言窗体
        /// </summary>
        /// <param name="currentShop">当前店铺信息</param>
        /// <param name="isTask">是否任务</param>
        /// <param name="owner">弹出窗体的父窗体</param>
        /// <param name="isMergeByBuyer">是否合并相同买家的任务</param>
        /// <param name="orders"></param>
        public static void ShowBuyerMessage(JSON.GTA.Entity.OnlineShop currentShop, bool isTask, System.Windows.Window owner, bool isMergeByBuyer, params AliOrder[] orders)
        {
            // Orders go through GetNotMergeOrders before the record is built, and the record is
            // then built with the source fixed to order messages.
            var _orders = JSON.GTA.Ali.BLL.Order.GetNotMergeOrders(orders);
            ShowMessage(SendMessageTaskRecordData2.CreateTaskRecord(currentShop, isTask, _orders, MsgSources.OrderMsg, isMergeByBuyer), owner);
        }

        /// <summary>
        /// 显示发送留言窗体
        /// </summary>
        /// <param name="isTask">是否任务</param>
        /// <param name="owner">弹出窗体的父窗体</param>
        /// <param name="datas"></param>
        /// <param name="msgSources"></param>
        public static void ShowMessage(bool isTask, System.Windows.Window owner, object datas, MsgSources? msgSources = null)
        {
            // Same as the shop overload, but uses the CreateTaskRecord overload without a shop.
            ShowMessage(SendMessageTaskRecordData2.CreateTaskRecord(isTask, datas, msgSources), owner);
        }
        /// <summary>
        /// 显示发送买家留言窗体
        /// </summary>
        /// <param name="isTask">是否任务</param>
        /// <param name="owner">弹出窗体的父窗体</param>
        /// <param name="isMergeByBuyer">是否合并相同买家的任务</param>
        /// <param name="orders"></param>
        public static void ShowBuyerMessage(bool isTask, Window owner,bool isMergeByBuyer ,params  AliOrder[] orders)
        {
            // Same filtering and record building as the shop overload of ShowBuyerMessage, without
            // a shop.
            var _orders = JSON.GTA.Ali.BLL.Order.GetNotMergeOrders(orders);
            ShowMessage(SendMessageTaskRecordData2.CreateTaskRecord(isTask, _orders, MsgSources.OrderMsg, isMergeByBuyer), owner);
        }


        /// <summary>
        /// 显示发送留言窗体
        /// </summary>
        /// <param name="data"></param>
        /// <param name="owner"></param>
        public static void ShowMessage(SendMessageTaskRecord2 data, Window owner)
        {
            // Ensures the dialog is built on the UI thread. From another thread, this overload is
            // re-entered through Dispatcher.Invoke, which blocks the caller until the modal dialog
            // closes.
            var app = Application.Current;
            if (ApplicationExt.IsUIThread(app))
            {
                 
                SendMessage2 sendMsg = new SendMessage2(data);
                sendMsg.Owner = owner;
                // ShowDialog blocks until the window closes, so callers on the UI thread resume
                // only after sending or cancelling.
                sendMsg.ShowDialog();
            }
            else
            {
                app.Dispatcher.Invoke(new Action<SendMessageTaskRecord2, Window>(ShowMessage), data, owner);
            }
        }

        #endregion

        /// <summary>
        /// 
        /// </summary>
        public bool IsSelected
        {
            get
            {
                // True when any row is highlighted in the list. The copy handlers use it as a gate
                // but copy the ticked rows.
                return this.listView.SelectedItems.Count > 0;
            }
            set
            {
                this.IsSelected = value;
            }
        }

        /// <summary>
        /// Copies the order IDs of ticked rows, one per line. Highlighting only enables the action:
        /// with A and B ticked and C highlighted, the clipboard gets A's and B's IDs joined by
        /// Environment.NewLine.
        /// </summary>
        private void CopyOrderId_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                List<string> _list = new List<string>();
                // Each ticked entry is cast to SendMessageTaskRecordData2 to reach Arguments.
                foreach (SendMessageTaskRecordData2 s in _viewModel.Datas.Where(S => S.IsSelected))
                {
                    _list.Add(s.Arguments.OrderIds);
                }
                Utilities.ClipboardUtility.SetText(string.Join(Environment.NewLine, _list));
            }
        }

        /// <summary>
        /// Same pattern as CopyOrderId_Click, copying buyer names of ticked rows.
        /// </summary>
        private void CopyBuyerName_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                List<string> _list = new List<string>();
                foreach (SendMessageTaskRecordData2 s in _viewModel.Datas.Where(S => S.IsSelected))
                {
                    _list.Add(s.Arguments.BuyerName);
                }
                Utilities.ClipboardUtility.SetText(string.Join(Environment.NewLine, _list));
            }
        }

        /// <summary>
        /// Same pattern as CopyOrderId_Click, copying buyer login IDs of ticked rows.
        /// </summary>
        private void CopyBuyerLoginId_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                List<string> _list = new List<string>();
                foreach (SendMessageTaskRecordData2 s in _viewModel.Datas.Where(S => S.IsSelected))
                {
                    _list.Add(s.Arguments.BuyerLoginId);
                }
                Utilities.ClipboardUtility.SetText(string.Join(Environment.NewLine, _list));
            }
        }

        /// <summary>
        /// Same pattern as CopyOrderId_Click, copying tracking numbers of ticked rows. Each entry
        /// is added as one string, as the record holds it.
        /// </summary>
        private void CopyTrackingNumbers_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                List<string> _list = new List<string>();
                foreach (SendMessageTaskRecordData2 s in _viewModel.Datas.Where(S => S.IsSelected))
                {
                    _list.Add(s.Arguments.TrackingNumbers);
                }
                Utilities.ClipboardUtility.SetText(string.Join(Environment.NewLine, _list));
            }
        }

        /// <summary>
        /// Clears the tick on every ticked row, wherever it sits in the list.
        /// </summary>
        private void CancelChecked_Click(object sender, RoutedEventArgs e)
        {
            foreach (var s in _viewModel.Datas.Where(n => n.IsSelected))
            {
                s.IsSelected = false;
            }
        }

        /// <summary>
        /// Ticks the rows highlighted in the list and leaves the other rows' ticks unchanged.
        /// </summary>
        private void Checked_Click(object sender, RoutedEventArgs e)
        {
            foreach (JSON.GTA.Ali.Views.Message.SendMessageTaskRecordData2 task in listView.SelectedItems)
            {
                task.IsSelected = true;
            }
        }

        /// <summary>
        /// Unticks the highlighted rows and leaves the other rows' ticks unchanged.
        /// </summary>
        private void CloseChecked_Click(object sender, RoutedEventArgs e)
        {
            foreach (JSON.GTA.Ali.Views.Message.SendMessageTaskRecordData2 task in listView.SelectedItems)
            {
                task.IsSelected = false;
            }
        }

        /// <summary>
        /// Fills e.Images from one of three pickers chosen by e.Type. e.Cancel is true when the
        /// picker reports no choice, and Images is then left unset. Any type other than Local and
        /// WebSite falls through to the shop's image bank.
        /// </summary>
        private void productImages_SelectImage(object sender, JSON.GTA.Ali.Entity.SelectImageEventArgs e)
        {
            if (e.Type == JSON.GTA.Entity.SelectImageType.Local)
            {
                IEnumerable<Uri> uris;
                e.Cancel = !JSON.GTA.SelectImageHelper.SelectLocalImages(out uris);
                if (!e.Cancel)
                {
                    // Each Uri becomes its absolute URI string, so a local file is passed on in
                    // file: form.
                    e.Images = uris.Select(item => item.AbsoluteUri);
                }
            }
            else if (e.Type == JSON.GTA.Entity.SelectImageType.WebSite)
            {
                IEnumerable<Uri> uris;
                e.Cancel = !JSON.GTA.SelectImageHelper.SelectOnlineImages(out uris);
                if (!e.Cancel)
                {
                    e.Images = uris.Select(item => item.AbsoluteUri);
                }
            }
            else
            {
                string[] images;
                // The bank picker needs the current shop and already returns strings.
                e.Cancel = !ImageManage.SelectOnlineImages(_viewModel.CurrentShop, out images);
                if (!e.Cancel)
                {
                    e.Images = images;
                }
            }
        }

        private void selectLocalImage_Click(object sender, RoutedEventArgs e)
        {
            // Calls productImages_SelectImage directly and keeps only the first chosen image. A
            // cancelled or blank choice leaves the current ImageUri in place.
            Ali.Entity.SelectImageEventArgs args = new JSON.GTA.Ali.Entity.SelectImageEventArgs(_viewModel.CurrentShop, JSON.GTA.Entity.SelectImageType.Local);
            this.productImages_SelectImage(this, args);
            string image = string.Empty;
            if (!args.Cancel && args.Images != null)
            {
                image = args.Images.FirstOrDefault();
            }
            if (!string.IsNullOrWhiteSpace(image))
            {
                _viewModel.ImageUri = image;
            }
        }
        private void selectOnlineImage_Click(object sender, RoutedEventArgs e)
        {
            // Same as selectLocalImage_Click, but with the web picker.
            JSON.GTA.Ali.Entity.SelectImageEventArgs args = new JSON.GTA.Ali.Entity.SelectImageEventArgs(_viewModel.CurrentShop, JSON.GTA.Entity.SelectImageType.WebSite);
            this.productImages_SelectImage(this, args);
            string image = string.Empty;
            if (!args.Cancel && args.Images != null)
            {
                image = args.Images.FirstOrDefault();
            }
            if (!string.IsNullOrWhiteSpace(image))
            {
                _viewModel.ImageUri = image;
            }
        }
        /// <summary>
        /// 选择图片银行图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void selectImageBank_Click(object sender, RoutedEventArgs e)
        {
            // Uses the image-bank branch of productImages_SelectImage for the current shop.
            JSON.GTA.Ali.Entity.SelectImageEventArgs args = new JSON.GTA.Ali.Entity.SelectImageEventArgs(_viewModel.CurrentShop, JSON.GTA.Entity.SelectImageType.ImageBank);
            this.productImages_SelectImage(this, args);
            string image = string.Empty;
            if (!args.Cancel && args.Images != null)
            {
                image = args.Images.FirstOrDefault();
            }
            if (image != null)
            {
                _viewModel.ImageUri = image;
            }
        }
        /// <summary>
        /// 拍照
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void shootPhoto_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.ControlLibrary.ShootPhoto shoot = new JSON.GTA.ControlLibrary.ShootPhoto();
            // Only a confirmed dialog with a non-blank path sets the image.
            if (shoot.ShowDialog() == true && !string.IsNullOrWhiteSpace(shoot.ImagePath))
            {
                _viewModel.ImageUri = shoot.ImagePath;
            }
        }
        /// <summary>
        /// 移除图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void removeImage_Click(object sender, RoutedEventArgs e)
        {
            // With ImageUri cleared, OK_Click sends without an upload step.
            _viewModel.ImageUri = null;
        }
        private void Tans_Click(object sender, RoutedEventArgs e)
        {
            // The translator opens modally with the current message content. Nothing is written
            // back to the view model here.
            JSON.GTA.ControlLibrary.TranslatorTools tools = new JSON.GTA.ControlLibrary.TranslatorTools(this._viewModel.Content);
            tools.ShowDialog();
        }

        #region 在全屏和组合界面之间切换
        /// <summary>
        /// 界面切换
        /// </summary>
        private bool _isSwitch = true;

        /// <summary>
        /// _isSwitch true means the side-by-side layout, with the list in column 2 and the
        /// templates spanning rows 0 to 3. A click spreads the list and row splitter across all
        /// three columns and moves the templates and column splitter into row 3 only; the next
        /// click restores them. Borders are reset each time so that only the shared edges draw a
        /// line.
        /// </summary>
        private void Switch_Click(object sender, RoutedEventArgs e)
        {
            // One Thickness value is filled twice. It is a struct and SetValue stores a boxed
            // copy, so refilling it for the templates does not alter the list's border.
            var border = new Thickness();
            if (_isSwitch)
            {
                _isSwitch = false;
                border.Left = 0;
                border.Top = 0;
                border.Right = 0;
                border.Bottom = 1;
                this.listView.SetValue(Control.BorderThicknessProperty, border);
                this.listView.SetValue(Grid.ColumnProperty, 0);
                this.listView.SetValue(Grid.ColumnSpanProperty, 3);
                this.rowSplitter.SetValue(Grid.ColumnProperty, 0);
                this.rowSplitter.SetValue(Grid.ColumnSpanProperty, 3);
                this.columnSplitter.SetValue(Grid.RowProperty, 3);
                this.columnSplitter.SetValue(Grid.RowSpanProperty, 1);
                this.templates.SetValue(Grid.RowProperty, 3);
                this.templates.SetValue(Grid.RowSpanProperty, 1);
                border.Left = 0;
                border.Top = 1;
                border.Right = 1;
                border.Bottom = 1;
                this.templates.SetValue(Control.BorderThicknessProperty, border);

            }
            else
            {
                _isSwitch = true;
                border.Left = 1;
                border.Top = 0;
                border.Right = 0;
                border.Bottom = 1;
                this.listView.SetValue(Control.BorderThicknessProperty, border);
                this.listView.SetValue(Grid.ColumnProperty, 2);
                this.listView.SetValue(Grid.ColumnSpanProperty, 1);
                this.rowSplitter.SetValue(Grid.ColumnProperty, 2);
                this.rowSplitter.SetValue(Grid.ColumnSpanProperty, 1);
                this.columnSplitter.SetValue(Grid.RowProperty, 0);
                this.columnSplitter.SetValue(Grid.RowSpanProperty, 4);
                this.templates.SetValue(Grid.RowProperty, 0);
                this.templates.SetValue(Grid.RowSpanProperty, 4);
                border.Left = 0;
                border.Top = 0;
                border.Right = 1;
                border.Bottom = 1;
                this.templates.SetValue(Control.BorderThicknessProperty, border);
            }
        }
        private void TheSelected_Click(object sender, RoutedEventArgs e)
        {
            // Inverts the tick on every row, highlighted or not. Here the items are read as
            // TaskRecordData.
            foreach (JSON.GTA.Tasks.TaskRecordData task in _viewModel.Datas)
            {
                task.IsSelected = !task.IsSelected;
            }
        }
        #endregion
        private void RefreshTemplate_Click(object sender, RoutedEventArgs e)
        {
            // The wait indicator is cleared in LoadCallback.
            this._viewModel.IsWaiting = true;
            bool? r = ThreadProxy.Execute<TemplateInfo[]>(LoadTemplates, LoadCallback, null);
        }
        public void LoadCallback(ThreadProxyCallbackResult result)
        {
            // Waiting is cleared before the result is checked, so an error still removes the
            // indicator.
            _viewModel.IsWaiting = false;
            if (result.HasError)
            {
                ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                var r = result.Result as TemplateInfo[];
                // Both template lists share the same array.
                this.templates.ItemsSource = selectTemplate.ItemsSource = r;

                #region 上传模板
                // A length of 1 or less means only TemplateInfo.Empty came back, that is, no
                // server templates. Only then, and at most once per window, is a local upload
                // offered.
                if (r.Length<=1 && isLoadUpload)
                {
                    // config.txt in the platform settings folder holds the flag. When missing, it
                    // is created containing false and isLoadUpload stays true for this run. When
                    // present, a blank first line leaves the field alone, a parseable one replaces
                    // it, and an unparseable one sets it to false through TryParse.
                    var path = System.IO.Path.Combine(JSON.GTA.Entity.OnlineShop.GetPlatformSettingPath(ShopType.Ali), "config.txt");
                    if (!System.IO.File.Exists(path))
                    {
                        using (StreamWriter sw = new StreamWriter(path))
                        {
                            sw.Write("false");
                        }
                    }
                    else
                    {
                        using (StreamReader sr = new StreamReader(path))
                        {
                            var flag = sr.ReadLine();
                            if (!string.IsNullOrWhiteSpace(flag))
                            {
                                bool.TryParse(flag, out isLoadUpload);
                            }
                        }
                    }
                    // The flag is cleared before the dialog, so the reload below, which re-enters
                    // this method, cannot offer the upload again.
                    if (isLoadUpload)
                    {
                        isLoadUpload = false;
                        var savePath = MessageTemplate.GetSavePath(AppContext.CurrentShop);
                        // Counts .dat files in the shop's template save folder; with none, no
                        // dialog is shown.
                        var i = Directory.GetFiles(savePath, "*.dat").Length;
                        if (i > 0)
                        {
                            UploadMessageTemplate upload = new UploadMessageTemplate(savePath);
                            upload.ShowDialog();
                            // Reloads so that uploaded templates appear. That callback re-enters
                            // LoadCallback with isLoadUpload already false.
                            bool? z = ThreadProxy.Execute<TemplateInfo[]>(LoadTemplates, LoadCallback, null);
                        }
                    }
                }
                #endregion
            }
        }
        
        private void ConfigTemplate_Click(object sender, RoutedEventArgs e)
        {
            // WindowCloseCallck is passed to the template window; when it is invoked, templates
            // are reloaded.
            var config = new MessageTemplate(WindowCloseCallck);
            config.Owner = this;
            config.ShowDialog();
        }

        //ali自有表情
        private void listAliEmoji_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Inserts "[meaning]" at the caret and moves the caret just past it. For example,
                // with the caret at 5 and the meaning "smile", "[smile]" (7 characters) goes in at
                // 5 and the caret ends at 12. Any exception, such as clicking with no item
                // selected, is swallowed.
                var list = sender as ListBox;
                AliEmoji emoji = list.SelectedItem as AliEmoji;

                string content = this.message.Text;
                var selectionStart = this.message.SelectionStart;
                string value = string.Format("[{0}]", emoji.Meaning);
                content = content.Insert(selectionStart, value);
                this.message.Text = content;
                // Setting Text resets the caret, so it is placed after the inserted text before
                // focus returns to the box.
                this.message.SelectionStart = selectionStart + value.Length; 
                this.message.Focus();
            }
            catch (Exception)
            {
              
            }
           
        }
    }
}
