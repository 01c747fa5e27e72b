/*
 * Holds the filter a user fills in to list logistics orders, so a data-bound form can both track
 * edits and show validation. Each setter stores a value only when it changed and then raises
 * PropertyChanged. IDataErrorInfo's indexer checks the date range and the weight range, and Error
 * gathers those per-field messages into one text. Properties that form a range raise change for
 * both ends, so a bound form re-reads the error of the other end too.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System;
using System.Linq;
using System.Collections.Generic;

namespace JSON.Veltarix.API.Contract
{
    [DataContract(Name = "QueryCondition")]
    public class QueryCondition : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// The handler list lives in this field behind custom event accessors so it can carry
        /// [NonSerialized]. Serializers that honour that attribute then skip the subscribers.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        string _number;
        string _trackingNumber;
        string _channel;
        string _country;
        DateTime? _beginDate;
        DateTime? _endDate;
        decimal? _minWeight;
        decimal? _maxWeight;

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
        /// Raises only when someone subscribed; the name is passed as given, so it must match the
        /// property name exactly for bindings to refresh.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 获取或设置订单号
        /// </summary>
        [DataMember]
        public string Number
        {
            get { return _number; }
            set
            {
                // Equal assignments are ignored, so setting the same value raises no event.
                if (_number != value)
                {
                    _number = value;
                    OnPropertyChanged("Number");
                }
            }
        }

        /// <summary>
        /// 获取或设置运单号
        /// </summary>
        [DataMember]
        public string TrackingNumber
        {
            get { return _trackingNumber; }
            set
            {
                if (_trackingNumber != value)
                {
                    _trackingNumber = value;
                    OnPropertyChanged("TrackingNumber");
                }
            }
        }

        /// <summary>
        /// 获取或设置物流渠道
        /// </summary>
        [DataMember]
        public string Channel
        {
            get { return _channel; }
            set
            {
                if (_channel != value)
                {
                    _channel = value;
                    OnPropertyChanged("Channel");
                }
            }
        }

        /// <summary>
        /// 获取或设置国家
        /// </summary>
        [DataMember]
        public string Country
        {
            get { return _country; }
            set
            {
                if (_country != value)
                {
                    _country = value;
                    OnPropertyChanged("Country");
                }
            }
        }

        /// <summary>
        /// 获取或设置开始时间
        /// </summary>
        [DataMember]
        public DateTime? BeginDate
        {
            get { return _beginDate; }
            set
            {
                if (_beginDate != value)
                {
                    _beginDate = value;
                    OnPropertyChanged("BeginDate");
                    // The other end is announced too because its validity depends on this one:
                    // after BeginDate moves past EndDate, EndDate's message also changes.
                    OnPropertyChanged("EndDate");
                }
            }
        }

        /// <summary>
        /// 获取或设置结束时间
        /// </summary>
        [DataMember]
        public DateTime? EndDate
        {
            get { return _endDate; }
            set
            {
                if (_endDate != value)
                {
                    _endDate = value;
                    OnPropertyChanged("BeginDate");
                    OnPropertyChanged("EndDate");
                }
            }
        }

        /// <summary>
        /// 获取或设置重量最小值
        /// </summary>
        [DataMember]
        public decimal? MinWeight
        {
            get { return _minWeight; }
            set
            {
                if (_minWeight != value)
                {
                    _minWeight = value;
                    // Same pairing as the dates: MinWeight and MaxWeight are checked against each
                    // other.
                    OnPropertyChanged("MinWeight");
                    OnPropertyChanged("MaxWeight");
                }
            }
        }

        /// <summary>
        /// 获取或设置重量最大值
        /// </summary>
        [DataMember]
        public decimal? MaxWeight
        {
            get { return _maxWeight; }
            set
            {
                if (_maxWeight != value)
                {
                    _maxWeight = value;
                    OnPropertyChanged("MinWeight");
                    OnPropertyChanged("MaxWeight");
                }
            }
        }

        /// <summary>
        /// Defaults BeginDate to midnight six days before today, e.g. on the 10th it becomes the
        /// 4th at 00:00. EndDate and both weights stay null.
        /// </summary>
        public QueryCondition()
        {
            BeginDate = System.DateTime.Now.Date.AddDays(-6);
        }

        /// <summary>
        /// 整体错误
        /// </summary>
        public string Error
        {
            get
            {
                // Only the four range properties are checked; Number, TrackingNumber, Channel and
                // Country never produce an error.
                var errorList = new List<string>();
                errorList.Add(this["BeginDate"]);
                errorList.Add(this["EndDate"]);
                errorList.Add(this["MinWeight"]);
                errorList.Add(this["MaxWeight"]);
                // The indexer returns string.Empty for valid fields, so blanks are removed before
                // joining. For example, MinWeight 5 and MaxWeight 3 give two lines, one per weight
                // field.
                errorList.RemoveAll(p => string.IsNullOrWhiteSpace(p));
                if (errorList.Count > 0)
                {
                    return string.Join(Environment.NewLine, errorList);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 指定字段错误
        /// </summary>
        /// <param name="columnName">属性名</param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                // Unknown names, including the four text properties, fall through to string.Empty.
                switch (columnName)
                {
                    case "BeginDate":
                        // A null on either side means there is no range to check. With BeginDate
                        // on the 10th and EndDate on the 9th, both the BeginDate and EndDate
                        // entries report, each with its own message.
                        if (BeginDate != null && EndDate != null && BeginDate > EndDate)
                        {
                            return "开始时间必须小于或等于结束时间";
                        }
                        break;
                    case "EndDate":
                        if (BeginDate != null && EndDate != null && EndDate < BeginDate)
                        {
                            return "结束时间必须大于或等于开始时间";
                        }
                        break;
                    case "MinWeight":
                        // The positivity check comes first, so MinWeight 0 reports only that
                        // message, even if MaxWeight is smaller.
                        if (MinWeight != null && MinWeight.Value <= 0)
                        {
                            return "重量最小值必须大于零";
                        }
                        if (MinWeight != null && MaxWeight != null && MaxWeight.Value < MinWeight.Value)
                        {
                            return "重量最小值必须小于或等于最大值";
                        }
                        break;
                    case "MaxWeight":
                        // Mirrors MinWeight: a zero or negative MaxWeight is reported before the
                        // comparison, and equal bounds such as 2 and 2 pass.
                        if (MaxWeight != null && MaxWeight.Value <= 0)
                        {
                            return "重量最大值必须大于零";
                        }
                        if (MaxWeight != null && MinWeight != null && MaxWeight.Value < MinWeight.Value)
                        {
                            return "重量最大值必须大于或等于最小值";
                        }
                        break;
                }
                return string.Empty;
            }
        }
    }
}
