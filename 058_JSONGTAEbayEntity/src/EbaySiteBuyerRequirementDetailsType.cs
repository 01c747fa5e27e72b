/*
 * Groups one site's buyer-requirement settings: two flags, a list of minimum feedback scores, and
 * nested detail objects for policy violations, item limits, unpaid-item strikes and verified
 * users. The class is Serializable and keeps its PropertyChanged subscribers out of the serialized
 * state. Each setter notifies only when the stored value changes. Nested objects and the array are
 * stored by reference, so changes made inside them are not announced by this class.
 */
using System;
using System.ComponentModel;
namespace JSON.GTA.Ebay.Entity
{
    [Serializable]
    public class EbaySiteBuyerRequirementDetailsType : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// The handler field is not serialized, so listeners attached before serialization are
        /// absent after deserialization.
        /// </summary>
        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// 通知UI属性发生了变化
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // Raising is skipped when nothing is subscribed; otherwise the event passes this
            // instance and the setter's literal property name.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Properties

        private bool _linkedPayPalAccount;
        /// <summary>
        /// 购买时是否要求买家绑定PayPal账户
        /// </summary>
        public bool LinkedPayPalAccount
        {
            set
            {
                if (_linkedPayPalAccount != value)
                {
                    _linkedPayPalAccount = value;
                    OnPropertyChanged("LinkedPayPalAccount");
                }
            }
            get { return _linkedPayPalAccount; }
        }

        private EbayMaximumBuyerPolicyViolationsDetailsType _maximumBuyerPolicyViolations;
        /// <summary>
        /// 最大买家投诉
        /// </summary>
        public EbayMaximumBuyerPolicyViolationsDetailsType MaximumBuyerPolicyViolations
        {
            set
            {
                // The nested detail setters use !=, which compares references unless the detail
                // type defines its own operator. Replacing the object with a new one therefore
                // raises the event even if its contents match.
                if (_maximumBuyerPolicyViolations != value)
                {
                    _maximumBuyerPolicyViolations = value;
                    OnPropertyChanged("MaximumBuyerPolicyViolations");
                }
            }
            get { return _maximumBuyerPolicyViolations; }
        }

        private EbayMaximumItemRequirementsDetailsType _maximumItemRequirements;
        /// <summary>
        /// 最大购买需求
        /// </summary>
        public EbayMaximumItemRequirementsDetailsType MaximumItemRequirements
        {
            set
            {
                if (_maximumItemRequirements != value)
                {
                    _maximumItemRequirements = value;
                    OnPropertyChanged("MaximumItemRequirements");
                }
            }
            get { return _maximumItemRequirements; }
        }

        /// <summary>
        /// This property uses the same detail type as MaximumBuyerPolicyViolations but has a
        /// separate field, so the two can hold different objects or one shared instance.
        /// </summary>
        private EbayMaximumBuyerPolicyViolationsDetailsType _maximumUnpaidItemStrikesInfo;
        /// <summary>
        /// 最大未付款投诉
        /// </summary>
        public EbayMaximumBuyerPolicyViolationsDetailsType MaximumUnpaidItemStrikesInfo
        {
            set
            {
                if (_maximumUnpaidItemStrikesInfo != value)
                {
                    _maximumUnpaidItemStrikesInfo = value;
                    OnPropertyChanged("MaximumUnpaidItemStrikesInfo");
                }
            }
            get { return _maximumUnpaidItemStrikesInfo; }
        }

        private int[] _minimumFeedbackScore;
        /// <summary>
        /// 该站点要求的最小评分
        /// </summary>
        public int[] MinimumFeedbackScore
        {
            set
            {
                // Array identity decides whether a change is raised: editing scores inside the
                // current array raises nothing, so a new array must be assigned to notify. Null is
                // accepted.
                if (_minimumFeedbackScore != value)
                {
                    _minimumFeedbackScore = value;
                    OnPropertyChanged("MinimumFeedbackScore");
                }
            }
            get { return _minimumFeedbackScore; }
        }

        private bool _shipToRegistrationCountry;
        /// <summary>
        /// 在竞拍时是否要求买家物品必须要发往注册地国家
        /// </summary>
        public bool ShipToRegistrationCountry
        {
            set
            {
                // Only a switch between true and false raises the event.
                if (_shipToRegistrationCountry != value)
                {
                    _shipToRegistrationCountry = value;
                    OnPropertyChanged("ShipToRegistrationCountry");
                }
            }
            get { return _shipToRegistrationCountry; }
        }

        private EbayVerifiedUserRequirementsDetailsType _verifiedUserRequirements;
        /// <summary>
        /// 是否需要验证用户需求身份
        /// </summary>
        public EbayVerifiedUserRequirementsDetailsType VerifiedUserRequirements
        {
            set
            {
                if (_verifiedUserRequirements != value)
                {
                    _verifiedUserRequirements = value;
                    OnPropertyChanged("VerifiedUserRequirements");
                }
            }
            get { return _verifiedUserRequirements; }
        }
        #endregion
    }
}
