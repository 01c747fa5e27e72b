/*
 * Holds three Sunyou submit settings: a label flag, a third-party flag and a customer code. Each
 * raises PropertyChanged only on a real change. Both flags start false and the code starts null.
 */
using System.Runtime.Serialization;

namespace JSON.GTA.Logistics
{
    [DataContract]
    public class SunyouSubmitParameter : SubmitParameterBase
    {
        bool hasLabel = false;
        /// <summary>
        /// 条码
        /// </summary>
        [DataMember]
        public bool HasLabel
        {
            get { return this.hasLabel; }
            set
            {
                // Setting the same value again raises no event.
                if (this.hasLabel != value)
                {
                    this.hasLabel = value;
                    OnPropertyChanged("HasLabel");
                }
            }
        }

        bool thirdParty = false;
        /// <summary>
        /// 第三方
        /// </summary>
        [DataMember]
        public bool ThirdParty
        {
            get { return this.thirdParty; }
            set
            {
                if (this.thirdParty != value)
                {
                    this.thirdParty = value;
                    OnPropertyChanged("ThirdParty");
                }
            }
        }

        string saleNo;
        /// <summary>
        /// 客户编码
        /// </summary>
        [DataMember]
        public string SaleNo
        {
            get { return this.saleNo; }
            set
            {
                // Strings compare by content, so an equal string from elsewhere counts as
                // unchanged.
                if (this.saleNo != value)
                {
                    this.saleNo = value;
                    OnPropertyChanged("SaleNo");
                }
            }
        }
    }
}
