/*
 * Extends ListView with header-click sorting and per-column value filters for GridView columns of
 * type MultiFonctionGridViewColumn. A header click makes that column current and moves it one step
 * through ascending, descending and unsorted, then rebuilds Items.SortDescriptions with an
 * optional PrimaryKey tie-breaker. Filtering runs through Refresh: it gathers each column's
 * selected filter items into a shared dictionary, then installs InteriorFilter, which needs the
 * Filter event to accept an item and every filtered column to match one of its selections. Routed
 * commands registered at initialization drive select-all, invert and custom numeric ranges, and
 * selections or ranges are stored as JSON files beside the entry assembly.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Threading;
using Newtonsoft.Json;

namespace JSON.GTA.Controls
{
    public class MultiFonctionListView : ListView
    {
        /// <summary>
        /// Set when a non-null ItemsSource arrives; RefreshColumnFilterItems reads it to restore
        /// saved selections, and clears it only on a pass where no column has a live selection.
        /// </summary>
        private bool IsDefaultInitialized;

        public MultiFonctionListView()
        {
        }

        public static readonly DependencyProperty CanSortProperty = DependencyProperty.Register(nameof(CanSort), typeof(bool), typeof(MultiFonctionListView), new UIPropertyMetadata(false));

        public bool CanSort
        {
            get { return (bool)GetValue(CanSortProperty); }
            set { SetValue(CanSortProperty, value); }
        }

        public static readonly DependencyProperty PrimaryKeyProperty = DependencyProperty.Register(nameof(PrimaryKey), typeof(string), typeof(MultiFonctionListView), new PropertyMetadata(default(string), OnPrimaryKeyChanged));

        public string PrimaryKey
        {
            get { return (string)GetValue(PrimaryKeyProperty); }
            set { SetValue(PrimaryKeyProperty, value); }
        }

        /// <summary>
        /// A new PrimaryKey only takes effect through SetSortColumn, which also moves the current
        /// column one step along its sort cycle.
        /// </summary>
        private static void OnPrimaryKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var lView = (MultiFonctionListView)d;
            lView.SetSortColumn();
        }

        public static readonly DependencyProperty SortDirectionProperty = DependencyProperty.Register(nameof(SortDirection), typeof(ListSortDirection), typeof(MultiFonctionListView), new PropertyMetadata(ListSortDirection.Ascending, OnSortDirectionChanged));

        public ListSortDirection SortDirection
        {
            get { return (ListSortDirection)GetValue(SortDirectionProperty); }
            set { SetValue(SortDirectionProperty, value); }
        }

        /// <summary>
        /// SortDirection only orders the PrimaryKey tie-breaker, not the column fields, so changing
        /// it rebuilds the sort through SetSortColumn.
        /// </summary>
        private static void OnSortDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var lView = (MultiFonctionListView)d;
            lView.SetSortColumn();
        }

        /// <summary>
        /// The header last clicked; only this column keeps a SortDirection, because switching
        /// columns sets the previous one back to null.
        /// </summary>
        private MultiFonctionGridViewColumn _currentSortColumn;

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(OnGridViewColumnHeaderClick));

            CommandBindings.Add(new CommandBinding(ShowFilter, ShowFilter_Executed));
            CommandBindings.Add(new CommandBinding(SellectAll, SellectAll_Executed));
            CommandBindings.Add(new CommandBinding(InvertSelect, InvertSelect_Executed));
            CommandBindings.Add(new CommandBinding(CustomFilter, CustomFilter_Executed));
            CommandBindings.Add(new CommandBinding(AddCustomFilter, AddCustomFilter_Executed, AddCustomFilter_CanExecute));
            CommandBindings.Add(new CommandBinding(DelCustomFilter, DelCustomFilter_Executed));

            // SetSortColumn ignores calls while IsInitialized is false, so this call makes earlier
            // PrimaryKey or SortDirection changes take effect; with no current column it only
            // clears the sort.
            SetSortColumn();
        }

        public event EventHandler<RoutedEventArgs> ColumnHeaderClick;

        /// <summary>
        /// Registered for ButtonBase.ClickEvent, so it sees bubbled clicks from any button; it acts
        /// only when Source is this list type and OriginalSource is a header of a
        /// MultiFonctionGridViewColumn.
        /// </summary>
        protected virtual void OnGridViewColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            var lView = e.Source as MultiFonctionListView;
            var columnHeader = e.OriginalSource as GridViewColumnHeader;
            if (lView != null &&
                columnHeader != null)
            {
                var column = columnHeader.Column as MultiFonctionGridViewColumn;
                if (column != null)
                {
                    if (_currentSortColumn != null &&
                        _currentSortColumn != column)
                    {
                        // Setting the previous column back to null means the newly clicked column,
                        // if it was null before, starts its cycle at ascending.
                        _currentSortColumn.SortDirection = default(ListSortDirection?);
                    }

                    _currentSortColumn = column;
                    lView.SetSortColumn();
                    // ColumnHeaderClick is raised only when the step left the column sorted; a
                    // click that moves it from descending to unsorted raises nothing.
                    if (_currentSortColumn.SortDirection != null &&
                        ColumnHeaderClick != null)
                    {
                        ColumnHeaderClick(sender, e);
                    }
                }
            }
        }

        /// <summary>
        /// Each call rebuilds the sort from scratch and moves the current column one step: null
        /// becomes Ascending, Ascending becomes Descending, and Descending becomes null with no
        /// sort on its fields. For example, SortFields "Group,Name" with FirstFidldAscSort and a
        /// current direction of Ascending gives Group ascending, Name descending, then PrimaryKey
        /// in SortDirection.
        /// </summary>
        private void SetSortColumn()
        {
            if (this.IsInitialized)
            {
                this.Items.SortDescriptions.Clear();

                if (_currentSortColumn != null)
                {
                    var binding = _currentSortColumn.SortFields;
                    var FirstFidldDesSort = _currentSortColumn.FirstFidldDesSort;
                    var FirstFidldAscSort = _currentSortColumn.FirstFidldAscSort;

                    // A blank SortFields or IsDisableSort skips everything after the Clear,
                    // including the PrimaryKey tie-breaker, so the list ends up unsorted.
                    if (!string.IsNullOrWhiteSpace(binding) && !_currentSortColumn.IsDisableSort)
                    {
                        ListSortDirection? direction = _currentSortColumn.SortDirection;

                        ListSortDirection direction2;

                        bool isSortCurrentColumn = true;

                        if (direction != null)
                        {
                            if (direction == ListSortDirection.Ascending)
                            {
                                direction2 = ListSortDirection.Descending;
                                isSortCurrentColumn = true;
                            }
                            else if (direction == ListSortDirection.Descending)
                            {
                                direction2 = ListSortDirection.Ascending;
                                isSortCurrentColumn = false;
                            }
                            else
                            {
                                direction2 = ListSortDirection.Ascending;
                                isSortCurrentColumn = true;
                            }
                        }
                        else
                        {
                            // isSortCurrentColumn stays true here, so a column with no direction
                            // sorts ascending on this call.
                            direction2 = ListSortDirection.Ascending;
                        }

                        // Entries that are blank after the split are skipped, so "A,,B" sorts on A
                        // and B; the index check still refers to the raw position, so a fixed
                        // first-field direction only applies when the first entry is not blank.
                        var fields = binding.Split(new char[] { ',' });
                        for (int i = 0; i < fields.Length; i++)
                        {
                            if (!string.IsNullOrWhiteSpace(fields[i]))
                            {
                                // The first field keeps its fixed direction whatever the cycle
                                // step is, so with one field and a fixed flag the column's
                                // SortDirection is never advanced here.
                                if (FirstFidldAscSort && i == 0)
                                {
                                    this.Items.SortDescriptions.Add(new SortDescription() { Direction = ListSortDirection.Ascending, PropertyName = fields[i] });
                                }
                                else if (FirstFidldDesSort && i == 0)
                                {
                                    this.Items.SortDescriptions.Add(new SortDescription() { Direction = ListSortDirection.Descending, PropertyName = fields[i] });
                                }
                                else
                                {
                                    if (isSortCurrentColumn)
                                    {
                                        this.Items.SortDescriptions.Add(new SortDescription() { Direction = direction2, PropertyName = fields[i] });
                                        _currentSortColumn.SortDirection = direction2;
                                    }
                                    else
                                    {
                                        _currentSortColumn.SortDirection = null;
                                    }
                                }
                            }
                        }


                        // The PrimaryKey is appended even when the column's own fields were
                        // dropped on the Descending-to-null step, so the rows still have a stable
                        // order.
                        var primary = this.PrimaryKey;
                        if (!string.IsNullOrWhiteSpace(primary))
                        {
                            this.Items.SortDescriptions.Add(new SortDescription(primary, this.SortDirection));
                        }
                    }
                }
            }
        }

        //不可省删
        //依赖：XAML World
        public static readonly ICommand SellectAll = new RoutedCommand();
        //不可省删
        //依赖：XAML World
        public static readonly ICommand InvertSelect = new RoutedCommand();
        //不可省删
        //依赖：XAML World
        public static readonly ICommand CustomFilter = new RoutedCommand();
        //不可省删
        //依赖：XAML World
        public static readonly ICommand AddCustomFilter = new RoutedCommand();
        //不可省删
        //依赖：XAML World
        public static readonly ICommand DelCustomFilter = new RoutedCommand();
        //不可省删
        //依赖：XAML World
        public static readonly ICommand ShowFilter = new RoutedCommand();

        public static readonly DependencyProperty CanFilterProperty = DependencyProperty.Register(nameof(CanFilter), typeof(bool), typeof(MultiFonctionListView), new UIPropertyMetadata(false));

        public bool CanFilter
        {
            get { return (bool)GetValue(CanFilterProperty); }
            set { SetValue(CanFilterProperty, value); }
        }

        /// <summary>
        /// The dictionary must be rebuilt before Items.Filter is set, because InteriorFilter reads
        /// it; assigning the Filter makes the view re-evaluate every item.
        /// </summary>
        public virtual void Refresh()
        {
            RefreshColumnFilterItems();
            if (Items != null)
            {
                Items.Filter = (item) => InteriorFilter(item);
            }
        }

        //过滤ItemsSource
        public event EventHandler<FilterEventArgs> Filter;

        //过滤ItemsSource
        protected virtual bool OnFilter(object item)
        {
            if (Filter != null)
            {
                var e = new FilterEventArgs(item);
                Filter(this, e);
                return e.Accepted;
            }
            return true;
        }

        /// <summary>
        /// Any ItemsSource change refreshes filters against the new data; only a non-null source
        /// arms the one-time restore of saved selections.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (newValue != null)
            {
                IsDefaultInitialized = true;
            }
            Refresh();
        }


        //////内部过滤
        //不可省删
        //依赖：XAML World
        private void SellectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var filterItems = (FilterItem[])e.Parameter;
            if (filterItems != null)
            {
                //临时屏蔽掉刷新
                foreach (var item in filterItems)
                {
                    // IsRefresh is set back to true per item before the next one, so every item
                    // leaves in its normal state and the list is refreshed only once after the
                    // loop.
                    item.IsRefresh = false;
                    item.IsSelected = true;
                    item.IsRefresh = true;
                }
                //刷新
                Refresh();
            }
        }

        //不可省删
        //依赖：XAML World
        private void InvertSelect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Flips every item's selection; for example, selected {a} out of {a,b,c} becomes
            // {b,c}, and the single Refresh then applies it.
            var filterItems = (FilterItem[])e.Parameter;
            if (filterItems != null)
            {
                //临时屏蔽掉刷新
                foreach (var item in filterItems)
                {
                    item.IsRefresh = false;
                    if (item.IsSelected)
                    {
                        item.IsSelected = false;
                    }
                    else
                    {
                        item.IsSelected = true;
                    }
                    item.IsRefresh = true;
                }
                //刷新
                Refresh();
            }
        }

        //不可省删
        //依赖：XAML World
        private void CustomFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // On dialog confirmation the column switches to NumberCustom and its options are
            // replaced by the dialog's ranges; no Refresh happens here, so the view changes on the
            // next refresh.
            var column = (MultiFonctionGridViewColumn)e.Parameter;
            CustomFilter customFilter = new CustomFilter(this, column);
            bool? result = customFilter.ShowDialog();
            if (result == true)
            {
                if (column.FilterType != FilterType.NumberCustom)
                {
                    column.FilterType = FilterType.NumberCustom;
                }
                column.FilterItems = customFilter.Result.ToArray();
            }
        }

        private void AddCustomFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var column = (MultiFonctionGridViewColumn)e.Parameter;

            // Only the existing CustomFilterItem entries are kept, so running this on a column
            // whose options are of another type leaves just the one new range.
            var filterItems = new List<CustomFilterItem>(column.FilterItems.OfType<CustomFilterItem>());

            filterItems.Add(new CustomFilterItem(this, column));

            column.FilterItems = filterItems.ToArray();
        }
        private void AddCustomFilter_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var column = (MultiFonctionGridViewColumn)e.Parameter;
            // Caps custom ranges at ten per NumberCustom column; if FilterItems is null the length
            // test yields null, which is not >= 10, so the command stays enabled.
            if (column.FilterType == FilterType.NumberCustom && column.FilterItems?.Length >= 10)
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = true;
            }
        }
        /// <summary>
        /// Removes one custom range and refreshes right away; when the last range is gone the
        /// column returns to plain Number options built from the data.
        /// </summary>
        private void DelCustomFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var item = (CustomFilterItem)e.Parameter;
            var column = item.OwnerColumn;

            var filterItems = new List<CustomFilterItem>(column.FilterItems.OfType<CustomFilterItem>());
            filterItems.Remove(item);
            column.FilterItems = filterItems.ToArray();

            Refresh();

            if (!filterItems.Any())
            {
                if (this.Items != null)
                {
                    // FilterRange is read before FilterType changes and written back after it, so
                    // the column keeps the range that was in force before the switch.
                    var f = column.FilterRange;
                    column.FilterType = FilterType.Number;
                    column.FilterRange = f;

                    // Options are built only from source items that pass the Filter event and
                    // every other column's selection, so values this column could never show are
                    // left out.
                    var ffs = FilterItem.ReBuildFilterItems(this, column, this.Items.SourceCollection.OfType<object>().Where(data => InteriorFilter(data, column)).ToArray(), null);

                    if (ffs != null && ffs.Length > 0)
                    {
                        column.FilterItems = ffs;
                        column.IsShowFilter = true;
                    }
                }
                else
                {
                    column.FilterItems = null;
                }
            }
        }

        /// <summary>
        /// Returns the CustomColumnSetting folder under the entry assembly's directory, or
        /// Settings/SelectFilterColumn when saving selections, and creates it on first use.
        /// </summary>
        private string path(bool isSaveFilter = false)
        {
            var dir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            var path = Path.Combine(dir, "CustomColumnSetting");
            if (isSaveFilter)
            {
                path = Path.Combine(dir, "Settings", "SelectFilterColumn");
            }

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        //不可省删
        //依赖：XAML World
        private void ShowFilter_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var column = (MultiFonctionGridViewColumn)e.Parameter;
            setFilterColumn(column, true);
        }

        /// <summary>
        /// Fills a column's option list just before it opens: first it may load saved custom
        /// ranges, then it rebuilds the options against data filtered by the other columns, passing
        /// the column's current selection in.
        /// </summary>
        private void setFilterColumn(MultiFonctionGridViewColumn column, bool isShowFilter = false)
        {
            if (Items != null)
            {
                try
                {
                    // Saved ranges are read only for a plain Number column with an identity; the
                    // file name is "Header-ColumnIdentity", so two columns with equal header and
                    // identity share one file.
                    if (!string.IsNullOrWhiteSpace(column.ColumnIdentity) && column.FilterType == FilterType.Number)
                    {
                        var path_file = Path.Combine(path(), string.Format("{0}-{1}", column.Header, column.ColumnIdentity));

                        if (File.Exists(path_file))
                        {
                            var filters = JsonConvert.DeserializeObject<CustomFilterModel[]>(File.ReadAllText(path_file));

                            if (filters.Any())
                            {
                                var ffi = CustomFilterConvert(filters, column, this);
                                column.FilterType = FilterType.NumberCustom;
                                column.FilterItems = ffi;
                            }
                        }
                    }
                }
                catch
                {

                }

                FilterItem[] currentFilterItems;
                // TryGetValue leaves currentFilterItems null for a column without a live
                // selection, and ReBuildFilterItems then gets null.
                _selectedFilterDictionary.TryGetValue(column, out currentFilterItems);

                var ffs = FilterItem.ReBuildFilterItems(this, column, this.Items.SourceCollection.OfType<object>().Where(item => InteriorFilter(item, column)).ToArray(), currentFilterItems);

                // An empty or null result leaves the column's current options and IsShowFilter as
                // they were.
                if (ffs != null && ffs.Length > 0)
                {
                    column.FilterItems = ffs;
                    column.IsShowFilter = isShowFilter;
                }
            }
            else
            {
                column.FilterItems = null;
            }
        }

        private CustomFilterItem[] CustomFilterConvert(CustomFilterModel[] datas, MultiFonctionGridViewColumn OwnerColumn, MultiFonctionListView OwnerListView)
        {
            var ffs = new List<CustomFilterItem>();

            foreach (var item in datas)
            {
                var ffi = new CustomFilterItem(OwnerListView, OwnerColumn);

                if (item.Min == "0")
                {
                    ffi.MinValue = double.MinValue;
                }
                else
                {
                    ffi.MinValue = Convert.ToDouble(item.Min);
                }

                if (item.Max == "最大值")
                {
                    ffi.MaxValue = double.MaxValue;
                }
                else
                {
                    ffi.MaxValue = Convert.ToDouble(item.Max);
                }

                ffs.Add(ffi);
            }

            return ffs.ToArray();
        }

        /// <summary>
        /// Maps each column that has a live selection to its selected items;
        /// RefreshColumnFilterItems rebuilds it, and InteriorFilter and setFilterColumn read it.
        /// </summary>
        private Dictionary<MultiFonctionGridViewColumn, FilterItem[]> _selectedFilterDictionary = new Dictionary<MultiFonctionGridViewColumn, FilterItem[]>();

        /// <summary>
        /// Items are ORed within a column and ANDed across columns. For example, with A selected
        /// {x,y} and B selected {1}, an item with A=y and B=1 passes, and one with A=z fails.
        /// noFilterColumn skips that column's own selection, so building its options still lists
        /// values its selection hides.
        /// </summary>
        private bool InteriorFilter(object item, MultiFonctionGridViewColumn noFilterColumn = null)
        {
            if (!OnFilter(item)) return false;

            foreach (var kv in _selectedFilterDictionary)
            {
                if (noFilterColumn == kv.Key) continue;
                bool isFiltered = false;
                foreach (var fitem in kv.Value)
                {
                    // Each case casts the item to the subclass for that column's FilterType and
                    // parses the row's value the same way, so the selected items must match the
                    // column's current FilterType.
                    switch (kv.Key.FilterType)
                    {
                        case FilterType.String:
                            if (((StringFilterItem)fitem).Filter(StringFilterItem.Parse(kv.Key.GetFilterValue(item))))
                            {
                                isFiltered = true;
                            }
                            break;
                        case FilterType.Char:
                            if (((CharFilterItem)fitem).Filter(CharFilterItem.Parse(kv.Key.GetFilterValue(item))))
                            {
                                isFiltered = true;
                            }
                            break;
                        case FilterType.Number:
                            if (((NumberFilterItem)fitem).Filter(NumberFilterItem.Parse(kv.Key.GetFilterValue(item))))
                            {
                                isFiltered = true;
                            }
                            break;
                        case FilterType.NumberCustom:
                            if (((CustomFilterItem)fitem).Filter(CustomFilterItem.Parse(kv.Key.GetFilterValue(item))))
                            {
                                isFiltered = true;
                            }
                            break;
                        case FilterType.Array:
                            // Array columns read the raw FilterField value as an IEnumerable
                            // instead of going through GetFilterValue, so the item can test
                            // membership in a collection.
                            if (((ArrayFilterItem)fitem).Filter(item.GetValue(kv.Key.FilterField) as System.Collections.IEnumerable))
                            {
                                isFiltered = true;
                            }
                            break;
                        default:
                            if (fitem.Filter(item))
                            {
                                isFiltered = true;
                            }
                            break;
                    }
                    if (isFiltered)
                    {
                        // One matching option is enough for this column, so the rest are not
                        // checked.
                        break;
                    }
                }
                //有一列的过滤不符合时,跳过当前对象
                if (!isFiltered)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the selection dictionary from each column's options, sets IsFilter, and stores
        /// or deletes saved selections; on the first pass after new data with nothing selected, it
        /// restores saved String selections.
        /// </summary>
        private void RefreshColumnFilterItems()
        {
            _selectedFilterDictionary.Clear();
            var gridView = View as GridView;
            if (gridView != null)
            {
                var columns = gridView.Columns.OfType<MultiFonctionGridViewColumn>().ToArray();
                if (columns.Length > 0)
                {
                    foreach (var column in columns)
                    {
                        // The path is built for every column, but it is written only when
                        // IsSaveSelectFilters and an identity are set, and deleted whenever the
                        // column has options but none selected.
                        var path_file = Path.Combine(path(true), string.Format("{0}-{1}", column.Header, column.ColumnIdentity));

                        if (column.FilterItems != null)
                        {
                            var ffs = column.FilterItems.Where(fi =>
                            {
                                return fi.IsSelected;
                            }).ToArray();
                            if (ffs.Length > 0)
                            {
                                column.IsFilter = true;
                                _selectedFilterDictionary.Add(column, ffs);
                                if (column.IsSaveSelectFilters && !string.IsNullOrWhiteSpace(column.ColumnIdentity))
                                {
                                    var datas = new List<string>();
                                    // Only String selections store their values; for other filter
                                    // types the list stays empty and the file holds an empty JSON
                                    // array.
                                    switch (column.FilterType)
                                    {
                                        case FilterType.String:
                                            var strs = ffs.ToArray().Cast<StringFilterItem>();
                                            datas.AddRange(strs.Select(s => s.Value));
                                            break;
                                    }
                                    File.WriteAllText(path_file, JsonConvert.SerializeObject(datas));
                                }
                            }
                            else
                            {
                                column.IsFilter = false;
                                //如果还原过滤条件，删除保存的内容,必须放在里面使用，否则会因为_selectedFilterDictionary大小为0致使实际非0时，文件被删除的问题
                                File.Delete(path_file);
                            }
                        }
                        else
                        {
                            column.IsFilter = false;
                        }
                    }
                }
            }

            // The restore happens inside Refresh before Items.Filter is set, so restored
            // selections filter the view in that same refresh.
            if (IsDefaultInitialized)
            {
                if (_selectedFilterDictionary.Count() == 0)
                {
                    IsDefaultInitialized = false;
                    if (gridView != null)
                    {
                        var columns = gridView.Columns.OfType<MultiFonctionGridViewColumn>().ToArray();
                        if (columns.Count() > 0)
                        {
                            foreach (var column in columns)
                            {
                                if (column.IsSaveSelectFilters && !string.IsNullOrWhiteSpace(column.ColumnIdentity))
                                {
                                    var path_file = Path.Combine(path(true), string.Format("{0}-{1}", column.Header, column.ColumnIdentity));

                                    if (File.Exists(path_file))
                                    {
                                        var datas = JsonConvert.DeserializeObject<List<string>>(File.ReadAllText(path_file));
                                        var filterItems = new List<FilterItem>();
                                        // Only String columns get items back, each created already
                                        // selected; other types add an empty array to the
                                        // dictionary.
                                        switch (column.FilterType)
                                        {
                                            case FilterType.String:
                                                foreach (var kv in datas)
                                                {
                                                    filterItems.Add(new StringFilterItem(kv, this, column) { IsSelected = true });
                                                }
                                                break;
                                        }
                                        _selectedFilterDictionary.Add(column, filterItems.ToArray());
                                        column.IsFilter = true;
                                        // Passes false so the option list is rebuilt with the
                                        // restored selection merged in, but the filter popup is
                                        // not opened.
                                        setFilterColumn(column, false);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        //不可省删
        //依赖：XAML World
        public static readonly DependencyProperty IdentifyProperty = DependencyProperty.Register(nameof(Identify), typeof(string), typeof(MultiFonctionListView), new PropertyMetadata(default(string), OnIdentifyChanged));

        public string Identify
        {
            get { return (string)GetValue(IdentifyProperty); }
            set { SetValue(IdentifyProperty, value); }
        }

        private static void OnIdentifyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var lView = (MultiFonctionListView)d;
            lView.OnIdentifyChanged((string)e.NewValue, (string)e.OldValue);
        }

        /// <summary>
        /// Subscribes to Loaded only when Identify goes from blank to non-blank and unsubscribes
        /// only on the reverse change, so changing one non-blank value to another never adds a
        /// second handler.
        /// </summary>
        protected virtual void OnIdentifyChanged(string newValue, string oldValue)
        {
            var isNewValueNull = string.IsNullOrWhiteSpace(newValue);
            var isOldValueNull = string.IsNullOrWhiteSpace(oldValue);
            if (!isNewValueNull && isOldValueNull)
            {
                Loaded += MultiFonctionListView_Loaded;
            }
            else if (isNewValueNull && !isOldValueNull)
            {
                Loaded -= MultiFonctionListView_Loaded;
            }
        }

        private void MultiFonctionListView_Loaded(object sender, RoutedEventArgs e)
        {
            var dir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }
    }

    /// <summary>
    /// Filter option that matches a row when the row's value, as text, equals Value exactly; a null
    /// row value matches only an item whose Value is null.
    /// </summary>
    internal class StringFilterItem : FilterItem
    {
        public override bool Filter(object val)
        {
            return Filter(Parse(val));
        }

        public bool Filter(string value)
        {
            return Value == value;
        }

        public string Value
        {
            get;
            private set;
        }

        public StringFilterItem(string value, MultiFonctionListView ownerListView, MultiFonctionGridViewColumn ownerColumn)
            : base(ownerListView, ownerColumn)
        {
            Value = value;
        }

        /// <summary>
        /// Null and empty values share the lang.NullValue caption, but they stay separate options
        /// because Filter compares them exactly.
        /// </summary>
        public override object Title => string.IsNullOrEmpty(Value) ? lang.NullValue : Value;

        /// <summary>
        /// A null Value against a non-null one returns 1, two nulls return 0, and other pairs use
        /// string.CompareTo, which is culture-sensitive; any non-StringFilterItem compares as -1.
        /// </summary>
        public override int CompareTo(FilterItem other)
        {
            var o = other as StringFilterItem;
            if (o != null)
            {
                if (Value == null)
                {
                    if (o.Value == null)
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                return Value.CompareTo(o.Value);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Null stays null instead of becoming an empty string, which keeps null and empty values
        /// apart in Filter and reBuildFilterItems.
        /// </summary>
        public static string Parse(object obj)
        {
            if (obj != null)
            {
                return obj.ToString();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取新的可选选项
        /// </summary>
        public static StringFilterItem[] reBuildFilterItems(MultiFonctionListView view, MultiFonctionGridViewColumn column, object[] datas, FilterItem[] selectedFilterItems)
        {
            var filterItems = new List<StringFilterItem>();
            if (selectedFilterItems != null)
            {
                filterItems = new List<StringFilterItem>(selectedFilterItems.OfType<StringFilterItem>());
            }
            else
            {
                filterItems = new List<StringFilterItem>();
            }

            var values = datas.Select(d => StringFilterItem.Parse(column.GetFilterValue(d))).Distinct().OrderBy(val => val);

            foreach (var val in values)
            {
                if (filterItems.FirstOrDefault(i => i.Value == val) == null)
                {
                    filterItems.Add(new StringFilterItem(val, view, column));
                }
            }

            return filterItems.ToArray();
        }
    }
}
