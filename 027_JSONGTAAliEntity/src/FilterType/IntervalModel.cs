/*
 * A numeric range condition where a bound of 0 leaves that side open. Compare tests a value
 * against the range, ToString describes it, and the IDataErrorInfo indexer flags a minimum above
 * the maximum. Each bound's setter notifies both properties so a bound view re-validates the pair.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Entity.FilterType
{
    public class IntervalModel : IOrderFilterType, INotifyPropertyChanged, IDataErrorInfo
    {
        #region 实现INotifyPropertyChanged接口
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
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

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                this._propertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private double _maxValue;
        public double MaxValue
        {
            get { return _maxValue; }
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    OnPropertyChanged("MaxValue");
                    // Also notifies MinValue, so its validation error clears or appears when only
                    // the maximum changes.
                    OnPropertyChanged("MinValue");
                }
            }
        }

        private double _minValue;
        public double MinValue
        {
            get { return _minValue; }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    OnPropertyChanged("MinValue");
                    OnPropertyChanged("MaxValue");
                }
            }
        }

        internal bool Compare(double value)
        {
            // Bounds are inclusive and only positive bounds count. With Min 10 and Max 20, both 10
            // and 20 pass and 25 fails; with both at 0 everything passes.
            if (MinValue > 0 && value < MinValue) return false;
            if (MaxValue > 0 && value > MaxValue) return false;
            return true;
        }

        /// <summary>
        /// Min 0 with Max 50 gives "小于50", and Min 5 with Max 50 gives "5 - 50".
        /// </summary>
        public override string ToString()
        {
            //大于，小于，之间
            if (MinValue == 0 && MaxValue == 0) return string.Empty;
            if (MinValue == 0 && MaxValue != 0)
            {
                return string.Format("小于{0}", MaxValue);
            }
            else if (MinValue != 0 && MaxValue == 0)
            {
                return string.Format("大于{0}", MinValue);
            }
            else
            {
                return string.Format("{0} - {1}", MinValue, MaxValue);
            }
        }

        #region IDataErrorInfo
        public string Error => this.GetError();
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "MaxValue":
                    case "MinValue":
                        // Checked only when both bounds are set, so Min 30 with Max 0 is valid
                        // (open top). Min 30 with Max 20 reports the error on both fields.
                        if (MinValue != 0 && MaxValue != 0)
                        {
                            if (MinValue > MaxValue) return "最小值不能大于最大值";
                        }
                        break;
                }
                return string.Empty;
            }
        }

        #endregion
    }
}
