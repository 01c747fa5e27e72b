/*
 * Record is a bindable row that ties a LanShouPeople, an OrderPacketInfo and a LogisticsManager to
 * display names and a scan time. Each setter stores a new value and raises PropertyChanged only
 * when the value actually differs, so bound views refresh only on real changes. The constructor
 * fills the two name properties from the related objects, with fixed placeholder text when one is
 * null, and stamps ScanningTime with the local time of construction. The names are taken once, so
 * assigning LanShouPeople or LogisticsManager later does not change LanShouPeopleName or
 * LogisticsManagerName.
 */
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.Ali.Entity;
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Views
{
    public class Record : INotifyPropertyChanged
    {
        #region PropertyChanged Support

        /// <summary>
        /// Backing delegate for PropertyChanged, kept as an explicit field so that it can carry
        /// NonSerialized and so that subscribers are not serialized with the record.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Raises this object's PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is null until the first handler subscribes, so with no listeners
            // nothing is raised.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion // PropertyChanged Support

        private LanShouPeople _lanShouPeople;
        private OrderPacketInfo _orderPacketInfo;
        private LogisticsManager _logisticsManager;
        private DateTime _scanningTime;
        private string _LanShouPeopleName;
        private string _logisticsManagerName;

        public LanShouPeople LanShouPeople
        {
            get { return _lanShouPeople; }
            set
            {
                // Assigning the same value again is a no-op and raises no notification.
                if (_lanShouPeople != value)
                {
                    _lanShouPeople = value;
                    OnPropertyChanged("LanShouPeople");
                }
            }
        }

        public OrderPacketInfo OrderPacketInfo
        {
            get { return _orderPacketInfo; }
            set
            {
                if (_orderPacketInfo != value)
                {
                    _orderPacketInfo = value;
                    OnPropertyChanged("OrderPacketInfo");
                }
            }
        }

        public LogisticsManager LogisticsManager
        {
            get { return _logisticsManager; }
            set
            {
                if (_logisticsManager != value)
                {
                    _logisticsManager = value;
                    OnPropertyChanged("LogisticsManager");
                }
            }
        }

        public DateTime ScanningTime
        {
            get { return _scanningTime; }
            set
            {
                // DateTime values compare by value, so setting an equal time raises nothing.
                if (_scanningTime != value)
                {
                    _scanningTime = value;
                    OnPropertyChanged("ScanningTime");
                }
            }
        }

        public string LanShouPeopleName
        {
            get { return _LanShouPeopleName; }
            set
            {
                // String != compares contents, so an equal string with a different reference does
                // not trigger a notification.
                if (_LanShouPeopleName != value)
                {
                    _LanShouPeopleName = value;
                    OnPropertyChanged("LanShouPeopleName");
                }
            }
        }

        public string LogisticsManagerName
        {
            get { return _logisticsManagerName; }
            set
            {
                if (_logisticsManagerName != value)
                {
                    _logisticsManagerName = value;
                    OnPropertyChanged("LogisticsManagerName");
                }
            }
        }

        /// <summary>
        /// Notifications raised here reach nobody, because no handler can have subscribed before
        /// construction finishes.
        /// </summary>
        public Record(LanShouPeople lanShouPeople, OrderPacketInfo orderPacketInfo, LogisticsManager logisticsManager)
        {
            this.LanShouPeople = lanShouPeople;
            this.OrderPacketInfo = orderPacketInfo;
            this.LogisticsManager = logisticsManager;
            // This check must follow the assignment above, because it reads the property rather
            // than the parameter.
            if (this.LogisticsManager != null)
            {
                this.LogisticsManagerName = this.LogisticsManager.Name;
            }
            else
            {
                this.LogisticsManagerName = "无物流渠道";
            }
            if (this.LanShouPeople != null)
            {
                this.LanShouPeopleName = this.LanShouPeople.Name;
            }
            else
            {
                this.LanShouPeopleName = "无揽收人";
            }
            // The time comes from the local clock when the record is built, not from any of the
            // passed objects.
            this.ScanningTime =DateTime.Now;
        }
    }
}
