/*
 * Holds two extra bindable submit settings for the Qy6 channel: a free-text remark and a
 * currency-unit string. Each setter raises OnPropertyChanged only when string != reports a change,
 * and that comparison is ordinal and case-sensitive, so "usd" to "USD" notifies.
 */
using System.Security.Cryptography;
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 提交参数
    /// </summary>
    public class Qy6SubmitParameter : SubmitParameterBase
    {
        /// <summary>
        /// 其他备注
        /// </summary>
        private string _remark;
        /// <summary>
        /// Null and the empty string differ under !=, so switching between them raises a
        /// notification.
        /// </summary>
        [DataMember]
        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                if (_remark != value)
                {
                    _remark = value;
                    OnPropertyChanged("Remark");
                }
            }
        }

        /// <summary>
        /// 货币单位
        /// </summary>
        private string _moneyUnit;
        [DataMember]
        public string MoneyUnit
        {
            get
            {
                return _moneyUnit;
            }
            set
            {
                if (_moneyUnit != value)
                {
                    _moneyUnit = value;
                    OnPropertyChanged("MoneyUnit");
                }
            }
        }
    }
}
