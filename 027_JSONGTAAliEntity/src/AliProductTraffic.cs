/*
 * Holds traffic and business statistics rows that tell listeners when a value changes.
 * AliProductTraffic records one PV value for a traffic source on a date and raises its own
 * PropertyChanged event. The two business-info classes add a date or a summary type to
 * ProductBusinessInfo and use the OnPropertyChanged they inherit from it. Every setter compares
 * before it assigns, so writing the current value again raises no event.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    public class AliProductTraffic
    {
        /// <summary>
        /// 流量来源
        /// </summary>
        public ProFlowStatistics TrafficType
        {
            get { return _trafficType; }
            set
            {
                // The event fires only on a real change, so a bound view does not refresh when the
                // same traffic source is written again.
                if (_trafficType != value)
                {
                    _trafficType = value;
                    OnPropertyChanged("TrafficType");
                }
            }
        }
        private ProFlowStatistics _trafficType;
        /// <summary>
        /// 数据时间
        /// </summary>
        public DateTime Date
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    _data = value;
                    OnPropertyChanged("Date");
                }
            }
        }
        private DateTime _data;

        /// <summary>
        /// 流量来源的PV
        /// </summary>
        public double Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }
        private double _value;
        #region INotifyPropertyChanged Members
        /// <summary>
        /// Subscribers live in this explicit field so the custom add and remove accessors can
        /// manage them. NonSerialized marks the field to be skipped by serializers that honour that
        /// attribute.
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
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the delegate field is null, so this check avoids invoking a null
            // delegate.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
    public class AliProEverydayBusinessInfo : ProductBusinessInfo
    {
        /// <summary>
        /// 时间
        /// </summary>
        public DateTime Date
        {
            get
            {
                return _date;
            }
            set
            {
                // Follows the same compare-then-notify pattern, but the notification goes through
                // the OnPropertyChanged inherited from ProductBusinessInfo.
                if (_date != value)
                {
                    _date = value;
                    OnPropertyChanged("Date");
                }
            }
        }
        private DateTime _date;
    }
    public class AliProSummaryBusiness : ProductBusinessInfo
    {
        /// <summary>
        /// 汇总类型
        /// </summary>
        public int SummaryType
        {
            get { return _summaryType; }
            set
            {
                // Any int is accepted, and only a different value raises the SummaryType
                // notification.
                if (_summaryType != value)
                {
                    _summaryType = value;
                    OnPropertyChanged("SummaryType");
                }
            }
        }
        private int _summaryType;
    }
}
