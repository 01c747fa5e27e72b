/*
 * Window that lists the order rules held by the shared OrderRuleBLL.Current instance, which is
 * also its DataContext, and shows only the rules whose ShopType matches the window's. Adding and
 * editing open OrderRulesEditor dialogs. Deleting sets the BLL's wait flags, passes the work to
 * ThreadProxy and clears the flags in DefaultCallBack. Selected rules can be shared through a
 * generated password, and rules can be imported from one, after which the list is reloaded.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using JSON.GTA.BLL;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary.OrderRule;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// OrderRulesMamager.xaml 的交互逻辑
    /// </summary>
    public partial class OrderRulesMamager : BaseWindow
    {
        private OrderRuleBLL _orderRulesBLL;

        private ShopType ShopType { get; set; }

        public OrderRulesMamager(ShopType shopType)
        {
            InitializeComponent();
            ShopType = shopType;
            // Binding goes to the shared BLL instance, and the rules are requested right after, so
            // the list starts filled.
            this.DataContext = _orderRulesBLL = OrderRuleBLL.Current;

            _orderRulesBLL.GetOrderRules();
        }

        private void AddRule_Click(object sender, RoutedEventArgs e)
        {
            OrderRulesEditor editor = new OrderRulesEditor(ShopType,null,false);

            editor.ShowDialog();
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            var hylink = (sender as Hyperlink);
            OrderRuleModel ruleModel = (OrderRuleModel)hylink.Tag;
            OrderRulesEditor editor = new OrderRulesEditor(ShopType, ruleModel, false);

            editor.ShowDialog();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var hylink = (sender as Hyperlink);
            OrderRuleModel ruleModel = (OrderRuleModel)hylink.Tag;

            if (MessageBoxHelper.ConfirmYesNo($"确定删除({ruleModel .OrderFilter.Name})?"))
            {
                // The wait state set here is cleared in DefaultCallBack whatever the outcome.
                this._orderRulesBLL.IsWaiting = true;
                this._orderRulesBLL.WaitMessage = "正在删除，请稍后...";

                // DeleteOrdertRuless receives the rule id, and DefaultCallBack receives its
                // outcome.
                ThreadProxy.Execute(_orderRulesBLL.DeleteOrdertRuless, ruleModel.OrderFilter.Id, DefaultCallBack);

            }

        }

        /// <summary>
        /// Ends the wait state and then reports the outcome: the error message, or a success notice
        /// only when Result is the boolean true; false or a non-boolean result shows nothing.
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            _orderRulesBLL.IsWaiting = false;
            _orderRulesBLL.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else
            {
                if (result.Result is bool && (bool)result.Result)
                {
                    MessageBoxHelper.ShowMessage("删除成功");
                }
            }
        }

        /// <summary>
        /// Accepts only OrderRuleModel items for this window's ShopType, so rules of other shop
        /// types stay hidden.
        /// </summary>
        private void listView_Filter(object sender, JSON.GTA.Controls.FilterEventArgs e)
        {
            OrderRuleModel orderRuleModel = e.Item as OrderRuleModel;
            if (orderRuleModel != null)
            {
                if (orderRuleModel.OrderFilter.ShopType == this.ShopType)
                {
                    e.Accepted = true;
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

        private void GeneratePassword_Click(object sender, RoutedEventArgs e)
        {
            OrderRuleModel[] selectItems = this.listView.GetSelectedItems<OrderRuleModel>();

            // With nothing selected, a prompt is shown instead of the dialog.
            if (selectItems.IsEmptyAndGreaterThanZero())
            {
                int[] ids = selectItems.Select(o => o.OrderFilter.Id).ToArray();

                // Sharing is capped at 100 ids: selecting 130 rules shows a notice and keeps the
                // first 100 in selection order.
                if (ids.Length > 100)
                {
                    MessageBoxHelper.ShowMessage("分享的规则超过100,已自动取前100个");
                    ids = ids.Take(100).ToArray();
                }

                // The same dialog is opened here with true and the ids, and in
                // PasswordImport_Click with false and null.
                OrderRulePassWord orderRulePW = new OrderRulePassWord(true, ids, false);


                orderRulePW.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择需要分享的规则");
            }
        }

        private void PasswordImport_Click(object sender, RoutedEventArgs e)
        {

            OrderRulePassWord orderRulePW = new OrderRulePassWord(false, null, false);


            // The rules are reloaded only when the import dialog returns true.
            if (orderRulePW.ShowDialog() == true)
            {
                this._orderRulesBLL.GetOrderRules();
            }
        }

        /// <summary>
        /// Header checkbox: checked selects every row, unchecked clears the selection.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            CheckBox SelectAll = (CheckBox)sender;

            if (SelectAll.IsChecked == true)
                this.listView.SelectAll();
            else
                this.listView.UnselectAll();

        }


    }
}
