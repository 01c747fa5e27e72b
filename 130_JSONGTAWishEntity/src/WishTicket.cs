/*
 * Holds one support ticket of a shop as a bindable object. The owning shop is fixed in the
 * constructor, and each other property raises PropertyChanged only when its value differs. The
 * ticket carries buyer, state, dates, product and order details. WishTicketRetrieves holds the
 * ticket's messages, each a WishTicketRetrieve that points back to this ticket.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Wish.Entity
{
    public class WishTicket : INotifyPropertyChanged
    {
        /// <summary>
        /// Ties the ticket to its shop; the argument is stored as given, with no null check.
        /// </summary>
        public WishTicket(WishShop shop)
        {
            OwnerShop = shop;
        }
        /// <summary>
        /// Private setter: the owner can't be changed after construction.
        /// </summary>
        public WishShop OwnerShop { get; private set; }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Excludes handlers from serialization of the ticket.
        /// </summary>
        [System.NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        private string _iD;

        public string ID
        {
            get => _iD;
            set
            {
                if (_iD != value)
                {
                    _iD = value;
                    OnPropertyChanged(nameof(ID));
                }
            }
        }


        private string _subject;

        public string Subject
        {
            get => _subject;
            set
            {
                if (_subject != value)
                {
                    _subject = value;
                    OnPropertyChanged(nameof(Subject));
                }
            }
        }


        private string _buyerName;

        public string BuyerName
        {
            get => _buyerName;
            set
            {
                if (_buyerName != value)
                {
                    _buyerName = value;
                    OnPropertyChanged(nameof(BuyerName));
                }
            }
        }


        private string _buyerId;

        public string BuyerId
        {
            get => _buyerId;
            set
            {
                if (_buyerId != value)
                {
                    _buyerId = value;
                    OnPropertyChanged(nameof(BuyerId));
                }
            }
        }


        private string _label;

        public string Label
        {
            get => _label;
            set
            {
                if (_label != value)
                {
                    _label = value;
                    OnPropertyChanged(nameof(Label));
                }
            }
        }


        private string _state;

        public string State
        {
            get => _state;
            set
            {
                if (_state != value)
                {
                    _state = value;
                    OnPropertyChanged(nameof(State));
                }
            }
        }


        /// <summary>
        /// DateTime defaults to DateTime.MinValue until a value is assigned.
        /// </summary>
        private DateTime _openDate;

        public DateTime OpenDate
        {
            get => _openDate;
            set
            {
                if (_openDate != value)
                {
                    _openDate = value;
                    OnPropertyChanged(nameof(OpenDate));
                }
            }
        }


        private DateTime _lastUpdateDate;

        public DateTime LastUpdateDate
        {
            get => _lastUpdateDate;
            set
            {
                if (_lastUpdateDate != value)
                {
                    _lastUpdateDate = value;
                    OnPropertyChanged(nameof(LastUpdateDate));
                }
            }
        }


        private string _productImageURI;

        public string ProductImageURI
        {
            get => _productImageURI;
            set
            {
                if (_productImageURI != value)
                {
                    _productImageURI = value;
                    OnPropertyChanged(nameof(ProductImageURI));
                }
            }
        }


        private string _productName;

        public string ProductName
        {
            get => _productName;
            set
            {
                if (_productName != value)
                {
                    _productName = value;
                    OnPropertyChanged(nameof(ProductName));
                }
            }
        }


        private string _productColor;

        public string ProductColor
        {
            get => _productColor;
            set
            {
                if (_productColor != value)
                {
                    _productColor = value;
                    OnPropertyChanged(nameof(ProductColor));
                }
            }
        }


        private string _productSize;

        public string ProductSize
        {
            get => _productSize;
            set
            {
                if (_productSize != value)
                {
                    _productSize = value;
                    OnPropertyChanged(nameof(ProductSize));
                }
            }
        }


        private string _orderID;

        public string OrderID
        {
            get => _orderID;
            set
            {
                if (_orderID != value)
                {
                    _orderID = value;
                    OnPropertyChanged(nameof(OrderID));
                }
            }
        }


        /// <summary>
        /// Integer comparison: assigning the same count raises nothing.
        /// </summary>
        private int _quantity;

        public int Quantity
        {
            get => _quantity;
            set
            {
                if (_quantity != value)
                {
                    _quantity = value;
                    OnPropertyChanged(nameof(Quantity));
                }
            }
        }


        private double _orderTotal;

        /// <summary>
        /// Exact double comparison: 0.1 + 0.2 assigned after 0.3 counts as a change and raises the
        /// event.
        /// </summary>
        public double OrderTotal
        {
            get => _orderTotal;
            set
            {
                if (_orderTotal != value)
                {
                    _orderTotal = value;
                    OnPropertyChanged(nameof(OrderTotal));
                }
            }
        }


        private WishTicketRetrieve[] _wishTicketRetrieves;

        /// <summary>
        /// != compares array references. Changing elements inside the current array raises nothing,
        /// while assigning a new array raises the event even if its contents are equal.
        /// </summary>
        public WishTicketRetrieve[] WishTicketRetrieves
        {
            get => _wishTicketRetrieves;
            set
            {
                if (_wishTicketRetrieves != value)
                {
                    _wishTicketRetrieves = value;
                    OnPropertyChanged(nameof(WishTicketRetrieves));
                }
            }
        }
    }
}
