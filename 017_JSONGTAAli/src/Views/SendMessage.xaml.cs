/*
 * Shows a modal window for sending a message to a set of orders or buyers, backed by a
 * SendMessageTaskRecord. The static Show methods build that record and pass it to ShowMessage,
 * which moves to the UI thread before opening the dialog. The constructor picks a grid layout by
 * message source, adds one column per argument key and loads saved templates. The user edits the
 * text or applies a template; OK checks the record's Error and then calls Run, and closing is
 * blocked while the record is not editable unless it runs as a task.
 */
namespace JSON.GTA.Ali.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using JSON.GTA.Ali.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Ali.Views.Message;
    using JSON.GTA.Entity;

    /// <summary>
    /// 发送留言
    /// </summary>
    public partial class SendMessage : BaseWindow
    {
        /// <summary>
        /// The record being sent; it is also the DataContext and supplies the rows, validation and
        /// the send itself.
        /// </summary>
        SendMessageTaskRecord _viewModel;
        /// <summary>
        /// Template last applied to the message box, used to tell whether the text is still
        /// unedited template content.
        /// </summary>
        TemplateInfo _currentTemplate;

        #region 创建

        ///<summary>创建订单发送留言的窗口。</summary>
        ///<param name="currentShop">当前店铺。</param>
        ///<param name="isTask">是否作为后台任务执行。</param>
        ///<param name="owner">父窗口。</param>
        ///<param name="orders">需要发送留言的订单列表。</param>
        public static void ShowOrderMessage(OnlineShop currentShop, bool isTask, System.Windows.Window owner, params AliOrder[] orders)
        {
            // Orders pass through Order.GetNotMergeOrders before the record is built.
            ShowMessage(SendOrderMessageTaskRecordData.CreateTaskRecord(currentShop, isTask, Order.GetNotMergeOrders(orders)), owner);
        }

        ///<summary>创建买家发送留言的窗口。</summary>
        ///<param name="currentShop">当前店铺。</param>
        ///<param name="isTask">是否作为后台任务执行。</param>
        ///<param name="owner">父窗口。</param>
        ///<param name="buyers">需要发送留言的买家列表。</param>
        public static void ShowBuyerMessage(OnlineShop currentShop, bool isTask, System.Windows.Window owner, params BuyerPersonInfo[] buyers)
        {
            ShowMessage(SendBuyerMessageTaskRecordData.CreateTaskRecord(currentShop, isTask, buyers), owner);
        }

        ///<summary>创建买家发送留言的窗口。</summary>
        ///<param name="currentShop">当前店铺。</param>
        ///<param name="isTask">是否做为后台任务执行。</param>
        ///<param name="owner">父窗口。</param>
        ///<param name="isMergeByBuyer">是否根据买家合并。</param>
        ///<param name="orders">需要发送留言的订单列表。</param>
        public static void ShowBuyerMessage(OnlineShop currentShop, bool isTask, System.Windows.Window owner, bool isMergeByBuyer, params AliOrder[] orders)
        {
            ShowMessage(SendBuyerMessageTaskRecordData.CreateTaskRecord(currentShop, isTask, isMergeByBuyer, Order.GetNotMergeOrders(orders)), owner);
        }

        ///<summary>显示留言发送的发送窗口。</summary>
        ///<param name="data">发送留言数据。</param>
        ///<param name="owner">父窗口。</param>
        internal static void ShowMessage(SendMessageTaskRecord data, System.Windows.Window owner)
        {
            if (Application.Current.IsUIThread())
            {
                new SendMessage(data) { Owner = owner }.ShowDialog();
            }
            else
            {
                // Invoke is synchronous, so the calling thread waits until the dialog closes; the
                // call re-enters ShowMessage on the UI thread.
                Application.Current.Dispatcher.Invoke(new Action<SendMessageTaskRecord, System.Windows.Window>(ShowMessage), data, owner);
            }
        }

        SendMessage(SendMessageTaskRecord data)
        {
            InitializeComponent();
            // In the designer no record exists, so binding, columns and template loading are
            // skipped.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = _viewModel = data;

                GridView view;
                // Message-center records use the buyer layout; every other source uses the order
                // layout.
                if (_viewModel.MsgSource == MsgSources.MsgCenter)
                {
                    view = this.FindResource("BuyerMessageView") as GridView;
                }
                else
                {
                    view = this.FindResource("OrderMessageView") as GridView;
                }

                // The loop starts at index 1, so ArgumentKeys[0] gets no column. With three keys,
                // columns bind to Arguments[1] and Arguments[2], each also sortable by that path.
                for (int a = 1; a < data.ArgumentKeys.Length; a++)
                {
                    var path = string.Format("Arguments[{0}]", a);
                    view.Columns.Add(new JSON.GTA.Controls.MultiFonctionGridViewColumn()
                    {
                        Header = data.ArgumentKeys[a],
                        SortFields = path,
                        DisplayMemberBinding = new System.Windows.Data.Binding(path),
                    });
                }

                this.listView.View = view;
                LoadTemplates();
            }
        }

        #endregion

        #region 事件

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // A non-blank Error blocks sending, and the message box is focused so the user can
            // correct the text.
            var error = _viewModel.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                var count = _viewModel.Datas.Count(tmp => tmp.IsSelected);
                // The confirmation shows how many rows are selected and the title for the message
                // source; Run starts only if the user accepts.
                if (MessageBoxHelper.Confirm(string.Format(lang.ConfirmSendMessage, count, SendMessageTaskRecord.GetMsgSourceTitle(_viewModel.MsgSource))))
                {
                    _viewModel.Run();
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage(error);
                message.Focus();
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // While the record is not editable and is not a background task, closing is cancelled
            // with a message; task windows can always be closed.
            if (!_viewModel.CanEdit && !_viewModel.IsTask)
            {
                MessageBoxHelper.ShowMessage(lang.IsSendingAMessageCanNotBeClosed);
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            var isSelected = ((CheckBox)sender).IsChecked;
            // An indeterminate check box state (null) counts as unchecked.
            this.SetAllIsSelected(isSelected.HasValue && isSelected.Value);
        }

        private void SetAllIsSelected(bool isSelected)
        {
            foreach (var item in _viewModel.Datas)
            {
                item.IsSelected = isSelected;
            }
        }

        private void InsertArgument_Click(object sender, RoutedEventArgs e)
        {
            var item = (MenuItem)e.OriginalSource;
            // Setting SelectedText replaces the current selection, or inserts at the caret when
            // nothing is selected, with the key built from the menu item's Tag.
            this.message.SelectedText = SendMessageTaskRecordData.CreateKey(item.Tag.ToString());
        }

        private void ConfigTemplate_Click(object sender, RoutedEventArgs e)
        {
            // The editor gets a callback that does nothing; templates are reloaded afterwards to
            // pick up any changes made there.
            var dialog = new MessageTemplate(result => { }) { Owner = this };
            dialog.ShowDialog();
            LoadTemplates();
        }

        private void LoadTemplates()
        {
            // Reads the templates saved for the current shop and casts each stored value to
            // TemplateInfo.
            var list = new List<TemplateInfo>(TemplateEdit.LoadItemsSource(MessageTemplate.GetSavePath(JSON.GTA.AppContext.CurrentShop), typeof(TemplateInfo)).Select(tmp => (TemplateInfo)tmp.Value));
            // TemplateInfo.Empty is appended last, so both lists offer it even when no templates
            // are saved.
            list.Add(TemplateInfo.Empty);
            var items = list.ToArray();
            this.selectTemplate.ItemsSource = items;
            // The menu and the list share one array, so they always show the same templates.
            this.templates.ItemsSource = items;
        }

        private void SelectTemplate_Click(object sender, RoutedEventArgs e)
        {
            SelectTemplate((TemplateInfo)((MenuItem)e.OriginalSource).Tag);
        }

        private void SelectTemplate(TemplateInfo template)
        {
            // The text is replaced without asking when it is blank or still equals the last
            // applied template's content; otherwise the user must confirm. Declining leaves both
            // the text and _currentTemplate unchanged.
            if (string.IsNullOrWhiteSpace(this.message.Text) || (_currentTemplate != null && _currentTemplate.Content == this.message.Text) || MessageBoxHelper.Confirm(string.Format(lang.ConfirmSelectTemplate, template.Title)))
            {
                this.message.Text = template.Content;
                _currentTemplate = template;
            }
        }

        private void Templates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem can be null, for example when the selection is cleared, so no template
            // is applied then.
            if (this.templates.SelectedItem != null)
            {
                SelectTemplate((TemplateInfo)this.templates.SelectedItem);
            }
        }

        #endregion
    }
}
