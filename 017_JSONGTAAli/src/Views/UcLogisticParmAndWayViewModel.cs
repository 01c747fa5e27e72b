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
    /// and state, the logistics company the matching orders are submitted to with its submit
    /// parameters (the company's account and shipping channel) and print parameters (the label
    /// template), and the platform shipping method the rule writes back. The parameters travel as
    /// JSON name/value objects (LogisticsRule.LogisticsSubmitParameter / LogisticsPrintParameter).
    /// </summary>
    public class UcLogisticParmAndWayViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly LogisticsRule _rule;
        private LogisticsCompany _company;
        private string _account;
        private string _channel;
        private string _printTemplate;

        public UcLogisticParmAndWayViewModel(Dispatcher dispatcher, ShopType shopType, LogisticsRule rule)
        {
            Dispatcher = dispatcher;
            ShopType = shopType;
            Companies = Enum.GetValues(typeof(LogisticsCompany)).Cast<LogisticsCompany>().Where(c => c != LogisticsCompany.None).ToArray();
            _rule = rule ?? new LogisticsRule { IsEnabled = true };
            Name = _rule.Name;
            PriorityLevel = _rule.PriorityLevel;
            IsEnabled = _rule.IsEnabled;
            _company = (LogisticsCompany)_rule.LogisticsCompany;
            var submit = ReadParameters(_rule.LogisticsSubmitParameter);
            _account = Value(submit, "Account");
            _channel = Value(submit, "Channel");
            _printTemplate = Value(ReadParameters(_rule.LogisticsPrintParameter), "PrintTemplate");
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

        public LogisticsCompany Company
        {
            get { return _company; }
            set { _company = value; OnPropertyChanged("Company"); }
        }

        /// <summary>
        /// The member's customer account at the logistics company
        /// </summary>
        public string Account
        {
            get { return _account; }
            set { _account = value; OnPropertyChanged("Account"); }
        }

        /// <summary>
        /// The company's shipping channel the orders are submitted with
        /// </summary>
        public string Channel
        {
            get { return _channel; }
            set { _channel = value; OnPropertyChanged("Channel"); }
        }

        public string PrintTemplate
        {
            get { return _printTemplate; }
            set { _printTemplate = value; OnPropertyChanged("PrintTemplate"); }
        }

        public string PlatformLogisticsWay { get; private set; }

        public string PlatformLogisticsRemark { get; private set; }

        public string PlatformTrackingWebsite { get; private set; }

        public Dictionary<string, string> LogisticsParameter
        {
            get { return new Dictionary<string, string> { { "Account", Account ?? string.Empty }, { "Channel", Channel ?? string.Empty } }; }
        }

        public Dictionary<string, string> PrintParameter
        {
            get { return new Dictionary<string, string> { { "PrintTemplate", PrintTemplate ?? string.Empty } }; }
        }

        /// <summary>
        /// The edited rule (the same one when editing): name, priority, state and the company; the
        /// caller adds the filter, the parameters and the platform method
        /// </summary>
        public LogisticsRule ConvertToLogisticsRule()
        {
            _rule.Name = Name;
            _rule.PriorityLevel = PriorityLevel;
            _rule.IsEnabled = IsEnabled;
            _rule.LogisticsCompany = (int)Company;
            return _rule;
        }

        public string Error
        {
            get
            {
                var errors = new[] { this["Name"], this["Company"], this["Channel"] };
                return string.Join(Environment.NewLine, errors.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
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
                    case "Channel":
                        if (string.IsNullOrWhiteSpace(Channel))
                            return "物流渠道不能为空";
                        break;
                }
                return string.Empty;
            }
        }

        private static Dictionary<string, string> ReadParameters(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return new Dictionary<string, string>();
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
        }

        private static string Value(Dictionary<string, string> parameters, string name)
        {
            string value;
            return parameters.TryGetValue(name, out value) ? value : null;
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
