using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity.Filter;
using JSON.GTA.Entity;
using Newtonsoft.Json;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 线上发货的快速模板：风险国家表（平台目录下 RiskRates.json：[{"CountryCode","CountryName","Level"}]，
    /// 第一次用到时读出）。
    /// </summary>
    public partial class QuickTemplateBLL : INotifyPropertyChanged
    {
        private static readonly Lazy<QuickTemplateBLL> _instance = new Lazy<QuickTemplateBLL>(() => new QuickTemplateBLL());

        private readonly Lazy<List<LogisticsRiskRate>> _riskRates;

        private QuickTemplateBLL()
        {
            _riskRates = new Lazy<List<LogisticsRiskRate>>(() => ReadRiskRates(Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ali), "RiskRates.json")));
        }

        public static QuickTemplateBLL CreateInstances()
        {
            return _instance.Value;
        }

        /// <summary>
        /// 各国的风险等级（按国家代码查；表中没有的国家无风险等级）
        /// </summary>
        public List<LogisticsRiskRate> RiskRates
        {
            get { return _riskRates.Value; }
        }

        private static List<LogisticsRiskRate> ReadRiskRates(string file)
        {
            if (!File.Exists(file))
                return new List<LogisticsRiskRate>();
            return JsonConvert.DeserializeObject<List<LogisticsRiskRate>>(File.ReadAllText(file)) ?? new List<LogisticsRiskRate>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
