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
    /// and state, the logistics company the matching orders are submitted to with the company's own
    /// submit and print parameters (066 LogisticsBLL.CreateSubmitParameters/CreatePrintParameters of
    /// that company; they travel as JSON in LogisticsRule.LogisticsSubmitParameter /
    /// LogisticsPrintParameter, read back the same way), and the platform shipping method the rule
    /// writes back.
    /// </summary>
    public class UcLogisticParmAndWayViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly LogisticsRule _rule;
        private LogisticsCompany _company;
        private SubmitParameterBase _logisticsParameter;
        private PrintParameterBase _printParameter;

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
            if (_company != LogisticsCompany.None)
                CreateParameters(_rule.LogisticsSubmitParameter, _rule.LogisticsPrintParameter);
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
                if (_company == value)
                    return;
                _company = value;
                if (value == LogisticsCompany.None)
                {
                    LogisticsParameter = null;
                    PrintParameter = null;
                }
                else
                {
                    CreateParameters(null, null);
                }
                OnPropertyChanged("Company");
            }
        }

        public SubmitParameterBase LogisticsParameter
        {
            get { return _logisticsParameter; }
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
                var errors = new[] { this["Name"], this["Company"] };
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
                }
                return string.Empty;
            }
        }

        private void CreateParameters(string submitJson, string printJson)
        {
            var bll = JSON.GTA.Logistics.LogisticsBLL.CreateInstance(_company);
            LogisticsParameter = string.IsNullOrWhiteSpace(submitJson) ? bll.CreateSubmitParameters() : bll.CreateSubmitParameters(submitJson);
            var print = bll.CreatePrintParameters();
            if (print != null && !string.IsNullOrWhiteSpace(printJson))
                JsonConvert.PopulateObject(printJson, print);
            PrintParameter = print;
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
