/*
 * Holds the return-policy and warranty options of a site: two flags plus, for refund, restocking
 * fee, returns accepted, returns window, who pays return shipping and three warranty settings, an
 * array of DescriptionAndOption entries each. The class is marked Serializable. Each setter raises
 * PropertyChanged through OnPropertyChanged only when the new value differs from the stored one.
 * It holds no validation or behaviour beyond storage and notification.
 */
using System;
using System.ComponentModel;
namespace JSON.GTA.Ebay.Entity
{
    [Serializable]
    public class EbayReturnPolicyDetailsType : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        /// <summary>
        /// Using NonSerialized with the field: target keeps the subscriber delegate out of the
        /// serialized state. A serialized instance therefore carries no listeners, and a
        /// deserialized one starts with none until handlers are attached again.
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
            // Raising is skipped when no handler is attached. Each notification passes this
            // instance as the sender and the literal property name supplied by the setter.
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        } 
        #endregion


        #region Properties

        private bool _description;
        /// <summary>
        /// 退货须知对买家是否必填
        /// </summary>
        public bool Description
        {
            set
            {
                // Because this is a bool comparison, reassigning the same flag value raises no
                // notification.
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
            get { return _description; }
        }

        private bool _eAN;
        /// <summary>
        /// Like Description, this is a plain flag whose setter notifies only on an actual change
        /// from false to true or back.
        /// </summary>
        public bool EAN
        {
            set
            {
                if (_eAN != value)
                {
                    _eAN = value;
                    OnPropertyChanged("EAN");
                }
            }
            get { return _eAN; }
        }

        private DescriptionAndOption[] _refund;
        /// <summary>
        /// 退款的可能取值
        /// </summary>
        public DescriptionAndOption[] Refund
        {
            set
            {
                // Array properties compare by reference. Assigning a new array with identical
                // entries still raises the event, while changing an entry inside the stored array
                // raises nothing, so listeners hear of a change only when a different array is
                // assigned.
                if (_refund != value)
                {
                    // The array is stored as given, not copied, so the caller and this object
                    // share it.
                    _refund = value;
                    OnPropertyChanged("Refund");
                }
            }
            get { return _refund; }
        }

        private DescriptionAndOption[] _restockingFeeValue;
        /// <summary>
        /// 退货是否收取再存储费
        /// </summary>
        public DescriptionAndOption[] RestockingFeeValue
        {
            set
            {
                // Null is accepted here and in the other array properties. Going from null to an
                // array, or from an array back to null, counts as a change.
                if (_restockingFeeValue != value)
                {
                    _restockingFeeValue = value;
                    OnPropertyChanged("RestockingFeeValue");
                }
            }
            get { return _restockingFeeValue; }
        }

        private DescriptionAndOption[] _returnsAccepted;
        /// <summary>
        /// 是否接受退款
        /// </summary>
        public DescriptionAndOption[] ReturnsAccepted
        {
            set
            {
                if (_returnsAccepted != value)
                {
                    _returnsAccepted = value;
                    OnPropertyChanged("ReturnsAccepted");
                }
            }
            get { return _returnsAccepted; }
        }

        private DescriptionAndOption[] _returnsWithin;
        /// <summary>
        /// 退货有效期
        /// </summary>
        public DescriptionAndOption[] ReturnsWithin
        {
            set
            {
                if (_returnsWithin != value)
                {
                    _returnsWithin = value;
                    OnPropertyChanged("ReturnsWithin");
                }
            }
            get { return _returnsWithin; }
        }

        private DescriptionAndOption[] _shippingCostPaidBy;
        /// <summary>
        /// 退货邮费承担人，是买家还是卖家
        /// </summary>
        public DescriptionAndOption[] ShippingCostPaidBy
        {
            set
            {
                if (_shippingCostPaidBy != value)
                {
                    _shippingCostPaidBy = value;
                    OnPropertyChanged("ShippingCostPaidBy");
                }
            }
            get { return _shippingCostPaidBy; }
        }

        private DescriptionAndOption[] _warrantyDuration;
        /// <summary>
        /// 保修时长
        /// </summary>
        public DescriptionAndOption[] WarrantyDuration
        {
            set
            {
                if (_warrantyDuration != value)
                {
                    _warrantyDuration = value;
                    OnPropertyChanged("WarrantyDuration");
                }
            }
            get { return _warrantyDuration; }
        }

        private DescriptionAndOption[] _warrantyOffered;
        /// <summary>
        /// 购买前是否有保修
        /// </summary>
        public DescriptionAndOption[] WarrantyOffered
        {
            set
            {
                if (_warrantyOffered != value)
                {
                    _warrantyOffered = value;
                    OnPropertyChanged("WarrantyOffered");
                }
            }
            get { return _warrantyOffered; }
        }

        private DescriptionAndOption[] _warrantyType;
        /// <summary>
        /// 保修类型
        /// </summary>
        public DescriptionAndOption[] WarrantyType
        {
            set
            {
                if (_warrantyType != value)
                {
                    _warrantyType = value;
                    OnPropertyChanged("WarrantyType");
                }
            }
            get { return _warrantyType; }
        }

  

        #endregion


    }
}
