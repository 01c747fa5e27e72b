/*
 * Carries an order's money amounts, status, shipping type, a contact-info object and a read-only
 * list of DHOrderDelivery2 entries, raising PropertyChanged when any setter stores a different
 * value. Amounts are kept exactly as assigned, with no code summing or checking them against each
 * other. Nested objects are held by reference, and their inner changes do not surface as events on
 * this object. DHOrder2 holds an instance of this class as its Detail, but nothing ties the
 * OrderNo or OrderStatusId here to the matching values there.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace JSON.GTA.DHGate.Entity
{
    public class DHOrderDetail2 : INotifyPropertyChanged
    {
		/// <summary>
		/// Kept out of serialization so subscribers are not persisted along with the detail data.
		/// </summary>
		[NonSerialized]
		private PropertyChangedEventHandler _propertyChanged;

		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				_propertyChanged += value;
			}
			remove
			{
				_propertyChanged -= value;
			}
		}

		protected void OnPropertyChanged(string propertyName)
		{
			// Without subscribers the delegate is null and the call is skipped, so setters work
			// the same with no listeners.
			if (_propertyChanged != null)
			{
				_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        #region Private Fields

        /// <summary>
        /// Nullable doubles default to null; OrderTotalPrice is not computed from ProdTotalPrice
        /// and ShippingCost, so 10 and 2.5 may sit beside a total of null.
        /// </summary>
        private Double? _actualPrice;
        private Double? _commissionAmount;
        private DHOrderContactinfo2 _orderContactinfoDTO;
        private ReadOnlyCollection<DHOrderDelivery2> _orderDeliveryList;
        private Int64 _orderNo;
        private String _orderStatusId;
        private Double? _orderTotalPrice;
        private Double? _prodTotalPrice;
        private Double? _shippingCost;
        private String _shippingType;

        #endregion Private Fields

        #region Public Properties

        public System.Double? ActualPrice
        {
            get
            {
                return _actualPrice;
            }
            set
            {
                // Comparison is exact binary equality, so a rounded recomputation like
                // 19.999999999999996 replacing 20 raises a change.
                if (_actualPrice != value)
                {
                    _actualPrice = value;
                    OnPropertyChanged("ActualPrice");
                }
            }
        }

        public System.Double? CommissionAmount
        {
            get
            {
                return _commissionAmount;
            }
            set
            {
                if (_commissionAmount != value)
                {
                    _commissionAmount = value;
                    OnPropertyChanged("CommissionAmount");
                }
            }
        }

        public DHOrderContactinfo2 OrderContactinfoDTO
        {
            get
            {
                return _orderContactinfoDTO;
            }
            set
            {
                // Assigning a new contact object raises the event, while edits inside the current
                // object go unnoticed here because this class does not subscribe to it.
                if (_orderContactinfoDTO != value)
                {
                    _orderContactinfoDTO = value;
                    OnPropertyChanged("OrderContactinfoDTO");
                }
            }
        }

        /// <summary>
        /// Read-only wrapper: to notify listeners of a changed delivery set, assign a new
        /// collection instance, since item changes made through a wrapped list raise nothing.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<DHOrderDelivery2> OrderDeliveryList
        {
            get
            {
                return _orderDeliveryList;
            }
            set
            {
                if (_orderDeliveryList != value)
                {
                    _orderDeliveryList = value;
                    OnPropertyChanged("OrderDeliveryList");
                }
            }
        }

        public long OrderNo
        {
            get
            {
                return _orderNo;
            }
            set
            {
                // Starts at 0 and is independent of DHOrder2.OrderNo; setting one never updates
                // the other.
                if (_orderNo != value)
                {
                    _orderNo = value;
                    OnPropertyChanged("OrderNo");
                }
            }
        }

        public string OrderStatusId
        {
            get
            {
                return _orderStatusId;
            }
            set
            {
                if (_orderStatusId != value)
                {
                    _orderStatusId = value;
                    OnPropertyChanged("OrderStatusId");
                }
            }
        }

        public System.Double? OrderTotalPrice
        {
            get
            {
                return _orderTotalPrice;
            }
            set
            {
                if (_orderTotalPrice != value)
                {
                    _orderTotalPrice = value;
                    OnPropertyChanged("OrderTotalPrice");
                }
            }
        }

        public System.Double? ProdTotalPrice
        {
            get
            {
                return _prodTotalPrice;
            }
            set
            {
                if (_prodTotalPrice != value)
                {
                    _prodTotalPrice = value;
                    OnPropertyChanged("ProdTotalPrice");
                }
            }
        }

        public System.Double? ShippingCost
        {
            get
            {
                return _shippingCost;
            }
            set
            {
                // A null shipping cost and a cost of 0 are distinct values, so switching between
                // them raises "ShippingCost".
                if (_shippingCost != value)
                {
                    _shippingCost = value;
                    OnPropertyChanged("ShippingCost");
                }
            }
        }

        public string ShippingType
        {
            get
            {
                return _shippingType;
            }
            set
            {
                if (_shippingType != value)
                {
                    _shippingType = value;
                    OnPropertyChanged("ShippingType");
                }
            }
        }

        #endregion Public Properties
    }
}
