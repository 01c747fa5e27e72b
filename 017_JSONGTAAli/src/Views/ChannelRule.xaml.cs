/*
 * Edits one logistics channel rule, which is bound through DataContext along with the filter and
 * logistics lists. Save checks the rule's Error text first, then saves it in the background and
 * closes with true on success.
 */
using System.Collections.Generic;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Entity.LogisticsRule;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 渠道分配规则（订单按筛选条件分到物流渠道）：新建、编辑 rule，或以 copyFrom 为底新建一条；
    /// 保存交给 035 OrderLogisticsRuleBLL。isReadOnly 时只看不存。
    /// </summary>
    public partial class ChannelRule
    {
        public ChannelRule(ShopType shopType, LogistucsChannelRuleModel rule, bool isReadOnly, LogistucsChannelRuleModel copyFrom = null)
        {
            InitializeComponent();
            ShopType = shopType;
            if (rule == null)
            {
                rule = new LogistucsChannelRuleModel();
                // copyFrom is used only when no rule is given. Editing an existing rule ignores
                // it.
                if (copyFrom != null)
                {
                    rule.Name = copyFrom.Name;
                    rule.Priority = copyFrom.Priority;
                    rule.IsEnable = copyFrom.IsEnable;
                    rule.OrderFilter = copyFrom.OrderFilter;
                    rule.LogisticsId = copyFrom.LogisticsId;
                    // LogisticsIds gets a new list, so edits to the copy do not change the source
                    // rule's list. The other values are assigned directly.
                    rule.LogisticsIds = copyFrom.LogisticsIds == null ? null : new List<int>(copyFrom.LogisticsIds);
                    rule.IsContainsBattery = copyFrom.IsContainsBattery;
                    rule.IsAneroidMarkup = copyFrom.IsAneroidMarkup;
                    rule.IsOnlyBattery = copyFrom.IsOnlyBattery;
                    rule.IsBreakable = copyFrom.IsBreakable;
                    rule.ContainsSpecialGoods = copyFrom.ContainsSpecialGoods;
                }
            }
            Rule = rule;
            Filters = OrderFilterRuleBLL.CreateInstances().Filters;
            Logisticses = Ali.BLL.LogisticsBLL.EnsureInstance().AllLogisticses;
            // In read-only mode Save stays disabled, so the rule cannot be saved.
            btnSave.IsEnabled = !isReadOnly;
            DataContext = this;
        }

        public ShopType ShopType { get; private set; }

        public LogistucsChannelRuleModel Rule { get; private set; }

        public IEnumerable<OrderFilterModel> Filters { get; private set; }

        public IEnumerable<MemberAliLogisticsWay> Logisticses { get; private set; }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // A non-empty Error blocks saving and is shown to the user.
            string error = Rule.Error;
            if (!string.IsNullOrEmpty(error))
            {
                MessageBoxHelper.ShowMessage(error);
                return;
            }
            btnSave.IsEnabled = false;
            ThreadProxy.Execute(OrderLogisticsRuleBLL.CreateInstances().SaveRuleData, Rule, result =>
            {
                // Save is re-enabled on both outcomes, so after an error the user can fix the rule
                // and retry.
                btnSave.IsEnabled = true;
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                else
                    DialogResult = true;
            });
        }
    }
}
