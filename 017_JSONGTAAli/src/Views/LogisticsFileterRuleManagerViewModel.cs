/*
 * View model for the platform's logistics rules. The constructor loads them synchronously from the
 * logistics service, sorted for display, and SetEnabled switches one rule on or off through the
 * same service, restoring it if the save fails. Each reload replaces the whole list, which raises
 * the LogisticsRules change notification.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 物流规则管理（旧订单页 OrderManage 的"物流规则"）：平台的物流规则按优先级列出，启用或停用；新增与编辑由打开者的窗口完成后重新读取
    /// </summary>
    public class LogisticsFileterRuleManagerViewModel : INotifyPropertyChanged
    {
        private ObservableCollection<LogisticsRule> _logisticsRules;
        private LogisticsRule _selectedRule;

        public LogisticsFileterRuleManagerViewModel(ShopType shopType)
        {
            ShopType = shopType;
            UpdateAllLogisticsRules();
        }

        public ShopType ShopType { get; private set; }

        /// <summary>
        /// 规则：优先级小的在前，同级的新改的在前
        /// </summary>
        public ObservableCollection<LogisticsRule> LogisticsRules
        {
            get { return _logisticsRules; }
            private set
            {
                _logisticsRules = value;
                OnPropertyChanged("LogisticsRules");
            }
        }

        public LogisticsRule SelectedRule
        {
            get { return _selectedRule; }
            set
            {
                if (_selectedRule != value)
                {
                    _selectedRule = value;
                    OnPropertyChanged("SelectedRule");
                }
            }
        }

        /// <summary>
        /// 从服务重新读取本平台的规则
        /// </summary>
        public void UpdateAllLogisticsRules()
        {
            // Runs on the calling thread. For example, priorities 2, 1, 1, with the two 1s updated
            // at 9:00 and 10:00, list as 1 (10:00), 1 (9:00), 2.
            var rules = ApiClient.GetLogisticsClient().GetRules(ShopType)
                .OrderBy(r => r.PriorityLevel)
                .ThenByDescending(r => r.UpdateTime);
            LogisticsRules = new ObservableCollection<LogisticsRule>(rules);
        }

        /// <summary>
        /// 启用或停用规则；服务未保存时规则保持原样，返回 false
        /// </summary>
        public bool SetEnabled(LogisticsRule rule, bool isEnabled)
        {
            // No service call is made when the state already matches, and that counts as success.
            if (rule.IsEnabled == isEnabled)
            {
                return true;
            }
            // The old time is kept so that a failed save can put the rule back exactly as it was.
            var updateTime = rule.UpdateTime;
            rule.IsEnabled = isEnabled;
            rule.UpdateTime = DateTime.Now;
            if (ApiClient.GetLogisticsClient().UpdateRule(rule))
            {
                return true;
            }
            // Restores the in-memory rule so it again matches what the service holds.
            rule.IsEnabled = !isEnabled;
            rule.UpdateTime = updateTime;
            return false;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
