/*
 * A keyword list condition. Datas holds the accepted strings, Compare tests one value against them
 * ignoring case and surrounding spaces, and ToString joins them for display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Entity.FilterType
{
    public class StringArrayModel : IOrderFilterType, INotifyPropertyChanged
    {
        #region 实现INotifyPropertyChanged接口
        /// <summary>
        /// NonSerialized keeps bound event handlers out of serialized copies.
        /// </summary>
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

        private List<string> _datas;
        public List<string> Datas
        {
            get { return _datas; }
            set
            {
                // This is a reference check, so only assigning a new list raises the event;
                // editing the current list in place does not.
                if (_datas != value)
                {
                    _datas = value;

                    OnPropertyChanged("Datas");
                }
            }
        }

        /// <summary>
        /// 数据包含字符串（不区分大小写）
        /// </summary>
        public bool Compare(string value)
        {
            // A null or empty list accepts every value, including null.
            if (Datas != null && Datas.Count > 0)
            {
                // Both sides are lowered and trimmed before comparison, so the entry "Red" accepts
                // " red". A null value never equals a lowered entry, so it fails.
                if (!Datas.Contains(m => m.ToLower().Trim() == value?.ToLower().Trim()))
                    return false;
            }
            return true;
        }

        public override string ToString()
        {
            if (Datas != null && Datas.Count > 0)
            {
                return string.Join(",", Datas);
            }
            return string.Empty;
        }
    }
}
