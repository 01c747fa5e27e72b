/*
 * A buyer group meant for UI binding. Each notifying setter raises PropertyChanged only when the
 * value actually changes, and IDataErrorInfo reports a missing GroupName. Countries are kept in
 * two forms: ContainCountries holds CountryCode objects, and ContainCountryCodes derives codes
 * from that collection whenever it has items, falling back to a separately stored list otherwise.
 * Conle builds a detached copy, and Ungrouped supplies one shared group with id 0.
 */
namespace JSON.GTA.Ali.Entity
{
    using JSON.GTA.Entity;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System;
    /// <summary>
    /// 买家分组
    /// </summary>
    public class AliBuyerGroup:INotifyPropertyChanged,IDataErrorInfo
    {
        /// <summary>
        /// Created once, when the class is first used. Every caller of Ungrouped gets this same
        /// object, so changing its properties changes it for all of them.
        /// </summary>
        private static readonly AliBuyerGroup _ungrouped = new AliBuyerGroup() { GroupId=0, GroupName=RSEntity.UngroupedName };
        private long _groupId;
        private string _groupName;
        private string _groupDesc;
        #region INotifyPropertyChanged
        /// <summary>
        /// The field target puts NonSerialized on the backing delegate, so binary serialization of
        /// a group does not try to serialize its subscribers.
        /// </summary>
        [field:NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// PropertyChanged
        /// </summary>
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
        /// OnPropertyChanged
        /// </summary>
        /// <param name="propertyName">propertyName</param>
        protected void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// 未分组的分组
        /// </summary>
        public static AliBuyerGroup Ungrouped
        {
            get
            {
                return AliBuyerGroup._ungrouped;
            }
        }

        /// <summary>
        /// 分组编号
        /// </summary>
        public Int64 GroupId
        {
            get
            {
                return _groupId;
            }
            set
            {
                // Assigning the current value again raises no event; the same check guards every
                // notifying setter in this class.
                if (_groupId != value)
                {
                    _groupId = value;
                    OnPropertyChanged("GroupId");
                }
            }
        }

        /// <summary>
        /// 分组名称
        /// </summary>
        public String GroupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                if (_groupName != value)
                {
                    _groupName = value;
                    OnPropertyChanged("GroupName");
                }
            }
        }

        /// <summary>
        /// 分组描述
        /// </summary>
        public String GroupDesc
        {
            get
            {
                return _groupDesc;
            }
            set
            {
                if (_groupDesc != value)
                {
                    _groupDesc = value;
                    OnPropertyChanged("GroupDesc");
                }
            }
        }

        private List<string> _containCountryCodes;
        /// <summary>
        /// 所包含的国家的代码列表。
        /// </summary>
        public List<string> ContainCountryCodes
        {
            get
            {
                // The collection wins when it has items: with countries CN and US this returns a
                // new list [CN, US] on each call and ignores any stored codes. With a null or
                // empty collection, the stored list is returned, and it may be null.
                if (ContainCountries != null && ContainCountries.Count > 0)
                {
                    return ContainCountries.Select(t => t.Code).ToList();
                }
                else
                {
                    return _containCountryCodes;
                }
            }
            // This setter raises no notification, and a value set here stays hidden by the getter
            // while ContainCountries has items.
            set { _containCountryCodes = value; }
        }

        private ObservableCollection<CountryCode> _containCountries;
        /// <summary>
        /// 所包含的国家
        /// </summary>
        public ObservableCollection<CountryCode> ContainCountries
        {
            get
            {
                return _containCountries;
            }
            set
            {
                if (_containCountries != value)
                {
                    _containCountries = value;
                    OnPropertyChanged("ContainCountries");
                }
            }
        }

        private bool _isAutoGroup;
        /// <summary>
        /// IsAutoGroup
        /// </summary>
        public bool IsAutoGroup
        {
            get
            {
                return _isAutoGroup;
            }
            set
            {
                if (_isAutoGroup != value)
                {
                    _isAutoGroup = value;
                    OnPropertyChanged("IsAutoGroup");
                }
            }
        }

        /// <summary>
        /// 克隆买家分组
        /// </summary>
        /// <returns>买家分组</returns>
        public AliBuyerGroup Conle()
        {
            var g = new AliBuyerGroup();
            g.GroupDesc = this.GroupDesc;
            g.GroupId = this.GroupId;
            g.GroupName = this.GroupName;
            // The copy starts with empty, non-null collections even when the source has none.
            g.ContainCountries = new ObservableCollection<CountryCode>();
            g.ContainCountryCodes = new List<string>();
            g.IsAutoGroup = this.IsAutoGroup;
            // Each country is rebuilt from its six fields, so the copy shares no CountryCode
            // objects with the source.
            if (ContainCountries != null && ContainCountries.Count > 0)
            {
                foreach (var country in ContainCountries)
                {
                    g.ContainCountries.Add(new CountryCode(country.Code, country.EnName, country.CnName, country.EmsCode, country.EmsNormalPartition, country.EmsRegisteredPartition));
                }
            }
            // This reads through the getter, so the codes come from ContainCountries when it has
            // items and from the stored list otherwise.
            if (ContainCountryCodes != null && ContainCountryCodes.Count > 0)
            {
                foreach (var countyCode in ContainCountryCodes)
                {
                    g.ContainCountryCodes.Add(countyCode);
                }
            }

            return g;
        }


        /// <summary>
        /// Only GroupName is validated, so the object-level error is either that property's message
        /// or empty.
        /// </summary>
        public string Error
        {
            get { return this["GroupName"]; }
        }

        /// <summary>
        /// Every column except GroupName yields an empty string; GroupName yields the required-name
        /// text only when it is null or empty.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "GroupName" && string.IsNullOrEmpty(GroupName))
                {
                    return RSEntity.GroupNameRequired;
                }
                return string.Empty;
            }
        }
    }
}
