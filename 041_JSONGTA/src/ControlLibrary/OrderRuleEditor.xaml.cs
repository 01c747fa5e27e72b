/*
 * Modal editor for one order rule, either new or loaded from an existing rule, backed by
 * EditorOrderRulesViewModels. When editing, the full rule is fetched by filter Id on a background
 * thread and pushed into the view model with SetValue; when copying, the Id is reset first.
 * Submit_Click checks the name, filter items and actions, then saves in the background. A
 * successful save closes the dialog with DialogResult true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// OrderRulesEditor.xaml 的交互逻辑
    /// </summary>
    public partial class OrderRulesEditor : BaseWindow
    {
        private EditorOrderRulesViewModels viewModels;

        /// <summary>
        /// 规则编辑器
        /// </summary>
        /// <param name="aliOrderRules">规则实体,如果不为NULL表示修改</param>
        /// <param name="shopType">当前店铺类型</param>
        /// <param name="isCopy">仅当aliOrderRules不为null才有效</param>
        public OrderRulesEditor(ShopType shopType, OrderRuleModel aliOrderRules = null, bool isCopy = false)
        {
            InitializeComponent();

            if (aliOrderRules == null)
                this.Title = "新增订单规则";
            else
                this.Title = "编辑订单规则";

            // The view model is built from the passed rule at once, so bindings have that rule
            // before the full one arrives from the background load.
            this.DataContext = viewModels = new EditorOrderRulesViewModels(aliOrderRules, shopType);
            
            //加载规则信息
            if (aliOrderRules != null)
            {
                viewModels.IsWaiting = true;
                ThreadProxy.Execute<OrderRuleModel>(()=> 
                {
                    return OrderRuleBLL.Current.GetOrderRuleById(aliOrderRules.OrderFilter.Id);
                }, ( result) => 
                {
                    viewModels.IsWaiting = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);
                    }
                    if (result.Result != null)
                    {
                        OrderRuleModel model = result.Result as OrderRuleModel;
                        if (isCopy)
                        {
                            // Clearing the Id to 0 is the only difference between copy and edit in
                            // this window.
                            model.OrderFilter.Id = 0;
                        }
                        viewModels.SetValue(model);
                    }
                    else
                    {
                        // When no rule comes back, whether or not an error was shown, the
                        // stackPanel and txtDelete elements are made visible.
                        this.stackPanel.Visibility = Visibility.Visible;
                        this.txtDelete.Visibility = Visibility.Visible;
                    }
                });
            }
        }
        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order: Error must be blank, the filter must have at least one item,
            // and at least one of notes, products and tags must be set. The first failure shows
            // its message and nothing is saved.
            if (string.IsNullOrWhiteSpace(viewModels.Error))
            {
                if (viewModels.OrderRules.OrderFilter.OrderFilterItems == null ||
                    viewModels.OrderRules.OrderFilter.OrderFilterItems.Length == 0)
                {
                    MessageBoxHelper.ShowMessage("请至少选择一项筛选条件");
                    return;
                }
                if (string.IsNullOrWhiteSpace(viewModels.OrderRules.Notes) && 
                    (viewModels.OrderRules.Products == null || !viewModels.OrderRules.Products.Any()) && 
                    (viewModels.OrderRules.Tags == null || !viewModels.OrderRules.Tags.Any()))
                {
                    MessageBoxHelper.ShowMessage("请至少添加一项要执行的操作！");
                    return;
                }
                viewModels.IsWaiting = true;
                viewModels.WaitMessage = "正在保存数据，请稍后...";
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
                return;
            }
            // Only a true bool closes the dialog with DialogResult true; a false result leaves the
            // window open with no message.
            if (obj.Result is bool && (bool)(obj.Result))
            {
                //显示保存成功提示
                MessageBoxHelper.ShowMessage("保存成功");
                this.DialogResult = true;
            }

        }
        /// <summary>添加标记</summary>
        private void AddTags_Click(object sender, RoutedEventArgs e)
        {
            var window = new SelectMarks(true, false, null, null, null);
            window.Owner = this;
            window.Title = "请选择将要筛选的标记";

            var dialogResult = window.ShowDialog();
            if (dialogResult == true)
            {
                var marks = window.GetSelectedMarks();
                foreach (var mark in marks)
                {
                    // Marks already present with the same SeqId are skipped, so choosing a mark
                    // again does not duplicate it.
                    if (!viewModels.OrderRules.Tags.Contains(m => m.SeqId == mark.SeqId))
                        viewModels.OrderRules.Tags.Add(mark);
                }
            }
        }
        /// <summary>删除列表行</summary>
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Generic row removal: CommandTarget must be an ItemsControl whose ItemsSource is an
            // IList, and CommandParameter is the row item removed from it.
            var button = (Button)sender;
            ((button.CommandTarget as ItemsControl).ItemsSource as System.Collections.IList).Remove(button.CommandParameter);
        }
        private void AddProduct_Click(object sender, RoutedEventArgs e)
        {
            // The dialog gets a new collection holding the current products, so its changes reach
            // the rule only on confirmation, when Products is replaced below.
            var window = new AddInventoryProduct(new System.Collections.ObjectModel.ObservableCollection<API.Contract.Product>(viewModels.OrderRules.Products));
            var dialogResult = window.ShowDialog();
            if (dialogResult == true)
            {
                viewModels.OrderRules.Products = window.Products;
            }
        }
    }
}
