/*
 * Defines search criteria that decide whether a WishInvoice stays in a filtered list. Each option
 * gets the typed text through Search, which only stores it, and is later asked Filter for each
 * invoice. Options built with isMultiple true split that text on commas and semicolons into
 * several keywords. Every option also carries an order time window in BeginTime and EndTime, and
 * changing either bound raises the static ReFilter event so listeners can filter again. The static
 * Filter(invoice, keyWord) helpers each test one field, and FuzzySearchOption reuses five of them
 * to match across several fields at once.
 */
using System;
using System.ComponentModel;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BLL
{
    public abstract class SearchOption : INotifyPropertyChanged
    {
        /// <summary>
        /// With isMultiple true the tooltip names the field twice and mentions the separators;
        /// otherwise it names the field once.
        /// </summary>
        public SearchOption(string name, bool isMultiple)
            : this(name, isMultiple ? string.Format("请输入{0},多个{0}请用逗号、分号", name) : string.Format("请输入{0}", name))
        {

        }
        public SearchOption(string name, string toolTip)
        {
            Name = name;
            ToolTip = toolTip;
        }

        public string Name
        {
            get;
            private set;
        }

        public string ToolTip
        {
            get;
            private set;
        }

        /// <summary>
        /// A null bound leaves that side of the time window open.
        /// </summary>
        public DateTime? _beginTime;
        public DateTime? BeginTime
        {
            get
            {
                return _beginTime;
            }
            set
            {
                if (_beginTime != value)
                {
                    _beginTime = value;
                    OnPropertyChanged("BeginTime");
                    // ReFilter is static, so a change on any option reaches every subscriber, not
                    // only those tied to this instance.
                    ReFilter(this, EventArgs.Empty);
                }
            }
        }
        public DateTime? _endTime;
        public DateTime? EndTime
        {
            get
            {
                return _endTime;
            }
            set
            {
                if (_endTime != value)
                {
                    _endTime = value;
                    OnPropertyChanged("EndTime");
                    ReFilter(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Shared by all SearchOption instances and subclasses alike.
        /// </summary>
        public static event EventHandler ReFilter;

        public abstract void Search(string keyWord);

        public abstract bool Filter(WishInvoice invoice);

        /// <summary>
        /// Splits on commas and semicolons and drops empty parts without trimming, so "a,,b;c"
        /// gives ["a","b","c"] while "a, b" gives ["a"," b"].
        /// </summary>
        public string[] GetKeyWrodAttr(string keyWrod)
        {
            return keyWrod.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Only the first order in OrderList decides the result, and both bounds are exclusive:
        /// with BeginTime 10:00 an order at exactly 10:00 fails. An invoice with no orders returns
        /// false.
        /// </summary>
        public bool FilterOrderTime(WishInvoice invoice)
        {
            foreach (var order in invoice.OrderList)
            {
                if (BeginTime != null && !(order.OrderTime > BeginTime))
                {
                    return false;
                }
                return EndTime == null || order.OrderTime < EndTime;
            }
            return false;
        }

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public class FuzzySearchOption : SearchOption
    {
        private string _keyWord;

        public FuzzySearchOption(string name)
            : base(name, "请输入关键字(可搜索收件人姓名、运单号、包裹号、买家所选物流)")
        {

        }

        public override void Search(string keyWord)
        {
            // Kept whole and unsplit; the full text goes to each field helper.
            _keyWord = keyWord;
        }

        public override bool Filter(WishInvoice invoice)
        {
            // With a keyword, the invoice must match at least one of the order id, parcel,
            // tracking number, recipient or shipping mode helpers and also fall in the time
            // window; product name and SKU are not searched here. Without a keyword only the time
            // window applies.
            if (!string.IsNullOrWhiteSpace(_keyWord))
                return (OrderIdSearchOption.Filter(invoice, _keyWord) || ParcelIdSearchOption.Filter(invoice, _keyWord) ||
                        ShippingIdSearchOption.Filter(invoice, _keyWord) || RecipientSearchOption.Filter(invoice, _keyWord) ||
                        ShippingModeSearchOption.Filter(invoice,_keyWord))
                    && FilterOrderTime(invoice);
            return FilterOrderTime(invoice);
        }
    }

    public class OrderIdSearchOption : SearchOption
    {
        /// <summary>
        /// The true argument selects the multi-value tooltip, in line with Search splitting the
        /// input into several keywords.
        /// </summary>
        public OrderIdSearchOption(string name)
            : base(name, true)
        {

        }

        private string[] _keyWord;
        public override void Search(string keyWord)
        {
            _keyWord = GetKeyWrodAttr(keyWord);
        }

        public override bool Filter(WishInvoice invoice)
        {
            // A null or empty keyword list passes every invoice without checking the time window;
            // otherwise the invoice passes as soon as any single keyword matches and its first
            // order lies in the window.
            if (_keyWord != null && _keyWord.Length > 0)
            {
                foreach (string s in _keyWord)
                {
                    if (Filter(invoice, s) && FilterOrderTime(invoice))
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Case-insensitive substring match under the current culture against the OrderID of the
        /// first order only; an invoice with no orders gives false.
        /// </summary>
        public static bool Filter(WishInvoice invoice, string keyWord)
        {
            foreach (var order in invoice.OrderList)
            {
                return order.OrderID.IndexOf(keyWord, StringComparison.CurrentCultureIgnoreCase) != -1;
            }
            return false;
        }
    }

    public class ParcelIdSearchOption : SearchOption
    {
        public ParcelIdSearchOption(string name)
            : base(name, true)
        {

        }

        private string[] _keyWord;
        public override void Search(string keyWord)
        {
            _keyWord = GetKeyWrodAttr(keyWord);
        }

        public override bool Filter(WishInvoice invoice)
        {
            if (_keyWord != null && _keyWord.Length > 0)
            {
                foreach (string s in _keyWord)
                {
                    if (Filter(invoice, s) && FilterOrderTime(invoice))
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        public static bool Filter(WishInvoice invoice, string keyWord)
        {
            // PackageID is trimmed before matching, so spaces around the stored value do not
            // affect the result.
            return invoice.PackageID.Trim().IndexOf(keyWord, StringComparison.CurrentCultureIgnoreCase) != -1;
        }
    }

    public class ShippingIdSearchOption : SearchOption
    {
        public ShippingIdSearchOption(string name)
            : base(name, true)
        {

        }

        private string[] _keyWord;
        public override void Search(string keyWord)
        {
            _keyWord = GetKeyWrodAttr(keyWord);
        }

        public override bool Filter(WishInvoice invoice)
        {
            if (_keyWord != null && _keyWord.Length > 0)
            {
                foreach (string s in _keyWord)
                {
                    if (Filter(invoice, s) && FilterOrderTime(invoice))
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        public static bool Filter(WishInvoice invoice, string keyWord)
        {
            // A null or blank tracking number never matches.
            return !string.IsNullOrWhiteSpace(invoice.TrackingNumber) && invoice.TrackingNumber.IndexOf(keyWord, StringComparison.CurrentCultureIgnoreCase) != -1;
        }
    }

    public class RecipientSearchOption : SearchOption
    {
        /// <summary>
        /// The false argument gives the single-value tooltip, and the keyword is kept whole, so
        /// commas in it are searched literally.
        /// </summary>
        public RecipientSearchOption(string name)
            : base(name, false)
        {

        }

        private string _keyWord;
        public override void Search(string keyWord)
        {
            _keyWord = keyWord;
        }

        public override bool Filter(WishInvoice invoice)
        {
            // Because && binds tighter than ||, a blank keyword returns true with no time check;
            // otherwise both the name match and the time window must hold.
            return string.IsNullOrWhiteSpace(_keyWord) || Filter(invoice, _keyWord) && FilterOrderTime(invoice);
        }

        public static bool Filter(WishInvoice invoice, string keyWord)
        {
            return invoice.Receiver.ReceiverName.IndexOf(keyWord, StringComparison.CurrentCultureIgnoreCase) != -1;
        }
    }

    public class ShippingModeSearchOption : SearchOption
    {
        public ShippingModeSearchOption(string name)
            : base(name, false)
        {

        }

        private string _keyWord;
        public override void Search(string keyWord)
        {
            _keyWord = keyWord;
        }

        public override bool Filter(WishInvoice invoice)
        {
            return string.IsNullOrWhiteSpace(_keyWord) || Filter(invoice, _keyWord) && FilterOrderTime(invoice);
        }

        public static bool Filter(WishInvoice invoice, string keyWord)
        {
            // A null shipping provider never matches.
            return invoice.ShippingProvider != null && invoice.ShippingProvider.IndexOf(keyWord, StringComparison.CurrentCultureIgnoreCase) != -1;
        }
    }

    public class ProductNameSearchOption : SearchOption
    {
        public ProductNameSearchOption(string name)
            : base(name, false)
        {

        }

        private string _keyWord;
        public override void Search(string keyWord)
        {
            _keyWord = keyWord;
        }

        public override bool Filter(WishInvoice invoice)
        {
            return string.IsNullOrWhiteSpace(_keyWord) || Filter(invoice, _keyWord) && FilterOrderTime(invoice);
        }

        public static bool Filter(WishInvoice invoice, string keyWord)
        {
            // As with order ids, only the first order's product name is compared.
            foreach (var order in invoice.OrderList)
            {
                return order.ProductName.IndexOf(keyWord, StringComparison.CurrentCultureIgnoreCase) != -1;
            }
            return false;
        }
    }

    public class ProductSKUSearchOption : SearchOption
    {
        public ProductSKUSearchOption(string name)
            : base(name, false)
        {

        }

        private string _keyWord;
        public override void Search(string keyWord)
        {
            _keyWord = keyWord;
        }

        public override bool Filter(WishInvoice invoice)
        {
            return string.IsNullOrWhiteSpace(_keyWord) || Filter(invoice, _keyWord) && FilterOrderTime(invoice);
        }

        public static bool Filter(WishInvoice invoice, string keyWord)
        {
            // Only the first order's SKU is compared; an invoice without orders returns false.
            foreach (var order in invoice.OrderList)
            {
                return order.SKU.IndexOf(keyWord, StringComparison.CurrentCultureIgnoreCase) != -1;
            }
            return false;
        }
    }
}
