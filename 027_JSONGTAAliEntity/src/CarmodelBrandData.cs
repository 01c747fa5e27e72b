/*
 * Holds car-model lookup data as a tree of NewNavigation nodes, each carrying an array of
 * selectable vehicle rows, alongside plain brand, country and link-target records. In each node,
 * DataSourceLists holds the full set of rows and DisplayDataSourceLists holds the subset shown.
 * Search narrows that subset by matching text against Engine and Trim. When a row's IsSelected
 * changes, the row calls its Parent's parameterless OnPropertyChanged, which recounts the ticked
 * rows into SelectedQty. Name and ToString build a breadcrumb by walking up the Parent links.
 */
using System;
using System.Linq;

namespace JSON.GTA.Ali.Entity
{
    public class CarmodelFindbytecidsDataSourceList : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Marked NonSerialized so binary serialization skips subscribers; the explicit add/remove
        /// accessors below work on this field so it can carry that attribute.
        /// </summary>
        [System.NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { _propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Combine(_propertyChanged, value); } remove { _propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Remove(_propertyChanged, value); } }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the field is null and the notification is skipped.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }


        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Only a real change notifies, so assigning the same value again does not trigger
                // a recount in the parent.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    // Has the owning node recount its ticked rows; a row whose Parent is unset
                    // skips this, so SelectedQty only follows rows whose Parent points at the node
                    // holding them.
                    Parent?.OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 父节点
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public NewNavigation Parent { get; set; }

        public string Country { get; set; }

        public string Trim { get; set; }

        public string Year { get; set; }
        public string Engine { get; set; }
        public string Model { get; set; }
        public string Make { get; set; }
        public string Afid { get; set; }
        public long CarType { get; set; }
    }

    public class NewNavigation : System.ComponentModel.INotifyPropertyChanged
    {
        [System.NonSerialized]
        private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged { add { _propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Combine(_propertyChanged, value); } remove { _propertyChanged = (System.ComponentModel.PropertyChangedEventHandler)Delegate.Remove(_propertyChanged, value); } }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// 父节点
        /// </summary>
        public NewNavigation Parent { get; set; }

        private CarmodelFindbytecidsDataSourceList[] _dataSourceLists;
        /// <summary>
        /// 数据源
        /// </summary>
        public CarmodelFindbytecidsDataSourceList[] DataSourceLists
        {
            get
            {
                return _dataSourceLists;
            }
            set
            {
                // Compares array references: reassigning the same instance does nothing, while a
                // new array with equal contents counts as a change.
                if (_dataSourceLists != value)
                {
                    _dataSourceLists = value;
                    OnPropertyChanged("DataSourceLists");
                    // A new source resets the display to the full array, dropping any earlier
                    // Search filter; SelectedQty is not recomputed here.
                    DisplayDataSourceLists = DataSourceLists;
                }
            }
        }
        private CarmodelFindbytecidsDataSourceList[] _displayDataSourceLists;
        /// <summary>
        /// 显示的数据
        /// </summary>
        public CarmodelFindbytecidsDataSourceList[] DisplayDataSourceLists
        {
            get
            {
                return _displayDataSourceLists;
            }
            set
            {
                if (_displayDataSourceLists != value)
                {
                    _displayDataSourceLists = value;
                    OnPropertyChanged("DisplayDataSourceLists");
                }
            }
        }

        public void Search(string[] searchTexts, bool alwaysShowSelected)
        {
            if (searchTexts.IsEmptyAndGreaterThanZero())
            {
                // Keeps a row when any term appears, case-insensitively via ToLower, in Engine or
                // Trim, or when the row is ticked and alwaysShowSelected is set; e.g. terms
                // ["v6","gl"] keep a row whose Engine is "3.0 V6". A null DataSourceLists leaves
                // the display null.
                DisplayDataSourceLists = DataSourceLists?.Where(i =>
                {
                    foreach (var searchText in searchTexts)
                    {
                        // A null Engine or Trim gives null from ?., which fails the == true test
                        // instead of throwing.
                        if ((i.Engine?.ToLower().Contains(searchText.ToLower()) == true
                        || i.Trim?.ToLower().Contains(searchText.ToLower()) == true
                        || (i.IsSelected && alwaysShowSelected)))
                        {
                            return true;
                        }
                    }
                    return false;
                }).ToArray();
            }
            else
            {
                // Otherwise the whole source array is shown again.
                DisplayDataSourceLists = DataSourceLists;
            }
        }

        public void OnPropertyChanged()
        {
            // Counts ticked rows, or 0 without a source array; e.g. 5 rows with 2 ticked gives 2,
            // and SelectedQty notifies only if that differs from its last value.
            SelectedQty = _dataSourceLists == null ? 0 : _dataSourceLists.Count(c => c.IsSelected);
        }


        private int _selectedQty;
        public int SelectedQty
        {
            get
            {
                return _selectedQty;
            }
            set
            {
                if (_selectedQty != value)
                {
                    _selectedQty = value;
                    OnPropertyChanged("SelectedQty");
                }
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Count { get; set; }
        /// <summary>
        /// 路径名称
        /// </summary>
        public string Name
        {
            get
            {
                // Leaves off this node's count, but ancestors are rendered by ToString and keep
                // theirs: root "Cars" with Count 12 and child "Sedan" give "Cars(12) >> Sedan".
                if (Parent == null) return $"{Title}";
                else return $"{Parent.ToString()} >> {Title}";
            }
        }
        public override string ToString()
        {
            // Same chain with this node's count added, so that child with Count 3 gives "Cars(12)
            // >> Sedan(3)".
            if (Parent == null) return $"{Title}({Count})";
            else return $"{Parent.ToString()} >> {Title}({Count})";
        }
    }
    public class CarmodelBrandData
    {
        public string BrandLogoID { get; set; }
        public string BrandName { get; set; }
        public long BrandId { get; set; }
    }
    public class CarmodelCountryData
    {
        public string CountryCode { get; set; }
        public long Usage { get; set; }
        public string CountryName { get; set; }
    }
    public class CarmodelLinktargetData
    {
        public string LinkingTargetType { get; set; }
        public long ArticleLinkId { get; set; }
        public long LinkingTargetId { get; set; }
        public bool Linked { get; set; }
    }
}
