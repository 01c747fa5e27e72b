/*
 * Holds one order's summary values (buyer fields, country, status, remark, price, order number and
 * a set of nullable timestamps), a read-only list of DHOrderProduct2 entries and a nested
 * DHOrderDetail2. Every setter compares the incoming value with its backing field and, only when
 * they differ, stores it and then raises PropertyChanged with the property's name. Subscribers
 * attach through the custom event accessors, which keep the handler in a field excluded from
 * serialization. No property validates, derives or cross-checks another, so callers may set them
 * in any order.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
namespace JSON.GTA.DHGate.Entity
{
    public class DHOrder2 : INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Nullable timestamps start as null, which stands for "not set"; assigning null to a
        /// property that already holds null raises nothing.
        /// </summary>
        private DateTime? _buyerConfirmDate;
        private String _buyerid;
        private String _buyerNickname;
        private DateTime? _cancelDate;
        private String _country;
        private DateTime? _deliveryDate;
        private DateTime? _deliveryDeadline;
        /// <summary>
        /// A plain Int64 starts at 0, unlike the nullable fields, so there is no separate "absent"
        /// state for the order number.
        /// </summary>
        private Int64 _orderNo;
        private Double? _orderPrice;
        private String _orderRemark;
        private String _orderStatusId;
        private DateTime? _paydate;
        private DateTime? _startedDate;
        private DateTime? _toAccountDate;

        #endregion Private Fields

        #region Public Properties

        public System.DateTime? BuyerConfirmDate
        {
            get
            {
                return _buyerConfirmDate;
            }
            set
            {
                // Nullable comparison is lifted: null vs null counts as equal, null vs a date
                // counts as different, and two dates compare by ticks, so setting the same instant
                // again is silent.
                if (_buyerConfirmDate != value)
                {
                    _buyerConfirmDate = value;
                    OnPropertyChanged("BuyerConfirmDate");
                }
            }
        }

        public string Buyerid
        {
            get
            {
                return _buyerid;
            }
            set
            {
                // String inequality here compares contents ordinally, so assigning an equal but
                // separate string raises nothing, while "abc" after "ABC" raises because case
                // matters.
                if (_buyerid != value)
                {
                    _buyerid = value;
                    OnPropertyChanged("Buyerid");
                }
            }
        }

        public string BuyerNickname
        {
            get
            {
                return _buyerNickname;
            }
            set
            {
                if (_buyerNickname != value)
                {
                    _buyerNickname = value;
                    OnPropertyChanged("BuyerNickname");
                }
            }
        }

        public System.DateTime? CancelDate
        {
            get
            {
                return _cancelDate;
            }
            set
            {
                if (_cancelDate != value)
                {
                    _cancelDate = value;
                    OnPropertyChanged("CancelDate");
                }
            }
        }

        public string Country
        {
            get
            {
                return _country;
            }
            set
            {
                if (_country != value)
                {
                    _country = value;
                    OnPropertyChanged("Country");
                }
            }
        }

        public System.DateTime? DeliveryDate
        {
            get
            {
                return _deliveryDate;
            }
            set
            {
                if (_deliveryDate != value)
                {
                    _deliveryDate = value;
                    OnPropertyChanged("DeliveryDate");
                }
            }
        }

        public System.DateTime? DeliveryDeadline
        {
            get
            {
                return _deliveryDeadline;
            }
            set
            {
                if (_deliveryDeadline != value)
                {
                    _deliveryDeadline = value;
                    OnPropertyChanged("DeliveryDeadline");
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
                // On a new instance the field already holds 0, so assigning 0 first raises no
                // notification; assigning 42 then raises "OrderNo" once.
                if (_orderNo != value)
                {
                    _orderNo = value;
                    OnPropertyChanged("OrderNo");
                }
            }
        }

        public System.Double? OrderPrice
        {
            get
            {
                return _orderPrice;
            }
            set
            {
                // Double? compares exactly: 0.30000000000000004 after 0.3 raises a change. NaN
                // never equals NaN, so assigning NaN over NaN raises every time.
                if (_orderPrice != value)
                {
                    _orderPrice = value;
                    OnPropertyChanged("OrderPrice");
                }
            }
        }

        public string OrderRemark
        {
            get
            {
                return _orderRemark;
            }
            set
            {
                if (_orderRemark != value)
                {
                    _orderRemark = value;
                    OnPropertyChanged("OrderRemark");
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

        public System.DateTime? Paydate
        {
            get
            {
                return _paydate;
            }
            set
            {
                if (_paydate != value)
                {
                    _paydate = value;
                    OnPropertyChanged("Paydate");
                }
            }
        }

        public System.DateTime? StartedDate
        {
            get
            {
                return _startedDate;
            }
            set
            {
                if (_startedDate != value)
                {
                    _startedDate = value;
                    OnPropertyChanged("StartedDate");
                }
            }
        }

        public System.DateTime? ToAccountDate
        {
            get
            {
                return _toAccountDate;
            }
            set
            {
                if (_toAccountDate != value)
                {
                    _toAccountDate = value;
                    OnPropertyChanged("ToAccountDate");
                }
            }
        }

        #endregion Public Properties

        /// <summary>
        /// Exposes the product list as a read-only wrapper, so callers cannot add or remove items
        /// through it; edits made to a list it wraps show through without raising anything here.
        /// </summary>
        public ReadOnlyCollection<DHOrderProduct2> ContainProducts
		{
			get
			{
				return this._containProducts;
			}
            set
            {
                // ReadOnlyCollection has no equality overload, so this is a reference check: a new
                // wrapper with identical items still raises "ContainProducts", and reassigning the
                // same instance does not.
                if (this._containProducts != value)
                {
                    this._containProducts = value;
                    this.OnPropertyChanged("ContainProducts");
                }
            }
		}

		/// <summary>
		/// Holds a separate DHOrderDetail2 whose own OrderNo and OrderStatusId are not compared
		/// with or copied from this object's values.
		/// </summary>
		public DHOrderDetail2 Detail
		{
			get
			{
				return this._detail;
			}
            set
            {
                // Replacing the reference raises "Detail", but property changes inside the current
                // detail do not, because this class never subscribes to its event.
                if (this._detail != value)
                {
                    this._detail = value;
                    this.OnPropertyChanged("Detail");
                }
            }
		}

		/// <summary>
		/// Keeps the subscriber list out of field-based serialization, so listeners are not written
		/// out or restored with the entity.
		/// </summary>
		[NonSerialized]
		private PropertyChangedEventHandler _propertyChanged;

		/// <summary>
		/// Explicit accessors let the attribute above sit on an ordinary delegate field; removing a
		/// handler that was never added leaves the list unchanged.
		/// </summary>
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

		/// <summary>
		/// Every setter calls this only after its field is updated, so handlers that read the
		/// property back see the new value.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			if (_propertyChanged != null)
			{
				// Handlers run synchronously on the caller's thread in subscription order; an
				// exception from one escapes the setter after the value has already been stored.
				_propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

        #region Private Fields

        /// <summary>
        /// Declared after their use, which C# allows; these two fields need null checks by callers
        /// because nothing initializes them.
        /// </summary>
        private ReadOnlyCollection<DHOrderProduct2> _containProducts;
        private DHOrderDetail2 _detail;

        #endregion Private Fields
    }
}
