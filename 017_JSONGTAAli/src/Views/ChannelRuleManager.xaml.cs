/*
 * Lists one platform's channel rules and lets the user add, edit, copy, delete, enable or disable
 * them. Each change runs in the background through the shared _ruleBLL and then calls Reload.
 * Reload refreshes the rules, keeps those whose filter matches ShopType or that have no filter,
 * and orders them by Priority. Rules replaces the collection and raises PropertyChanged, so the
 * bound list refreshes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity.LogisticsRule;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 快捷物流的渠道分配规则列表（一个平台的）：新建、编辑、复制（ChannelRule 窗口）、删除、启用/停用，
    /// 规则由 035 OrderLogisticsRuleBLL 读写。
    /// </summary>
    public partial class ChannelRuleManager : INotifyPropertyChanged
    {
        /// <summary>
        /// One BLL instance is shared by loading, deleting and enabling.
        /// </summary>
        private readonly OrderLogisticsRuleBLL _ruleBLL = OrderLogisticsRuleBLL.CreateInstances();

        public ChannelRuleManager(ShopType shopType)
        {
            InitializeComponent();
            ShopType = shopType;
            DataContext = this;
            Reload();
        }

        public ShopType ShopType { get; private set; }

        private ObservableCollection<LogistucsChannelRuleModel> _rules;

        /// <summary>
        /// 本平台的规则（按优先级）
        /// </summary>
        public ObservableCollection<LogistucsChannelRuleModel> Rules
        {
            get { return _rules; }
            private set
            {
                _rules = value;
                // Replacing the collection raises PropertyChanged, because the binding only sees a
                // new collection through this notification.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("Rules"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Reload()
        {
            ThreadProxy.Execute(() =>
            {
                _ruleBLL.RefreshNoAsy();
                // Rules with no OrderFilter are shown for every platform.
                return _ruleBLL.ChannelRules.Where(r => r.OrderFilter == null || r.OrderFilter.ShopType == ShopType).OrderBy(r => r.Priority).ToList();
            }, (ThreadProxyCallbackResult result) =>
            {
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                else
                    Rules = new ObservableCollection<LogistucsChannelRuleModel>((System.Collections.Generic.List<LogistucsChannelRuleModel>)result.Result);
            });
        }

        private LogistucsChannelRuleModel[] SelectedRules
        {
            get { return listView.SelectedItems.Cast<LogistucsChannelRuleModel>().ToArray(); }
        }

        /// <summary>
        /// Pass rule to edit it. Pass only copyFrom to create a prefilled copy. Pass neither for a
        /// blank rule. The list reloads only when the dialog returns true.
        /// </summary>
        private void Open(LogistucsChannelRuleModel rule, LogistucsChannelRuleModel copyFrom)
        {
            if (new ChannelRule(ShopType, rule, false, copyFrom) { Owner = this }.ShowDialog() == true)
            {
                Reload();
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            Open(null, null);
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            var rule = listView.SelectedItem as LogistucsChannelRuleModel;
            if (rule == null)
            {
                MessageBoxHelper.ShowMessage("请选择一条规则");
                return;
            }
            Open(rule, null);
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            var rule = listView.SelectedItem as LogistucsChannelRuleModel;
            if (rule == null)
            {
                MessageBoxHelper.ShowMessage("请选择一条规则");
                return;
            }
            Open(null, rule);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var rules = SelectedRules;
            if (rules.Length == 0 || !MessageBoxHelper.ConfirmYesNo("确定删除选中的规则吗？"))
                return;
            // Rules are deleted one at a time. An exception stops the remaining deletes, but
            // AfterChange still reloads.
            ThreadProxy.Execute(() =>
            {
                foreach (var rule in rules)
                    _ruleBLL.DeleteChannelRule(rule.SeqId);
            }, result => AfterChange(result));
        }

        private void SetEnable(bool isEnable)
        {
            var ids = SelectedRules.Select(r => r.SeqId).ToArray();
            // With nothing selected, no call is made and nothing is shown.
            if (ids.Length == 0)
                return;
            ThreadProxy.Execute(() => { _ruleBLL.SetEnableRule(isEnable, false, ids); }, result => AfterChange(result));
        }

        private void AfterChange(ThreadProxyCallbackResult result)
        {
            if (result.HasError)
                MessageBoxHelper.ShowMessage(result.Error.Message);
            // Reloads even after an error, so the list shows what was actually saved.
            Reload();
        }

        private void Enable_Click(object sender, RoutedEventArgs e)
        {
            SetEnable(true);
        }

        private void Disable_Click(object sender, RoutedEventArgs e)
        {
            SetEnable(false);
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            Reload();
        }
    }
}
