/*
 * Holds the criteria for an eBay order search: order IDs, a keyword, a payment status and an
 * optional date range, with change notification for data binding. The constructor calls Reset,
 * which sets each criterion back to its default through the same setters that later edits use.
 * Order IDs are stored as an array but edited as one slash-joined string. Setters share one
 * OnPropertyChanged helper that raises PropertyChanged to the stored handler.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ebay.Entity
{
    public class EbayOrderSearchInfo : INotifyPropertyChanged
    {
        public EbayOrderSearchInfo()
        {
            Reset();
        }

        public void Reset()
        {
            OrderIDs = new string[0];
            Keyword = string.Empty;
            SearceStatus = EbayPaymentStatusCodeType.All;
            BeginDateTime = null;
            EndDateTime = null;
        }

        public string OrderIdStr
        {
            get { return string.Join("/", OrderIDs); }
            set
            {
                // An empty or null string clears the list, and anything else is split on '/', so
                // "A/B" becomes ["A","B"]. The event is raised even when the text is unchanged.
                OrderIDs = value == null || value == "" ? new string[0] : OrderIDs = value.Split('/');
                OnPropertyChanged("OrderIdStr");
            }
        }

        /// <summary>
        /// Only Reset and OrderIdStr replace the array, and Reset's assignment raises no event.
        /// </summary>
        public string[] OrderIDs { get; private set; }

        [field: NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private DateTime? _beginDateTime;
        public DateTime? BeginDateTime
        {
            get { return _beginDateTime; }
            set
            {
                if (_beginDateTime != value)
                {
                    _beginDateTime = value;
                    OnPropertyChanged("BeginDateTime");
                }
            }
        }

        private DateTime? _endDateTime;

        public DateTime? EndDateTime
        {
            get { return _endDateTime; }
            set
            {
                if (_endDateTime != value)
                {
                    _endDateTime = value;
                    OnPropertyChanged("EndDateTime");
                }
            }
        }

        private string _keyword;

        public string Keyword
        {
            get { return _keyword; }
            set
            {
                // A new non-empty keyword is stored in lower case, so "ABC" is kept as "abc".
                // Setting the same keyword again changes nothing, but Keyword is still raised
                // below.
                if (_keyword != value && value != "")
                {
                    _keyword = value.ToLower();
                    HasKeyword = true;
                }
                else if (value == "")
                {
                    HasKeyword = false;
                    _keyword = "";
                }
                OnPropertyChanged("Keyword");
            }
        }

        /// <summary>
        /// Only the Keyword setter changes this flag, so it tells whether a non-empty keyword is
        /// stored.
        /// </summary>
        public bool HasKeyword { get; private set; }

        private EbayPaymentStatusCodeType _searceStatus;

        public EbayPaymentStatusCodeType SearceStatus
        {
            get { return _searceStatus; }
            set
            {
                if (_searceStatus != value)
                {
                    _searceStatus = value;
                    OnPropertyChanged("SearceStatus");
                }
            }
        }

        /// <summary>
        /// Seven statuses, with All first, the same value Reset selects.
        /// </summary>
        public static readonly EbayPaymentStatusCodeType[] SearchStatusList = new EbayPaymentStatusCodeType[] 
        { EbayPaymentStatusCodeType.All, EbayPaymentStatusCodeType.BuyerCreditCardFailed, EbayPaymentStatusCodeType.BuyerECheckBounced, EbayPaymentStatusCodeType.BuyerFailedPaymentReportedBySeller, EbayPaymentStatusCodeType.NoPaymentFailure, EbayPaymentStatusCodeType.PaymentInProcess, EbayPaymentStatusCodeType.PayPalPaymentInProcess };
    }
}
