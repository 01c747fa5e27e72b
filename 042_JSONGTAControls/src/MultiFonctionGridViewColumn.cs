/*
 * Extends a GridView column with sorting, filtering and layout settings held as dependency
 * properties, so they can be bound or styled in XAML. Most of these properties only store a value
 * and have no callback. CanFilter is different: it is a read-only flag that SetCanFilter
 * recomputes whenever FilterType, FilterField or CustomFilterItems changes. Changing FilterType
 * also resets FilterRange for the Char and Number types before that flag is recomputed.
 * GetFilterValue is the one member that works on data: it reads the FilterField member of a row
 * item and passes it through FilterConverter when one is set.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;


namespace JSON.GTA.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    public class MultiFonctionGridViewColumn : GridViewColumn
    {
        /// <summary>
        /// Assigned to FilterRange when FilterType becomes Char. It is also FilterRange's
        /// registered default, so a column that never sets a range gets this value.
        /// </summary>
        private const int CHAN_RANGE = 5;
        /// <summary>
        /// Assigned to FilterRange when FilterType becomes Number.
        /// </summary>
        private const int NUMBER_RANGE = 10;
        #region SortFields
        /// <summary>
        /// Default null; setting it triggers nothing in this class.
        /// </summary>
        public string SortFields
        {
            get { return (string)GetValue(SortFieldsProperty); }
            set { SetValue(SortFieldsProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SortFields.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SortFieldsProperty =
            DependencyProperty.Register("SortFields", typeof(string), typeof(MultiFonctionGridViewColumn), new UIPropertyMetadata(null));
        #endregion

        #region IsDisableSort
        public static readonly DependencyProperty IsDisableSortProperty =
            DependencyProperty.Register("IsDisableSort", typeof(bool), typeof(MultiFonctionGridViewColumn), new PropertyMetadata(false));

        /// <summary>
        /// Default false; there is no change callback, so the value only matters to code that reads
        /// it.
        /// </summary>
        public bool IsDisableSort
        {
            get { return (bool)GetValue(IsDisableSortProperty); }
            set { SetValue(IsDisableSortProperty, value); }
        }
        #endregion

        #region FirstFidldSort
        public static readonly DependencyProperty FirstFidldDesSortProperty =
            DependencyProperty.Register("FirstFidldDesSort", typeof(bool), typeof(MultiFonctionGridViewColumn), new PropertyMetadata(false));

        /// <summary>
        /// This and FirstFidldAscSort are separate properties that both default to false, and
        /// nothing in this class ties one to the other.
        /// </summary>
        public bool FirstFidldDesSort
        {
            get { return (bool)GetValue(FirstFidldDesSortProperty); }
            set { SetValue(FirstFidldDesSortProperty, value); }
        }
        #endregion

        #region FirstFidldSort
        public static readonly DependencyProperty FirstFidldAscSortProperty =
            DependencyProperty.Register("FirstFidldAscSort", typeof(bool), typeof(MultiFonctionGridViewColumn), new PropertyMetadata(false));

        public bool FirstFidldAscSort
        {
            get { return (bool)GetValue(FirstFidldAscSortProperty); }
            set { SetValue(FirstFidldAscSortProperty, value); }
        }
        #endregion

        #region SortDirection   
        /// <summary>
        /// Nullable with a default of null, so a column can carry no direction at all.
        /// </summary>
        public ListSortDirection? SortDirection
        {
            get { return (ListSortDirection?)GetValue(SortDirectionProperty); }
            set { SetValue(SortDirectionProperty, value); }
        }

        public static readonly DependencyProperty SortDirectionProperty =
            DependencyProperty.Register("SortDirection", typeof(ListSortDirection?), typeof(MultiFonctionGridViewColumn), new UIPropertyMetadata(null));
        #endregion

        #region CanFilter
        public static readonly DependencyProperty CanFilterProperty =
            DependencyProperty.Register("CanFilter", typeof(bool), typeof(MultiFonctionGridViewColumn), new UIPropertyMetadata(false));

        /// <summary>
        /// Derived value: the setter is private and SetCanFilter is its only writer here, so
        /// callers can read it but cannot assign it.
        /// </summary>
        public bool CanFilter
        {
            get
            {
                return (bool)GetValue(CanFilterProperty);
            }
            private set
            {
                SetValue(CanFilterProperty, value);
            }
        }

        /// <summary>
        /// Custom filtering needs a non-null, non-empty CustomFilterItems array. Every other type
        /// needs a FilterField that is not null, empty or whitespace. For example, FilterType
        /// String with FilterField "Name" gives true, while Custom with an empty array gives false
        /// whatever FilterField holds.
        /// </summary>
        private void SetCanFilter()
        {
            bool value;
            if (FilterType == FilterType.Custom)
            {
                value = CustomFilterItems != null && CustomFilterItems.Length != 0;
            }
            else
            {
                value = !string.IsNullOrWhiteSpace(this.FilterField);
            }
            // SetCurrentValue changes the effective value without replacing a binding or style
            // setter on CanFilterProperty, which SetValue would do.
            this.SetCurrentValue(CanFilterProperty, value);
        }
        #endregion

        #region ShowFilter
        public static readonly DependencyProperty IsShowFilterProperty =
            DependencyProperty.Register("IsShowFilter", typeof(bool), typeof(MultiFonctionGridViewColumn), new UIPropertyMetadata(false));

        public bool IsShowFilter
        {
            get { return (bool)GetValue(IsShowFilterProperty); }
            set { SetValue(IsShowFilterProperty, value); }
        }
        #endregion

        #region FilterItems
        public static readonly DependencyProperty FilterItemsProperty =
            DependencyProperty.Register("FilterItems", typeof(FilterItem[]), typeof(MultiFonctionGridViewColumn), new UIPropertyMetadata(null));

        public FilterItem[] FilterItems
        {
            get { return (FilterItem[])GetValue(FilterItemsProperty); }
            set { SetValue(FilterItemsProperty, value); }
        }
        #endregion

        #region IsFilter
        public static readonly DependencyProperty IsFilterProperty =
            DependencyProperty.Register("IsFilter", typeof(bool), typeof(MultiFonctionGridViewColumn), new UIPropertyMetadata(false));

        public bool IsFilter
        {
            get { return (bool)GetValue(IsFilterProperty); }
            set { SetValue(IsFilterProperty, value); }
        }
        #endregion

        #region FilterType  
        /// <summary>
        /// Defaults to FilterType.String. The callback fires only on an actual change, so a column
        /// left at the default never runs OnFilterTypeChanged, and CanFilter is first computed when
        /// FilterField or CustomFilterItems is set.
        /// </summary>
        public FilterType FilterType
        {
            get { return (FilterType)GetValue(FilterTypeProperty); }
            set { SetValue(FilterTypeProperty, value); }
        }

        public static readonly DependencyProperty FilterTypeProperty =
            DependencyProperty.Register("FilterType", typeof(FilterType), typeof(MultiFonctionGridViewColumn), new UIPropertyMetadata(FilterType.String, OnFilterTypeChanged));

        /// <summary>
        /// The cast holds because the property is registered with this class as its owner.
        /// </summary>
        private static void OnFilterTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiFonctionGridViewColumn)d).OnFilterTypeChanged();
        }

        /// <summary>
        /// FilterRange is reset first, then CanFilter is recomputed against the new type. Every
        /// other type, including String and Custom, leaves FilterRange untouched.
        /// </summary>
        protected void OnFilterTypeChanged()
        {
            switch (this.FilterType)
            {
                case FilterType.Char:
                    // This overwrites the effective FilterRange, so a range assigned before
                    // FilterType becomes Char is replaced by CHAN_RANGE. To keep a custom range,
                    // set FilterRange after FilterType.
                    this.SetCurrentValue(FilterRangeProperty, CHAN_RANGE);
                    break;
                case FilterType.Number:
                    this.SetCurrentValue(FilterRangeProperty, NUMBER_RANGE);
                    break;
            }
            this.SetCanFilter();
        }
        #endregion

        #region Nombre de regroup
        /// <summary>
        /// Defaults to CHAN_RANGE, even though the default FilterType is String.
        /// </summary>
        public static readonly DependencyProperty FilterRangeProperty =
            DependencyProperty.Register("FilterRange", typeof(int), typeof(MultiFonctionGridViewColumn), new UIPropertyMetadata(CHAN_RANGE));

        public int FilterRange
        {
            get
            {
                return (int)GetValue(FilterRangeProperty);
            }
            set
            {
                SetValue(FilterRangeProperty, value);
            }
        }
        #endregion

        #region FilterConverter
        public static readonly DependencyProperty FilterConverterProperty =
            DependencyProperty.Register("FilterConverter", typeof(IValueConverter), typeof(MultiFonctionGridViewColumn), new UIPropertyMetadata(null));

        /// <summary>
        /// Optional converter that GetFilterValue applies to the raw field value; null means no
        /// conversion.
        /// </summary>
        public IValueConverter FilterConverter
        {
            get
            {
                return (IValueConverter)GetValue(FilterConverterProperty);
            }
            set
            {
                SetValue(FilterConverterProperty, value);
            }
        }
        #endregion

        #region FilterColumnField

        /// <summary>
        /// The change callback recomputes CanFilter whenever the field name is set or cleared.
        /// </summary>
        public static readonly DependencyProperty FilterFieldProperty =
            DependencyProperty.Register("FilterField", typeof(string), typeof(MultiFonctionGridViewColumn),
                new UIPropertyMetadata(null, _onFilterFieldChanged));

        public string FilterField
        {
            get
            {
                return (string)GetValue(FilterFieldProperty);
            }
            set
            {
                SetValue(FilterFieldProperty, value);
            }
        }

        private static void _onFilterFieldChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiFonctionGridViewColumn)d).OnFilterFieldChanged();
        }

        protected void OnFilterFieldChanged()
        {
            SetCanFilter();
        }
        #endregion

        #region FilterTemplate

        public static readonly DependencyProperty FilterTemplateProperty =
            DependencyProperty.Register("FilterTemplate", typeof(DataTemplate), typeof(MultiFonctionGridViewColumn), new PropertyMetadata(null));

        /// <summary>
        /// 过滤器模板
        /// </summary>
        public DataTemplate FilterTemplate
        {
            get { return (DataTemplate)GetValue(FilterTemplateProperty); }
            set { SetValue(FilterTemplateProperty, value); }
        }

        #endregion

        #region CustomFilterItems
        /// <summary>
        /// 当过滤方式为自定义过滤方式时，需要提供自定义过滤的下拉项，显示为下拉列表
        /// </summary>
        public static readonly DependencyProperty CustomFilterItemsProperty =
            DependencyProperty.Register("CustomFilterItems", typeof(FilterItem[]), typeof(MultiFonctionGridViewColumn), new PropertyMetadata(null, OnCustomFilterItemsChanged));

        private static void OnCustomFilterItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MultiFonctionGridViewColumn)d).OnCustomFilterItemsChanged();
        }
        /// <summary>
        /// Only consulted by SetCanFilter when FilterType is Custom. For other types, a change
        /// still triggers a recompute but cannot alter the result.
        /// </summary>
        public FilterItem[] CustomFilterItems
        {
            get { return (FilterItem[])GetValue(CustomFilterItemsProperty); }
            set { SetValue(CustomFilterItemsProperty, value); }
        }

        private void OnCustomFilterItemsChanged()
        {
            SetCanFilter();
        }
        #endregion

        /// <summary>
        /// The member named by FilterField is read from item through ReflectionExt.GetValue. If
        /// FilterConverter is set, it converts that value with a null target type, a null parameter
        /// and the thread's current culture, so the converter must not depend on the first two.
        /// </summary>
        public object GetFilterValue(object item)
        {
            object value = ReflectionExt.GetValue(item, this.FilterField);
            if (this.FilterConverter != null)
            {
                return this.FilterConverter.Convert(value, null, null, System.Globalization.CultureInfo.CurrentCulture);
            }
            return value;
        }


        #region IsFixedWidth
        public static readonly DependencyProperty IsFixedWidthProperty =
            DependencyProperty.Register("IsFixedWidth", typeof(bool), typeof(MultiFonctionGridViewColumn), new UIPropertyMetadata(false));

        /// <summary>
        /// Default false; nothing in this class reacts to it.
        /// </summary>
        public bool IsFixedWidth
        {
            get { return (bool)GetValue(IsFixedWidthProperty); }
            set { SetValue(IsFixedWidthProperty, value); }
        }
        #endregion

        #region IsSaveSelectFilters
        /// <summary>
        /// 表明改过过滤方式是否需要保留上次的过滤设置
        /// </summary>
        public static readonly DependencyProperty IsSaveSelectFiltersProperty =
            DependencyProperty.Register("IsSaveSelectFilters", typeof(bool), typeof(MultiFonctionGridViewColumn),
                new PropertyMetadata(false));

        public bool IsSaveSelectFilters
        {
            get { return (bool)GetValue(IsSaveSelectFiltersProperty); }
            set { SetValue(IsSaveSelectFiltersProperty, value); }
        }

        #endregion

        #region ColumnIdentity
        /// <summary>
        /// 列项标识
        /// </summary>
        public static readonly DependencyProperty ColumnIdentityProperty =
            DependencyProperty.Register("ColumnIdentity", typeof(string), typeof(MultiFonctionGridViewColumn), new PropertyMetadata(null));

        /// <summary>
        /// Default null; a plain string store with no callback.
        /// </summary>
        public string ColumnIdentity
        {
            get { return (string)GetValue(ColumnIdentityProperty); }
            set { SetValue(ColumnIdentityProperty, value); }
        }
        #endregion

        #region ColumnCompany
        /// <summary>
        /// 列项所属公司，可辨别列项是为某些公司所制造差异或新增
        /// </summary>
        public static readonly DependencyProperty ColumnCompanyProperty =
            DependencyProperty.Register("ColumnCompany", typeof(string), typeof(MultiFonctionGridViewColumn), new PropertyMetadata(null));

        public string ColumnCompany
        {
            get { return (string)GetValue(ColumnCompanyProperty); }
            set { SetValue(ColumnCompanyProperty, value); }
        }
        #endregion

    }
}
