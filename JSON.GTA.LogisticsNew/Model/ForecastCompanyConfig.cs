/*
 * Holds the forecast settings for one online-shipping channel: the channel code, the logistics
 * companies that can receive its forecast with their receiving channels, and the accounts to
 * forecast with. The chosen company and the chosen account are properties that raise
 * PropertyChanged, so a data-bound view follows the user's picks. ForecastSupportConfig renders as
 * its company's description text.
 */
using System.Collections.Generic;
using System.ComponentModel;
using JSON.GTA;
using JSON.GTA.API.Contract.Entity;
using Willv.Logistics.Sdk.Enums;

namespace JSON.GTA.LogisticsNew.Model
{
    /// <summary>
    /// 一个能接收预报的物流公司及其渠道
    /// </summary>
    public class ForecastSupportConfig
    {
        public LogisticsCompanyEnum CompanyCode { get; set; }

        /// <summary>
        /// 该物流公司接收预报的渠道
        /// </summary>
        public string ChannelCode { get; set; }

        public override string ToString()
        {
            // The display text comes from the enum value's description through GetDescription, so
            // a list bound to these items shows that text instead of the raw enum name.
            return CompanyCode.GetDescription();
        }
    }

    /// <summary>
    /// 速卖通线上发货的一个渠道（SmtChannelCode）要预报给哪家物流公司、用哪个账号（预报设置，保存在设置
    /// “支持其他物流公司预报”中）
    /// </summary>
    public class ForecastCompanyConfig : INotifyPropertyChanged
    {
        public string SmtChannelCode { get; set; }

        public List<ForecastSupportConfig> ForecastSupportList { get; set; }

        /// <summary>
        /// Only SelectCompany and SelectAccount raise PropertyChanged. SmtChannelCode and both
        /// lists are plain auto-properties, so replacing them after binding does not refresh the
        /// view.
        /// </summary>
        private ForecastSupportConfig _selectCompany;

        public ForecastSupportConfig SelectCompany
        {
            get { return _selectCompany; }
            set
            {
                _selectCompany = value;
                OnPropertyChanged("SelectCompany");
            }
        }

        public List<LogisticsCompanyAccount> Accounts { get; set; }

        private LogisticsCompanyAccount _selectAccount;

        public LogisticsCompanyAccount SelectAccount
        {
            get { return _selectAccount; }
            set
            {
                _selectAccount = value;
                OnPropertyChanged("SelectAccount");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local before the null check, so a subscriber that
            // unsubscribes on another thread between the check and the call cannot cause a
            // NullReferenceException.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
