/*
 * Code-behind for the rule manager window, which shows logistics channel rules in listView1 and
 * review and order rules in listView2. Most actions branch on viewModel.SelectedCount.RuleState:
 * sharing selected rules through a password dialog, importing, adding, editing, copying, deleting
 * and toggling rules. The list filters combine the window's ShopType, the selected rule kind and
 * the selected enable status. Slow work runs through ThreadProxy, with callbacks that clear the
 * waiting state and show errors. Logistics rule priorities are renumbered from 1 by ColumnConvert
 * or by drag and drop, and then saved in the background.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.OrderRule;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.LogisticsRule;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using JSON.GTA.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Image = System.Windows.Controls.Image;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 规则管理
    /// </summary>
    public partial class OrderRuleManager : BaseWindow
    {
        /// <summary>
        /// Created in the constructor and also used as the DataContext, so bindings and code-behind
        /// share one instance.
        /// </summary>
        private ViewModel viewModel;
        /// <summary>
        /// 是否进行编号优先级调整
        /// </summary>
        public bool isColumnConvert = false;

        /// <summary>
        /// 店铺类型
        /// </summary>
        private ShopType ShopType { get; set; }

        /// <summary>
        /// InitializeComponent has to run before the ViewModel is created, because the ViewModel
        /// constructor refreshes listView1 or listView2 through SelectedCount.
        /// </summary>
        public OrderRuleManager(ShopType shopType, bool isLogistiRule = false)
        {
            InitializeComponent();
            this.ShopType = shopType;
            this.DataContext = viewModel = new ViewModel(this, isLogistiRule);
        }

        #region 规则分享

        /// <summary>
        /// Logistics rules are shared by SeqId and review and order rules by OrderFilter.Id. At
        /// most 100 ids are passed to the password dialog: selecting 130 rules shares the first 100
        /// and shows a notice.
        /// </summary>
        private void GeneratePassword_Click(object sender, RoutedEventArgs e)
        {
            switch (this.viewModel.SelectedCount.RuleState)
            {
                case RuleEnum.LogisticsRule:
                    LogistucsChannelRuleModel[] logisticsRule = this.listView1.GetSelectedItems<LogistucsChannelRuleModel>();
                    // The dialog opens only when IsEmptyAndGreaterThanZero accepts the selection;
                    // otherwise the user is asked to select rules.
                    if (logisticsRule.IsEmptyAndGreaterThanZero())
                    {
                        int[] shareRuleIds = logisticsRule.Select(o => o.SeqId).ToArray();
                        if (shareRuleIds.Length > 100)
                        {
                            MessageBoxHelper.ShowMessage("分享的规则超过100,已自动取前100个");
                            shareRuleIds = shareRuleIds.Take(100).ToArray();
                        }
                        OrderRulePassWord passWord = new OrderRulePassWord(true, shareRuleIds);
                        passWord.ShowDialog();
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("请选择需要分享的规则");
                    }
                    break;
                case RuleEnum.SingleTrialRule:
                case RuleEnum.OrderRule:
                    OrderRuleModel[] OrderRule = this.listView2.GetSelectedItems<OrderRuleModel>();
                    if (OrderRule.IsEmptyAndGreaterThanZero())
                    {
                        int[] shareRuleIds = OrderRule.Select(o => o.OrderFilter.Id).ToArray();
                        if (shareRuleIds.Length > 100)
                        {
                            MessageBoxHelper.ShowMessage("分享的规则超过100,已自动取前100个");
                            shareRuleIds = shareRuleIds.Take(100).ToArray();
                        }
                        OrderRulePassWord passWord = new OrderRulePassWord(true, shareRuleIds);
                        passWord.ShowDialog();
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("请选择需要分享的规则");
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Logistics import passes true as the third argument. After a dialog result of true, the
        /// matching data is reloaded: Refresh for channel rules, or GetOrderRules with its default
        /// tag, which recounts without chaining into Refresh.
        /// </summary>
        private void PasswordImport_Click(object sender, RoutedEventArgs e)
        {
            RuleEnum ruleState = this.viewModel.SelectedCount.RuleState;
            switch (ruleState)
            {
                case RuleEnum.LogisticsRule:
                    OrderRulePassWord passWord = new OrderRulePassWord(false, null, true);
                    if (passWord.ShowDialog() == true)
                    {
                        viewModel.Refresh();
                    }
                    break;
                case RuleEnum.SingleTrialRule:
                case RuleEnum.OrderRule:
                    OrderRulePassWord passWord2 = new OrderRulePassWord(false);
                    if (passWord2.ShowDialog() == true)
                    {
                        viewModel.GetOrderRules();
                    }
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region 规则过滤

        /// <summary>
        /// Accepts an OrderRuleModel only if it belongs to the window's ShopType and matches the
        /// selected status; rule kind is not checked here. Null items and rules from other shops
        /// are rejected, and an unmatched status leaves Accepted unchanged.
        /// </summary>
        private void listView_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item != null)
            {
                OrderRuleModel o = e.Item as OrderRuleModel;
                if (o.OrderFilter.ShopType == this.ShopType)
                {
                    switch (viewModel.SelectedStatus)
                    {
                        case Categorie.All:
                            e.Accepted = true;
                            break;
                        case Categorie.Enabled:
                            e.Accepted = o.OrderFilter.IsEnable;
                            break;
                        case Categorie.NotEnabled:
                            e.Accepted = !o.OrderFilter.IsEnable;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    e.Accepted = false;
                }
            }
            else
            {
                e.Accepted = false;
            }
        }

        private void SelectAll1_Click(object sender, RoutedEventArgs e)
        {
            // The header checkbox's checked state selects or clears every row of listView1.
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView1.SelectAll();
            }
            else
            {
                this.listView1.UnselectAll();
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {

        }

        #endregion

        #region 启用 物流规则

        /// <summary>
        /// 禁用、启用
        /// </summary>
        /// <param name="isEnable"></param>
        /// <param name="id"></param>
        public void SetEnableRule(bool isEnable, int id)
        {
            // The single id is wrapped in an array, and false is passed as the second argument.
            viewModel._logisticsRuleBLL.SetEnableRule(isEnable, false, new int[] { id });
        }

        public void SetEnableOrderRule(OrderRuleModel orderRule)
        {
            viewModel._orderRuleBLL.SetEnable(orderRule);
        }

        /// <summary>
        /// The rule comes from the checkbox's Tag. Its current IsEnable value and SeqId go to
        /// SetEnableRule on a background thread, and CallbackMethod then clears the waiting state.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            CheckBox CheckBox = sender as CheckBox;
            LogistucsChannelRuleModel rule = CheckBox.Tag as LogistucsChannelRuleModel;
            viewModel.IsWaiting = true;
            ThreadProxy.Execute<bool, int>(SetEnableRule, rule.IsEnable, rule.SeqId, CallbackMethod);
        }

        /// <summary>
        /// Shared by the enable toggle, ColumnConvert and Image_Drop. It subscribes ColumnConvert
        /// to ActionEvent on every rule in the current channel-rule collection, then reports any
        /// error.
        /// </summary>
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            viewModel.IsWaiting = false;
            //重新绑定
            foreach (var item in viewModel._logisticsRuleBLL.ChannelRules)
            {
                item.ActionEvent += this.ColumnConvert;
            }
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
        }

        /// <summary>
        /// Sorts the rules by Priority and renumbers them from 1. For example, priorities 3, 7, 5
        /// become 1, 3, 2 on the same rules, and the collection is rebuilt in that sorted order.
        /// The new priorities are then saved in the background, with CallbackMethod as the
        /// callback.
        /// </summary>
        private void ColumnConvert(object sender, EventArgs e)
        {
            if (!this.isColumnConvert)
            {
                this.isColumnConvert = true;

                List<LogistucsChannelRuleModel> cols = this.viewModel._logisticsRuleBLL.ChannelRules.ToList().OrderBy(o => o.Priority).ToList();
                int i = 1;
                foreach (var item in cols)
                {
                    item.Priority = i;
                    i++;
                }
                this.viewModel._logisticsRuleBLL.ChannelRules = new ObservableCollection<LogistucsChannelRuleModel>(cols);

                // This uses the window's own progress bar, not viewModel.IsWaiting.
                this.IsShowProgressBar = true;
                //异步更新数据库
                ThreadProxy.Execute(viewModel._logisticsRuleBLL.UpdateLogistucsChannelRulePriority,
                    viewModel._logisticsRuleBLL.ChannelRules, CallbackMethod);
                this.isColumnConvert = false;
            }
        }

        /// <summary>
        /// The rule is fetched again by SeqId in the background, and UpdateCallBack opens the
        /// editor with the fetched copy rather than with the row object.
        /// </summary>
        private void Update_Click(object sender, RoutedEventArgs e)
        {
            viewModel.IsWaiting = true;
            Hyperlink hy = sender as Hyperlink;
            LogistucsChannelRuleModel rule = hy.Tag as LogistucsChannelRuleModel;
            ThreadProxy.Execute<int, LogistucsChannelRuleModel>(viewModel._logisticsRuleBLL.GetChannelRuleById, rule.SeqId, UpdateCallBack);
        }

        private void UpdateCallBack(ThreadProxyCallbackResult result)
        {
            viewModel.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                // When the lookup returns null, no dialog opens and no message is shown.
                if (result.Result != null)
                {
                    var template = result.Result as LogistucsChannelRuleModel;
                    ChannelRule tg = new ChannelRule(this.ShopType, template, false);
                    tg.ShowDialog();
                }
            }
        }

        /// <summary>
        /// The editor gets a null template and receives the row's rule as the fourth argument, so
        /// it opens from an existing rule.
        /// </summary>
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink hy = sender as Hyperlink;
            LogistucsChannelRuleModel rule = hy.Tag as LogistucsChannelRuleModel;
            ChannelRule channel_Rule = new ChannelRule(this.ShopType, null, false, rule);
            channel_Rule.ShowDialog();
        }

        /// <summary>
        /// The dragged rule is the payload from Image_PreviewMouseLeftButtonDown, and the drop
        /// target's rule comes from the DataContext of an Image or a Border. Dropping a rule on
        /// itself, or a drop with a missing payload or target, does nothing.
        /// </summary>
        private void Image_Drop(object sender, DragEventArgs e)
        {
            LogistucsChannelRuleModel columnData = e.Data.GetData(typeof(LogistucsChannelRuleModel)) as LogistucsChannelRuleModel;
            LogistucsChannelRuleModel targetData = null;
            if (sender is Image)
            {
                Image img = sender as Image;
                targetData = img.DataContext as LogistucsChannelRuleModel;
            }
            else if (sender is Border)
            {
                Border target = (sender as Border);
                targetData = target.DataContext as LogistucsChannelRuleModel;
            }
            if (columnData != null && targetData != null)
            {
                if (columnData != targetData)
                {
                    this.isColumnConvert = true;
                    //这里执行在客户端页面上更新优先级
                    this.viewModel._logisticsRuleBLL.UpdateLogistucsChannelRulePriority(targetData, columnData, this.viewModel._logisticsRuleBLL.ChannelRules);
                    int i = 1;
                    foreach (LogistucsChannelRuleModel item in this.viewModel._logisticsRuleBLL.ChannelRules)
                    {
                        item.Priority = i;
                        i++;
                    }
                    viewModel.IsWaiting = true;
                    ThreadProxy.Execute(viewModel._logisticsRuleBLL.UpdateLogistucsChannelRulePriority, this.viewModel._logisticsRuleBLL.ChannelRules, CallbackMethod);
                    this.isColumnConvert = false;
                }
            }
        }

        private void Image_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag starts only while the left button is pressed on an Image. The row's
            // DataContext is the payload that Image_Drop reads back by type.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                if (sender is Image)
                {
                    Image o = sender as Image;
                    //获取当前列信息
                    var data = o.DataContext;
                    DragDrop.DoDragDrop(o, o.DataContext, DragDropEffects.Move);
                }
            }
        }

        /// <summary>
        /// Filters channel rules by enable status alone, with no ShopType check. Null items are
        /// rejected.
        /// </summary>
        private void listView1_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item != null)
            {
                LogistucsChannelRuleModel o = e.Item as LogistucsChannelRuleModel;
                switch (viewModel.SelectedStatus)
                {
                    case Categorie.All:
                        e.Accepted = true;
                        break;
                    case Categorie.Enabled:
                        e.Accepted = o.IsEnable;
                        break;
                    case Categorie.NotEnabled:
                        e.Accepted = !o.IsEnable;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                e.Accepted = false;
            }
        }

        #endregion

        /// <summary>
        /// 单审编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // Review rules are always edited with ShopType.Ali, while order rules use the window's
            // ShopType. Passing false as the last argument means edit, whereas CopyRule_Click
            // passes true.
            OrderRuleModel orderRule = (OrderRuleModel)(sender as Hyperlink).Tag;
            switch (viewModel.SelectedCount.RuleState)
            {
                case RuleEnum.SingleTrialRule:
                    AddExamineRule addExamineRule = new AddExamineRule(ShopType.Ali, orderRule, false);
                    addExamineRule.ShowDialog();
                    break;
                case RuleEnum.OrderRule:
                    OrderRulesEditor AddOrderRule = new OrderRulesEditor(this.ShopType, orderRule);
                    AddOrderRule.ShowDialog();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 删除订单规则
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation using the rule's name, then deletes by OrderFilter.Id in the
            // background.
            OrderRuleModel orderRule = (OrderRuleModel)(sender as Hyperlink).Tag;
            if (MessageBoxHelper.ConfirmYesNo("确定删除(" + orderRule.OrderFilter.Name + ")?"))
            {
                this.viewModel.IsWaiting = true;
                this.viewModel.WaitMessage = "正在删除，请稍后...";
                ThreadProxy.Execute(viewModel._orderRuleBLL.DeleteOrdertRuless, orderRule.OrderFilter.Id, DefaultCallBack);
            }
        }

        /// <summary>
        /// 默认回调方法
        /// </summary>
        /// <param name="result"></param>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            this.viewModel.IsWaiting = false;
            this.viewModel.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                if (result.Result is bool)
                {
                    bool? b = result.Result as bool?;
                    if (b == true)
                    {
                        this.viewModel.ReCount();
                        MessageBoxHelper.ShowMessage("删除成功");
                    }
                }
            }
        }


        #region 订单与审单规则过滤

        /// <summary>
        /// Works in two stages for rules of the window's ShopType. First the selected kind decides
        /// the filter type (ExamineFilter for review rules, TOneFilter for order rules). Then, if
        /// the item is still accepted, the enable status is applied. For example, an enabled
        /// TOneFilter rule with status Enabled passes under OrderRule but fails the first stage
        /// under SingleTrialRule.
        /// </summary>
        private void listView2_Filter(object sender, FilterEventArgs e)
        {
            if (e.Item != null)
            {
                OrderRuleModel o = e.Item as OrderRuleModel;
                if (o.OrderFilter.ShopType == this.ShopType)
                {
                    switch (viewModel.SelectedCount.RuleState)
                    {
                        case RuleEnum.SingleTrialRule:
                            e.Accepted = o.FilterType == JSON.GTA.API.Contract.Entity.Filter.FilterType.ExamineFilter;
                            break;
                        case RuleEnum.OrderRule:
                            e.Accepted = o.FilterType == JSON.GTA.API.Contract.Entity.Filter.FilterType.TOneFilter;
                            break;
                        default:
                            break;
                    }
                    if (e.Accepted)
                    {
                        switch (viewModel.SelectedStatus)
                        {
                            case Categorie.All:
                                e.Accepted = true;
                                break;
                            case Categorie.Enabled:
                                e.Accepted = o.OrderFilter.IsEnable;
                                break;
                            case Categorie.NotEnabled:
                                e.Accepted = !o.OrderFilter.IsEnable;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    e.Accepted = false;
                }
            }
            else
            {
                e.Accepted = false;
            }
        }

        private void SelectAll2_Click(object sender, RoutedEventArgs e)
        {
            // The header checkbox selects or clears every row of listView2.
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView2.SelectAll();
            }
            else
            {
                this.listView2.UnselectAll();
            }
        }

        /// <summary>
        /// 新增规则
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Opens the creation dialog for the selected kind and reloads that kind's data only
            // when the dialog returns true.
            RuleEnum ruleState = this.viewModel.SelectedCount.RuleState;
            switch (ruleState)
            {
                case RuleEnum.SingleTrialRule:
                    AddExamineRule addExamineRule = new AddExamineRule(ShopType.Ali, null, false);
                    if (addExamineRule.ShowDialog() == true)
                    {
                        viewModel.GetOrderRules();
                    }
                    break;
                case RuleEnum.LogisticsRule:
                    ChannelRule ChannelRule = new ChannelRule(this.ShopType, null, false);
                    if (ChannelRule.ShowDialog() == true)
                    {
                        viewModel.Refresh();
                    }
                    break;
                case RuleEnum.OrderRule:
                    OrderRulesEditor orederRule = new OrderRulesEditor(this.ShopType, null);
                    if (orederRule.ShowDialog() == true)
                    {
                        viewModel.GetOrderRules();
                    }
                    break;
                default:
                    break;
            }


        }

        /// <summary>
        /// 刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            // Reloads only the data behind the selected kind: channel rules for logistics, order
            // rules otherwise.
            switch (viewModel.SelectedCount.RuleState)
            {
                case RuleEnum.LogisticsRule:
                    viewModel.Refresh();
                    break;
                case RuleEnum.SingleTrialRule:
                case RuleEnum.OrderRule:
                    viewModel.GetOrderRules();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        ///  删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Delete1_Click(object sender, RoutedEventArgs e)
        {
            // Deletes by SeqId after confirmation, and reuses DefaultCallBack for the result
            // message and the recount.
            LogistucsChannelRuleModel rule = (sender as Hyperlink).Tag as LogistucsChannelRuleModel;

            if (MessageBoxHelper.ConfirmYesNo("确定删除(" + rule.Name + ")?"))
            {
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "正在删除数据，请稍后...";
                ThreadProxy.Execute(viewModel._logisticsRuleBLL.DeleteChannelRule, rule.SeqId, DefaultCallBack);
            }
        }

        #endregion

        private void RuleEnable_Click(object sender, RoutedEventArgs e)
        {
            CheckBox CheckBox = sender as CheckBox;
            OrderRuleModel rule = CheckBox.Tag as OrderRuleModel;
            viewModel.IsWaiting = true;
            // The whole model is passed to SetEnableOrderRule in the background. The callback only
            // clears the waiting flag and reports errors; nothing is reloaded or recounted.
            ThreadProxy.Execute(SetEnableOrderRule, rule, (result) =>
            {
                viewModel.IsWaiting = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error);
                }
            });
        }

        

        /// <summary>
        /// 复制审单规则
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void CopyRule_Click(object sender, RoutedEventArgs e)
        {
            // Opens the same editors as Edit_Click but passes true as the last argument, so the
            // dialog works on a copy of the rule.
            OrderRuleModel orderRule = (OrderRuleModel)(sender as Hyperlink).Tag;
            switch (viewModel.SelectedCount.RuleState)
            {
                case RuleEnum.SingleTrialRule:
                    AddExamineRule addExamineRule = new AddExamineRule(ShopType.Ali, orderRule, true);
                    addExamineRule.ShowDialog();
                    break;
                case RuleEnum.OrderRule:
                    OrderRulesEditor AddOrderRule = new OrderRulesEditor(this.ShopType, orderRule, true);
                    AddOrderRule.ShowDialog();
                    break;
                default:
                    break;
            }
        }
    }

}
