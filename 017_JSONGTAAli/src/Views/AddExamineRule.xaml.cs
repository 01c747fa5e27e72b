/*
 * Shows a dialog for creating, editing or copying an examine-order rule, and binds it to an
 * AddExamineRuleViewModels instance. When an existing rule is passed, the constructor fetches a
 * fresh copy through ThreadProxy and loads it into the view model, showing a wait state meanwhile.
 * Submit_Click validates the input, then runs the view model's Submit through ThreadProxy.
 * CallbackMethod closes the dialog with a true result only on a confirmed save.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 审单规则
    /// </summary>
    public partial class AddExamineRule : BaseWindow
    {
        AddExamineRuleViewModels viewModels;

        /// <summary>
        /// 弹出审单规则
        /// </summary>
        /// <param name="shopType"></param>
        /// <param name="aliOrderRules"></param>
        public AddExamineRule(ShopType shopType, OrderRuleModel aliOrderRules = null, bool isCopy = false)
        {
            InitializeComponent();
            if (aliOrderRules == null)
            {
                this.Title = "新增审单规则";
            }
            else
            {
                this.Title = "编辑审单规则"; ;
            }
            // The passed rule is shown at once, then replaced by the server copy when the lookup
            // returns.
            DataContext = viewModels = new AddExamineRuleViewModels(aliOrderRules, shopType);
            if (aliOrderRules != null)
            {
                viewModels.IsWaiting = true;
                ThreadProxy.Execute(() => OrderRuleBLL.Current.GetOrderRuleById(aliOrderRules.OrderFilter.Id), result =>
                {
                    viewModels.IsWaiting = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    if (result.Result != null)
                    {
                        var orderRule = result.Result as OrderRuleModel;
                        // For a copy, the Id is cleared to 0 so the loaded rule no longer carries
                        // the source rule's id.
                        if (isCopy) orderRule.OrderFilter.Id = 0;
                        viewModels.SetValue(orderRule);
                    }
                    else
                    {
                        // Reached when the lookup returns no rule, including after an error; the
                        // stackPanel and txtDelete controls are revealed instead of loading data.
                        stackPanel.Visibility = System.Windows.Visibility.Visible;
                        txtDelete.Visibility = System.Windows.Visibility.Visible;
                    }
                });
            }

        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {

            // The function use is recorded on every click, before any validation.
            FunctionRecord.Current.Record(GtaFunctions.OrderRule_Edit); if (String.IsNullOrWhiteSpace(viewModels.Error))
            {
                if (viewModels.OrderRules.OrderFilter.OrderFilterItems == null ||
                    viewModels.OrderRules.OrderFilter.OrderFilterItems.Length == 0)
                {
                    MessageBoxHelper.ShowMessage("请至少选择一项筛选条件");
                    return;
                }

                viewModels.IsWaiting = true;
                viewModels.WaitMessage = "正在保存数据，请稍后...";
                // IsWaiting stays true until CallbackMethod resets it.
                ThreadProxy.Execute(viewModels.Submit, CallbackMethod);
            }
            else
            {
                MessageBoxHelper.ShowMessage(viewModels.Error);
            }

        }

        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            viewModels.IsWaiting = false;
            viewModels.WaitMessage = string.Empty;

            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else if (obj.Result is bool && (bool)obj.Result == true)
            {
                // Only a boxed true result reaches here; a false or non-bool result leaves the
                // dialog open with no message.
                MessageBoxHelper.ShowMessage("保存成功");
                this.DialogResult = true;
            }
        }
    }
}
