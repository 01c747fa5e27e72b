/*
 * Represents one Wish shop account as a bindable object whose setters raise PropertyChanged only
 * on a real change. Setting ShopToken also sets IsAuthorization, and the ShopName and ShopToken
 * getters return trimmed text. The IDataErrorInfo members validate ShopName. Copy builds a new
 * shop from selected fields, and Contrast checks a set of fields for equality.
 * WishShopCurrencyCode is a separate fixed group of three currency codes set once at construction.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Wish.Entity
{
    public class WishShop : INotifyPropertyChanged, IDataErrorInfo
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Keeps subscribed handlers out of serialization of the shop.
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
        #endregion INotifyPropertyChanged Members

        private string _currency;

        public string Currency
        {
            get => _currency;
            set
            {
                if (_currency != value)
                {
                    _currency = value;
                    OnPropertyChanged(nameof(Currency));
                }
            }
        }

        /// <summary>
        /// Auto-property: changes to ShopId raise no PropertyChanged.
        /// </summary>
        public int ShopId { get; set; }

        private int _shopSeqID;

        public int ShopSeqID
        {
            get => _shopSeqID;
            set
            {
                if (_shopSeqID != value)
                {
                    _shopSeqID = value;
                    OnPropertyChanged(nameof(ShopSeqID));
                }
            }
        }
        /// <summary>
        /// The getter trims, but the raw value is stored. Setting " A" when "A" is stored still
        /// counts as a change and raises the event, even though the getter returns "A" both times.
        /// </summary>
        private string _shopName;

        public string ShopName
        {
            get
            {
                if (_shopName != null)
                {
                    return _shopName.Trim();
                }
                return _shopName;
            }
            set
            {
                if (_shopName != value)
                {
                    _shopName = value;
                    OnPropertyChanged(nameof(ShopName));
                }
            }
        }

        /// <summary>
        /// Auto-property: raises no change notification.
        /// </summary>
        public int LoginMemberId { get; set; }

        private string _shopMerchantId;

        public string ShopMerchantId
        {
            get => _shopMerchantId;
            set
            {
                if (_shopMerchantId != value)
                {
                    _shopMerchantId = value;
                    OnPropertyChanged(nameof(ShopMerchantId));
                }
            }
        }

        /// <summary>
        /// Stored untrimmed and returned trimmed.
        /// </summary>
        private string _shopToken;
        public string ShopToken
        {
            get
            {
                if (_shopToken != null)
                {
                    return _shopToken.Trim();
                }
                return _shopToken;
            }
            set
            {
                if (_shopToken != value)
                {
                    _shopToken = value;
                    OnPropertyChanged(nameof(ShopToken));
                    // Runs after the ShopToken event, so ShopToken handlers still see the old
                    // IsAuthorization value. It runs only when the token changes, so
                    // IsAuthorization set directly keeps its value until the next token change.
                    // Example: token "abc" gives true, and token "  " gives false.
                    IsAuthorization = !string.IsNullOrWhiteSpace(value);
                }
            }
        }

        private DateTime _updateTime;

        public DateTime UpdateTime
        {
            get => _updateTime;
            set
            {
                if (_updateTime != value)
                {
                    _updateTime = value;
                    OnPropertyChanged(nameof(UpdateTime));
                }
            }
        }

        private string refreshToken;

        public string RefreshToken
        {
            get => refreshToken;
            set
            {
                if (refreshToken != value)
                {
                    refreshToken = value;
                    OnPropertyChanged(nameof(RefreshToken));
                }
            }
        }

        private string _code;

        public string Code
        {
            get => _code;
            set
            {
                if (_code != value)
                {
                    _code = value;
                    OnPropertyChanged(nameof(Code));
                }
            }
        }

        private bool _isAuthorization;

        public bool IsAuthorization
        {
            get => _isAuthorization;
            set
            {
                if (_isAuthorization != value)
                {
                    _isAuthorization = value;
                    OnPropertyChanged(nameof(IsAuthorization));
                }
            }
        }

        private DateTime? _orderLastTime;

        public DateTime? OrderLastTime
        {
            get => _orderLastTime;
            set
            {
                if (_orderLastTime != value)
                {
                    _orderLastTime = value;
                    OnPropertyChanged(nameof(OrderLastTime));
                }
            }
        }

        /// <summary>
        /// Starts true, so a newly created shop is enabled.
        /// </summary>
        private bool _isEnable = true;

        public bool IsEnable
        {
            get => _isEnable;
            set
            {
                if (_isEnable != value)
                {
                    _isEnable = value;
                    OnPropertyChanged(nameof(IsEnable));
                }
            }
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// Only ShopName is validated; an empty result means valid.
        /// </summary>
        public string Error
        {
            get
            {
                string[] columnNames = new string[] { this["ShopName"] };
                return string.Join(Environment.NewLine, columnNames.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        /// <summary>
        /// Uses the trimmed ShopName. "   " returns ShopNameNotNull; a name of 51 characters after
        /// trimming returns ShopNameLength, while 50 passes. Other columns return empty.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "ShopName")
                {
                    if (string.IsNullOrWhiteSpace(ShopName))
                    {
                        return WishLang.ShopNameNotNull;
                    }
                    if (ShopName.Length > 50)
                    {
                        return WishLang.ShopNameLength;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Creates a shop from nine fields. ShopId, Code, OrderLastTime and IsAuthorization are not
        /// assigned directly, but assigning ShopToken first sets IsAuthorization from the token.
        /// ShopName and ShopToken are copied through the trimming getters, so the copy holds
        /// trimmed text.
        /// </summary>
        public static WishShop Copy(WishShop source)
        {
            return new WishShop
            {
                ShopToken = source.ShopToken,
                ShopName = source.ShopName,
                ShopSeqID = source.ShopSeqID,
                UpdateTime = source.UpdateTime,
                IsEnable = source.IsEnable,
                ShopMerchantId = source.ShopMerchantId,
                RefreshToken = source.RefreshToken,
                LoginMemberId = source.LoginMemberId,
                Currency = source.Currency
            };
        }


        /// <summary>
        /// Returns true only when ShopSeqID, IsEnable, ShopName, ShopToken, ShopMerchantId,
        /// RefreshToken and LoginMemberId all match. Currency, UpdateTime, ShopId, Code and
        /// OrderLastTime are ignored. Names and tokens are compared after trimming, so "A " and "A"
        /// count as equal.
        /// </summary>
        public static bool Contrast(WishShop target1, WishShop target2)
        {
            if (target1.ShopSeqID != target2.ShopSeqID)
            {
                return false;
            }
            if (target1.IsEnable != target2.IsEnable)
            {
                return false;
            }
            if (target1.ShopName != target2.ShopName)
            {
                return false;
            }
            if (target1.ShopToken != target2.ShopToken)
            {
                return false;
            }
            if (target1.ShopMerchantId != target2.ShopMerchantId)
            {
                return false;
            }
            if (target1.RefreshToken != target2.RefreshToken)
            {
                return false;
            }
            if (target1.LoginMemberId != target2.LoginMemberId)
            {
                return false;
            }
            return true;
        }


        #endregion
    }

    /// <summary>
    /// Groups the localized, payment and product boost currency codes of a shop; the private
    /// setters mean only the constructor assigns them.
    /// </summary>
    public class WishShopCurrencyCode
    {
        public WishShopCurrencyCode(WishCurrencyCodeEnumeration localizedCurrencyCode, WishCurrencyCodeEnumeration paymentCurrencyCode, WishCurrencyCodeEnumeration productBoostCurrencyCode)
        {
            LocalizedCurrencyCode = localizedCurrencyCode;
            PaymentCurrencyCode = paymentCurrencyCode;
            ProductBoostCurrencyCode = productBoostCurrencyCode;
        }
        public WishCurrencyCodeEnumeration LocalizedCurrencyCode { get; private set; }
        public WishCurrencyCodeEnumeration PaymentCurrencyCode { get; private set; }
        public WishCurrencyCodeEnumeration ProductBoostCurrencyCode { get; private set; }
    }
}
