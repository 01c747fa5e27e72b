/*
 * Bindable search filter for record queries: Start and Limit for paging, text filters for numbers,
 * channel and recipient fields, an optional date range, and a status chosen from a fixed list.
 * Each setter raises PropertyChanged only when the value changes, and the paging and date setters
 * notify both names of their pair so a bound view re-checks the partner field. The IDataErrorInfo
 * members validate Start and Limit against each other, and the constructor sets the date range to
 * the last seven days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace JSON.GTA.Logistics.Veltarix
{
    [DataContract(Name = "QueryCondition")]
    public class QueryCondition : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Holds the subscribers of PropertyChanged and is kept out of serialization, so handlers
        /// are never written with the data.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Explicit add and remove accessors route every subscription into the field above.
        /// </summary>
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
        /// Raises PropertyChanged with this instance as sender, and does nothing when no handler is
        /// attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private int _start;

        [DataMember]
        public int Start
        {
            get
            {
                return this._start;
            }
            set
            {
                if (this._start != value)
                {
                    this._start = value;
                    // Limit is notified as well because Limit's validation depends on Start, so a
                    // bound view refreshes both error states.
                    this.OnPropertyChanged("Limit");
                    this.OnPropertyChanged("Start");
                }
            }
        }

        /// <summary>
        /// The page size defaults to 50 until a caller sets it.
        /// </summary>
        private int _limit = 50;

        [DataMember]
        public int Limit
        {
            get
            {
                return this._limit;
            }
            set
            {
                if (this._limit != value)
                {
                    this._limit = value;
                    // Mirrors the Start setter: both names are raised so both sides of the
                    // Start/Limit rule are re-validated.
                    this.OnPropertyChanged("Limit");
                    this.OnPropertyChanged("Start");
                }
            }
        }

        private string _number;

        [DataMember]
        public string Number
        {
            get
            {
                return this._number;
            }
            set
            {
                // C# string comparison is by value, so assigning equal text raises no
                // notification.
                if (this._number != value)
                {
                    this._number = value;
                    this.OnPropertyChanged("Number");
                }
            }
        }

        private string _refNumber;
        
        [DataMember]
        public string RefNumber
        {
            get 
            { 
                return _refNumber; }
            set
            {
                if (_refNumber != value)
                {
                    _refNumber = value;
                    this.OnPropertyChanged("RefNumber");
                }
            }
        }

        private string _trackingNumber;

        [DataMember]
        public string TrackingNumber
        {
            get
            {
                return _trackingNumber;
            }
            set
            {
                if (_trackingNumber != value)
                {
                    _trackingNumber = value;
                    this.OnPropertyChanged("TrackingNumber");
                }
            }
        }


        private string _channel;

        [DataMember]
        public string Channel
        {
            get
            {
                return this._channel;
            }
            set
            {
                if (this._channel != value)
                {
                    this._channel = value;
                    this.OnPropertyChanged("Channel");
                }
            }
        }

        private DateTime? _beginDate;

        [DataMember]
        public DateTime? BeginDate
        {
            get
            {
                return this._beginDate;
            }
            set
            {
                // Comparison of nullable values: changing between null and a date counts as a
                // change, while two nulls compare equal and raise nothing.
                if (this._beginDate != value)
                {
                    this._beginDate = value;
                    // Both dates are notified so anything bound to either end of the range
                    // refreshes when one end moves.
                    this.OnPropertyChanged("BeginDate");
                    this.OnPropertyChanged("EndDate");
                }
            }
        }

        private DateTime? _endDate;

        [DataMember]
        public DateTime? EndDate
        {
            get
            {
                return this._endDate;
            }
            set
            {
                if (this._endDate != value)
                {
                    this._endDate = value;
                    // Same pairing as in BeginDate, so both range properties refresh on either
                    // change.
                    this.OnPropertyChanged("BeginDate");
                    this.OnPropertyChanged("EndDate");
                }
            }
        }

        private string _apName;

        /// <summary>
        /// 收件人
        /// </summary>
        [DataMember]
        public string ApName
        {
            get
            {
                return _apName;
            }
            set
            {
                if (_apName != value)
                {
                    _apName = value;
                    this.OnPropertyChanged("ApName");
                }
            }
        }

        private string _apBuyerID;

        [DataMember]
        public string ApBuyerID
        {
            get
            {
                return _apBuyerID;
            }
            set
            {
                if (_apBuyerID != value)
                {
                    _apBuyerID = value;
                    this.OnPropertyChanged("ApBuyerID");
                }
            }
        }

        private string _ebayId;

        [DataMember]
        public string EbayId
        {
            get
            {
                return _ebayId;
            }
            set
            {
                if (_ebayId != value)
                {
                    _ebayId = value;
                    this.OnPropertyChanged("EbayId");
                }
            }
        }

        /// <summary>
        /// Fixed choices for a status picker. Each pair maps a display label to a status code
        /// string, and the same array is returned on every read.
        /// </summary>
        private readonly IEnumerable<KeyValuePair<string, string>> _packageStatus =  new[]{
                new KeyValuePair<string, string>("已预报", "2"),
                new KeyValuePair<string, string>("正在处理", "3"),
                new KeyValuePair<string, string>("已投递", "4")
            };
        public IEnumerable<KeyValuePair<string, string>> PackageStatus
        {
            get {
                return _packageStatus;
            }
        }

        private string _status;
        /// <summary>
        /// Status and PackageStatus carry no DataMember, so neither is part of the serialized
        /// contract.
        /// </summary>
        public string Status
        {
            get { return this._status; }
            set {
                if (_status != value)
                {
                    _status = value;
                    this.OnPropertyChanged("Status");
                }
            }
        }


        /// <summary>
        /// Example: on day D the range becomes D minus 6 days through D, both at midnight, which is
        /// seven calendar days counting both ends. No handlers can be attached yet, so these setter
        /// notifications reach nobody.
        /// </summary>
        public QueryCondition()
        {
            //默认为近七天
            this.BeginDate = DateTime.Now.Date.AddDays(-6);
            this.EndDate = DateTime.Now.Date;
        }

        #region IDataErrorInfo 成员

        /// <summary>
        /// Collects the messages for Start and Limit and joins those that are not blank with
        /// Environment.NewLine, returning an empty string when both are valid.
        /// </summary>
        public string Error
        {
            get
            {
                List<string> errorList = new List<string>() { 
                    this["Start"], this["Limit"] 
                };

                // RemoveAll drops null, empty and whitespace-only messages before joining.
                errorList.RemoveAll(e => string.IsNullOrWhiteSpace(e));
                if (errorList.Count > 0)
                {
                    // Example: Start -1 with Limit 0 fails both checks, so two lines are returned,
                    // one for each property.
                    return string.Join(Environment.NewLine, errorList);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Validates a single property by name and returns its message. Valid values and any name
        /// other than Start and Limit yield an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get {
                switch (columnName)
                {
                    case "Start":
                        // Start must be 0 or more and may not exceed Limit. Example: Start 60 with
                        // Limit 50 fails the second check, while Start 0 with Limit 50 passes.
                        if (this.Start < 0)
                        {
                            return "开始条数必须大于或等于0";
                        }
                        if (this.Start > this.Limit)
                        {
                            return "开始条数必须小于或等于截止条数";
                        }
                        //属性通知
                        this.Limit = this.Limit;
                        break;
                    case "Limit":
                        // Limit must be at least 1 and not below Start. Equal values pass, so
                        // Start 50 with Limit 50 is valid.
                        if (this.Limit < 1)
                        {
                            return "截止条数必须大于或等于1";
                        }
                        if (this.Limit < this.Start)
                        {
                            return "截止条数必须大于或等于开始条数";
                        }
                        //属性通知
                        this.Start = this.Start;
                        break;
                }
                return string.Empty;
            }
        }

        #endregion
    }
}
