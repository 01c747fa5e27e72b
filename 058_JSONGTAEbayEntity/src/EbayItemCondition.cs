/*
 * Pairs a numeric condition ID with its display name and raises PropertyChanged whenever either
 * one is set to a different value.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Ebay.Entity
{
    /*   <summary>
    ebay物品状态
    </summary>*/
    public class EbayItemCondition : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged 成员
        /// <summary>
        /// Kept as an explicit field marked NonSerialized, so formatters that honour that attribute
        /// skip the subscriber list.
        /// </summary>
        [field: NonSerialized]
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
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #region 成员变量
        private int _conditionID;
        public int ConditionID
        {
            get
            {
                return _conditionID;
            }
            set
            {
                // Setting the current value again raises no event. DisplayName works the same way,
                // and its string comparison is ordinal and case-sensitive.
                if (_conditionID != value)
                {
                    _conditionID = value;
                    OnPropertyChanged("ConditionID");
                }
            }
        }
        private string _displayName;
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    OnPropertyChanged("DisplayName");
                }
            }
        }
        #endregion
    }
}
