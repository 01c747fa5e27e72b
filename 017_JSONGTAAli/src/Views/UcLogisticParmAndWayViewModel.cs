/*
 * Edits the logistics half of a LogisticsRule. The constructor copies the rule's fields, or those
 * of a new enabled rule, and rebuilds the company parameters from the stored JSON. Changing
 * Company either rebuilds fresh parameters through CreateParameters or clears them for None.
 * CreateParameters also sets _hasAccount, which decides whether AccountSeqId is validated and what
 * ConvertToLogisticsRule saves. ConvertToLogisticsRule writes back into the same rule instance.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// The logistics part of a shipping rule (FrmLogisticsRuleDetailView): the rule's name, priority
    /// and state, the logistics company the matching orders are submitted to, the member's account
    /// there (AccountSeqId, LogisticsClient.GetAccount; 0 when the company needs none), the company's own
    /// submit and print parameters (066 LogisticsBLL.CreateSubmitParameters/CreatePrintParameters of
    /// that company; they travel as JSON in LogisticsRule.LogisticsSubmitParameter /
    /// LogisticsPrintParameter, read back the same way), and the platform shipping method the rule
    /// writes back.
    /// </summary>
    public class UcLogisticParmAndWayViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly LogisticsRule _rule;
        private LogisticsCompany _company;
        private long _accountSeqId;
        private bool _hasAccount;
        private SubmitParameterBase _logisticsParameter;
        private PrintParameterBase _printParameter;

        public UcLogisticParmAndWayViewModel(Dispatcher dispatcher, ShopType shopType, LogisticsRule rule)
        {
            Dispatcher = dispatcher;
            ShopType = shopType;
            // None is left out of the choices, although a loaded rule may still start with None.
            Companies = Enum.GetValues(typeof(LogisticsCompany)).Cast<LogisticsCompany>().Where(c => c != LogisticsCompany.None).ToArray();
            // A null rule becomes a new enabled rule, which ConvertToLogisticsRule later fills and
            // returns.
            _rule = rule ?? new LogisticsRule { IsEnabled = true };
            Name = _rule.Name;
            PriorityLevel = _rule.PriorityLevel;
            IsEnabled = _rule.IsEnabled;
            _company = (LogisticsCompany)_rule.LogisticsCompany;
            _accountSeqId = _rule.AccountSeqId;
            // With None no parameters are built, so _hasAccount stays false and both parameter
            // properties stay null.
            if (_company != LogisticsCompany.None)
                CreateParameters(_rule.LogisticsSubmitParameter, _rule.LogisticsPrintParameter);
            // The platform fields have private setters and are only copied in.
            // ConvertToLogisticsRule does not write them back.
            PlatformLogisticsWay = _rule.PlatformLogisticsWay;
            PlatformLogisticsRemark = _rule.PlatformLogisticsRemark;
            PlatformTrackingWebsite = _rule.PlatformTrackingWebsite;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Dispatcher Dispatcher { get; private set; }

        public ShopType ShopType { get; private set; }

        public LogisticsCompany[] Companies { get; private set; }

        public string Name { get; set; }

        public int PriorityLevel { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// A new company starts from its own empty parameters
        /// </summary>
        public LogisticsCompany Company
        {
            get { return _company; }
            set
            {
                // Reselecting the same company returns early, so the edited parameters survive and
                // no notification is raised.
                if (_company == value)
                    return;
                _company = value;
                if (value == LogisticsCompany.None)
                {
                    // Clearing _hasAccount means a leftover AccountSeqId is neither validated nor
                    // saved.
                    _hasAccount = false;
                    LogisticsParameter = null;
                    PrintParameter = null;
                }
                else
                {
                    // AccountSeqId is not reset on a company change; only _hasAccount is
                    // recomputed, which decides whether the old value still counts. The parameter
                    // notifications fire before "Company".
                    CreateParameters(null, null);
                }
                OnPropertyChanged("Company");
            }
        }

        /// <summary>
        /// The member's account at the company the rule submits with
        /// </summary>
        public long AccountSeqId
        {
            get { return _accountSeqId; }
            // This notifies on every set, even when the value is unchanged.
            set { _accountSeqId = value; OnPropertyChanged("AccountSeqId"); }
        }

        public SubmitParameterBase LogisticsParameter
        {
            get { return _logisticsParameter; }
            // Only CreateParameters and the Company setter assign these, so the bound view sees
            // each rebuild.
            private set { _logisticsParameter = value; OnPropertyChanged("LogisticsParameter"); }
        }

        public PrintParameterBase PrintParameter
        {
            get { return _printParameter; }
            private set { _printParameter = value; OnPropertyChanged("PrintParameter"); }
        }

        public string PlatformLogisticsWay { get; private set; }

        public string PlatformLogisticsRemark { get; private set; }

        public string PlatformTrackingWebsite { get; private set; }

        /// <summary>
        /// The edited rule (the same one when editing): name, priority, state and the company; the
        /// caller adds the filter, the parameters and the platform method
        /// </summary>
        public LogisticsRule ConvertToLogisticsRule()
        {
            // These values go into the rule object itself, so when editing, the caller's rule is
            // changed even before it is saved.
            _rule.Name = Name;
            _rule.PriorityLevel = PriorityLevel;
            _rule.IsEnabled = IsEnabled;
            _rule.LogisticsCompany = (int)Company;
            // When the company needs no account, 0 is stored. For example, an AccountSeqId of 15
            // left from an earlier company is saved as 0.
            _rule.AccountSeqId = _hasAccount ? AccountSeqId : 0;
            return _rule;
        }

        public string Error
        {
            get
            {
                // Messages from the three validated properties are joined one per line with blanks
                // dropped; when all are valid the result is an empty string.
                var errors = new[] { this["Name"], this["Company"], this["AccountSeqId"] };
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Any other column name falls through to an empty string, meaning valid.
                switch (columnName)
                {
                    case "Name":
                        if (string.IsNullOrWhiteSpace(Name))
                            return "规则名称不能为空";
                        break;
                    case "Company":
                        if (Company == LogisticsCompany.None)
                            return "请选择物流公司";
                        break;
                    case "AccountSeqId":
                        // An account is required only when the company has one, and then 0 or a
                        // negative value fails.
                        if (_hasAccount && AccountSeqId <= 0)
                            return "请填写物流账号";
                        break;
                }
                return string.Empty;
            }
        }

        private void CreateParameters(string submitJson, string printJson)
        {
            // The instance is created for the current _company, so callers must assign _company
            // first, as both the constructor and the setter do.
            var bll = JSON.GTA.Logistics.LogisticsBLL.CreateInstance(_company);
            _hasAccount = bll.HasAccount;
            // Blank or whitespace JSON gives the company's default submit parameters; otherwise
            // the JSON overload restores the saved values.
            LogisticsParameter = string.IsNullOrWhiteSpace(submitJson) ? bll.CreateSubmitParameters() : bll.CreateSubmitParameters(submitJson);
            // Print parameters always start from fresh defaults. Saved JSON then overwrites only
            // the properties it contains. If the company returns no print parameters, the saved
            // JSON is ignored and PrintParameter becomes null.
            var print = bll.CreatePrintParameters();
            if (print != null && !string.IsNullOrWhiteSpace(printJson))
                JsonConvert.PopulateObject(printJson, print);
            PrintParameter = print;
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first, so an unsubscribe between the null check and the call
            // cannot leave a null delegate to invoke.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
