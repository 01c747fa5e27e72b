using System;
using System.ComponentModel;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 可按搜索文字筛选的列表项
    /// </summary>
    public interface IFilter
    {
        bool IsMatch(string searchText);
    }

    /// <summary>
    /// 属性变更通知的基类
    /// </summary>
    public abstract class NotifyPropertyBase : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// 平台的令牌是否已过期（各平台接口程序集实现，按名字加载）
    /// </summary>
    public interface ICheckToken
    {
        bool CheckTokenIsExpiration(OnlineShop shop);
    }

    /// <summary>
    /// 一种货币对人民币的汇率：100 单位该货币折合的人民币
    /// </summary>
    public class ExchangeRate
    {
        public ExchangeRate(string cnName, string enName, decimal rate, decimal realTimeCurrency)
        {
            CnName = cnName;
            EnName = enName;
            Rate = rate;
            RealTimeCurrency = realTimeCurrency;
        }

        public string CnName { get; private set; }

        /// <summary>
        /// 货币代码，如 USD
        /// </summary>
        public string EnName { get; private set; }

        public decimal Rate { get; private set; }

        /// <summary>
        /// 实时汇率
        /// </summary>
        public decimal RealTimeCurrency { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}({1})", CnName, EnName);
        }
    }
}
