/*
 * The addresses one shop uses under a logistics rule: the shop id plus ids for the sender, pickup
 * and return addresses. Each raises PropertyChanged when it changes, so an editing view stays in
 * step.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity.Logistics
{
    public class LogisticsRuleAddress : INotifyPropertyChanged
    {
        /// <summary>
        /// NonSerialized keeps bound handlers out of serialized copies of the address set.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                this._propertyChanged += value;
            }
            remove
            {
                this._propertyChanged -= value;
            }
        }

        /// <summary>
        /// Raised after the field is written, so listeners see the new id.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private int _shopId;
        public int ShopId
        {
            get { return _shopId; }
            set
            {
                // Assigning the current id again raises nothing.
                if (_shopId != value)
                {
                    _shopId = value;
                    OnPropertyChanged("ShopId");
                }
            }
        }
        private long _senderAddressId;
        /// <summary>
        /// 发货地址
        /// </summary>
        public long SenderAddressId
        {
            get { return _senderAddressId; }
            set
            {
                if (_senderAddressId != value)
                {
                    _senderAddressId = value;
                    OnPropertyChanged("SenderAddressId");
                }
            }
        }
        /// <summary>
        /// This is the only nullable id here, so it can be left null, while the sender and return
        /// ids default to 0.
        /// </summary>
        private long? _pickUpAddressId;
        /// <summary>
        /// 揽收地址
        /// </summary>
        public long? PickUpAddressId
        {
            get { return _pickUpAddressId; }
            set
            {
                // This is a nullable comparison: null to null raises nothing, while null to a
                // value, or a value back to null, counts as a change.
                if (_pickUpAddressId != value)
                {
                    _pickUpAddressId = value;
                    OnPropertyChanged("PickUpAddressId");
                }
            }
        }
        /// <summary>
        /// Defaults to 0 like SenderAddressId, and nothing here checks that it has been set.
        /// </summary>
        private long _refundAddressId;
        /// <summary>
        /// 退件地址
        /// </summary>
        public long RefundAddressId
        {
            get { return _refundAddressId; }
            set
            {
                if (_refundAddressId != value)
                {
                    _refundAddressId = value;
                    OnPropertyChanged("RefundAddressId");
                }
            }
        }
    }
}
