/*
 * Shows and edits per-country price adjustments for a product as a filterable list that switches
 * between SKU-level rows (NationalQuoteType.New) and country-only rows (Old). When Datas,
 * SkuPrice, the country selection or the quote type changes, SetNewNationalQuoteData rebuilds the
 * rows and carries earlier prices over by key. GetScreening then regenerates the filter groups,
 * and ScreeningList copies the matching rows into NewNationalQuotes1 and OldNationalQuotes1 and
 * binds one of them to listView. The keyValues field holds the active filter between these calls.
 * Click handlers batch-set, increment or copy QuotePrice values across rows, and also manage
 * selection, sorting and Enter-key navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Views;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// NationalQuoteList.xaml 的交互逻辑
    /// </summary>
    public partial class NationalQuoteList : UserControl
    {
        /// <summary>
        /// Has the same signature as UpdateVeiwColumns, so that method can hand itself to
        /// Dispatcher.Invoke when it is called off the UI thread.
        /// </summary>
        private delegate void UpdateVeiwColumnsHandl();

        public NationalQuoteList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 区域调价信息
        /// </summary>
        public NationalQuoteConfiguration Datas
        {
            get { return (NationalQuoteConfiguration)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        /// <summary>
        /// Registered with a change callback and a null default, so OnDatasValueChanged does
        /// nothing until a configuration is assigned.
        /// </summary>
        public static readonly DependencyProperty DatasProperty =
            DependencyProperty.Register("Datas", typeof(NationalQuoteConfiguration), typeof(NationalQuoteList), new PropertyMetadata(OnDatasValueChanged));

        /// <summary>
        /// Static callback required by the dependency property system; it forwards to the instance
        /// method of the control whose Datas changed.
        /// </summary>
        private static void OnDatasValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NationalQuoteList).OnDatasValueChanged();
        }

        /// <summary>
        /// Full refresh for the assigned configuration: clears the filter, rebuilds the filtered
        /// rows and the filter groups, and drops any view sort. It also runs after
        /// SelectNationalQuoteType changes, where it repeats the same steps for the new mode.
        /// </summary>
        public void OnDatasValueChanged()
        {
            if (Datas != null)
            {
                // The subscription lets a later country change on this configuration rebuild the
                // rows through SetNewNationalQuoteData.
                Datas.CountryChangeEvent += Datas_CountryChangeEvent;
                // Filter values from the earlier configuration would refer to rows that are gone,
                // so the filter map starts empty and the ScreeningList call below shows every row.
                keyValues.Clear();

                ScreeningList();
                List<Screening> list = new List<Screening>();
                // GetScreening reads the current Screening property to re-tick the values that
                // were ticked before, so it must run before SetCurrentValue replaces that
                // property.
                this.GetScreening(list);
                // Groups with fewer than two values offer no choice and are dropped. A group whose
                // Values is null also fails the test, because null > 1 is false. For example, if
                // every row has Size M, the Size group has one value and is left out.
                list = list?.Where(o => o.Values?.Count() > 1)?.ToList();
                // New mode shows every remaining group. In Old mode only the country group, which
                // has Index 0, is kept.
                if (this.SelectNationalQuoteType == NationalQuoteType.New)
                {
                    // SetCurrentValue leaves any binding on Screening in place; the property's
                    // change callback then moves the ValueChanged subscriptions to the new groups.
                    this.SetCurrentValue(ScreeningProperty, list);
                }
                else
                {
                    this.SetCurrentValue(ScreeningProperty, list.Where(o => o.Index == 0)?.ToList());
                }
                // Removes the view-level sorting left over from the earlier data.
                this.listView.Items.SortDescriptions.Clear();
            }
        }
        /// <summary>
        /// 当前选择的产品
        /// </summary>
        public AliProduct Product
        {
            get { return (AliProduct)GetValue(ProductProperty); }
            set { SetValue(ProductProperty, value); }
        }

        /// <summary>
        /// Edit_Click and Application_Click read Product.SelectNationalQuoteType to choose between
        /// the New and Old row collections, so Product must be set before those links are used.
        /// </summary>
        public static readonly DependencyProperty ProductProperty =
            DependencyProperty.Register("Product", typeof(AliProduct), typeof(NationalQuoteList), new PropertyMetadata(default(AliProduct)));
        /// <summary>
        /// 当前选择的店铺
        /// </summary>
        public OnlineShop CurrentShop
        {
            get { return (OnlineShop)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }

        public static readonly DependencyProperty CurrentShopProperty =
            DependencyProperty.Register("CurrentShop", typeof(OnlineShop), typeof(NationalQuoteList), new PropertyMetadata(default(OnlineShop)));

        /// <summary>
        /// 国家调价类型
        /// </summary>
        public NationalQuoteType SelectNationalQuoteType
        {
            get { return (NationalQuoteType)GetValue(SelectNationalQuoteTypeProperty); }
            set { SetValue(SelectNationalQuoteTypeProperty, value); }
        }
        /// <summary>
        /// A mode change first rebuilds the columns, so SKU columns appear only outside Old mode.
        /// It then reruns the Datas refresh, so the bound collection and the filter groups match
        /// the new mode.
        /// </summary>
        public static readonly DependencyProperty SelectNationalQuoteTypeProperty =
            DependencyProperty.Register("SelectNationalQuoteType", typeof(NationalQuoteType), typeof(NationalQuoteList), new PropertyMetadata(OnSelectNationalQuoteType));

        private static void OnSelectNationalQuoteType(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NationalQuoteList).UpdateVeiwColumns();
            (d as NationalQuoteList).OnDatasValueChanged();
        }

        /// <summary>
        /// 当前选择的产品价格
        /// </summary>
        public double ProductPrice
        {
            get { return (double)GetValue(ProductPriceProperty); }
            set { SetValue(ProductPriceProperty, value); }
        }

        /// <summary>
        /// Base price passed to NationalQuoteConfiguration.SetNational each time the rows are
        /// rebuilt; it defaults to 0.
        /// </summary>
        public static readonly DependencyProperty ProductPriceProperty =
            DependencyProperty.Register("ProductPrice", typeof(double), typeof(NationalQuoteList), new PropertyMetadata(0D));
        /// <summary>
        /// 属性参数
        /// </summary>
        public ReadOnlyCollection<AliProductSkuPrice> SkuPrice
        {
            get { return (ReadOnlyCollection<AliProductSkuPrice>)GetValue(SkuPriceProperty); }
            set { SetValue(SkuPriceProperty, value); }
        }

        /// <summary>
        /// SkuPrice drives both the SKU columns, taken from its first entry's SkuPropertyList, and
        /// the rows that SetNational builds.
        /// </summary>
        public static readonly DependencyProperty SkuPriceProperty =
            DependencyProperty.Register("SkuPrice", typeof(ReadOnlyCollection<AliProductSkuPrice>), typeof(NationalQuoteList), new PropertyMetadata(null, OnSkuPriceValueChanged));

        private static void OnSkuPriceValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NationalQuoteList).OnSkuPriceValueChanged(e.OldValue, e.NewValue);
        }
        /// <summary>
        /// The rows are rebuilt for the new SKU list first and the columns are regenerated after,
        /// so both come from the same SkuPrice value.
        /// </summary>
        private void OnSkuPriceValueChanged(object oldValue, object newValue)
        {

            // A null list clears all seven SkuProperty slots on the current New rows before the
            // rebuild reads them.
            if (newValue == null)
            {
                if (Datas?.NewNationalQuotes?.Any() == true)
                {
                    foreach (var items in Datas.NewNationalQuotes)
                    {
                        items.SkuProperty1 = null;
                        items.SkuProperty2 = null;
                        items.SkuProperty3 = null;
                        items.SkuProperty4 = null;
                        items.SkuProperty5 = null;
                        items.SkuProperty6 = null;
                        items.SkuProperty7 = null;
                    }
                }
            }
            // Without a configuration there is nothing to rebuild, and SetNewNationalQuoteData
            // dereferences Datas.
            if (Datas != null)
            {
                this.SetNewNationalQuoteData();
                this.UpdateVeiwColumns();
            }
        }

        /// <summary>
        /// Raised by the configuration when its country selection changes. The rows are rebuilt for
        /// the new countries, and prices are kept for keys that still exist.
        /// </summary>
        private void Datas_CountryChangeEvent(object sender, EventArgs e)
        {
            this.SetNewNationalQuoteData();
        }

        /// <summary>
        /// Rebuilds both row collections through SetNational and restores the earlier prices. New
        /// rows are matched on their SkuPropertys string and Old rows on CountryCode; a row with no
        /// earlier counterpart gets a null QuotePrice. The active filter in keyValues is kept and
        /// applied again at the end, and the filter groups are regenerated. Datas and both of its
        /// collections must be non-null.
        /// </summary>
        private void SetNewNationalQuoteData()
        {
            //记录旧的新国家调价配置
            var oldSkuPropertys = Datas.NewNationalQuotes.ToArray();
            // The snapshot of Old rows supplies the per-country prices restored further down.
            var oldCountry = Datas.OldNationalQuotes.ToArray();

            //重新初始化新国家调价数据
            Datas.NewNationalQuotes = new ObservableCollection<NewNationalQuoteConfigurationItem>();
            Datas.OldNationalQuotes = new ObservableCollection<NewNationalQuoteConfigurationItem>();
            // SetNational receives the configuration holding the fresh collections, its selected
            // countries, the SKU prices and the base price; the code below works on the rows it
            // leaves in those collections.
            NationalQuoteConfiguration.SetNational(this.Datas, this.Datas.SelectCountry, this.SkuPrice, this.ProductPrice);

            // Maps SkuPropertys to QuotePrice. When two earlier rows share a key, the first row's
            // price wins, because later duplicates are skipped.
            Dictionary<string, string> keyValuePairs = new Dictionary<string, string>();
            foreach (var item in oldSkuPropertys)
            {
                if (!keyValuePairs.ContainsKey(item.SkuPropertys))
                {
                    keyValuePairs.Add(item.SkuPropertys, item.QuotePrice);
                }
            }
            // The carry-over runs only if there were earlier rows; otherwise the prices
            // SetNational gave the new rows stay. For example, an earlier row keyed K with price
            // 20 passes 20 to the new row keyed K, and a new row with a key not seen before is set
            // to null.
            if (oldSkuPropertys != null && oldSkuPropertys.Any() && Datas.NewNationalQuotes != null)
            {
                foreach (var items in Datas.NewNationalQuotes)
                {
                    string price = null;
                    if (keyValuePairs.TryGetValue(items.SkuPropertys, out price))
                    {
                        items.QuotePrice = price;
                    }
                    else
                    {
                        items.QuotePrice = null;
                    }
                }
            }
            // The same dictionary is reused for the country pass, so it is emptied first.
            keyValuePairs.Clear();
            // Dictionary.Add throws on a repeated CountryCode. The catch shows a message and keeps
            // the pairs added before the repeat, so the restore below still runs with a partial
            // map.
            try
            {
                foreach (var item in oldCountry)
                {
                    keyValuePairs.Add(item.CountryCode, item.QuotePrice);
                }
            }
            catch
            {
                MessageBoxHelper.ShowMessage("区域调价异常");
            }
            // This restore is skipped when no country pair was collected, which includes the case
            // where there were no earlier Old rows; the new Old rows then keep the prices
            // SetNational gave them.
            if (keyValuePairs.Count > 0 && Datas.OldNationalQuotes != null)
            {
                foreach (var items in Datas.OldNationalQuotes)
                {
                    string price = null;
                    if (keyValuePairs.TryGetValue(items.CountryCode, out price))
                    {
                        items.QuotePrice = price;
                    }
                    else
                    {
                        items.QuotePrice = null;
                    }
                }
            }
            // Applies the unchanged keyValues filter to the new rows, then regenerates the groups
            // in the same way OnDatasValueChanged does.
            this.ScreeningList();
            List<Screening> list = new List<Screening>();
            this.GetScreening(list);
            list = list?.Where(o => o.Values?.Count() > 1)?.ToList();
            if (this.SelectNationalQuoteType == NationalQuoteType.New)
            {
                this.SetCurrentValue(ScreeningProperty, list);
            }
            else
            {
                this.SetCurrentValue(ScreeningProperty, list.Where(o => o.Index == 0)?.ToList());
            }
        }

        /// <summary>
        /// Returns true when every element of the shorter array occurs in the longer one; when the
        /// lengths are equal, newSkuPropertys is checked against oldSkuPropertys. Examples: new
        /// {a,b,c} and old {a,b} give true; new {a,x} and old {a,b} give false, because old does
        /// not contain x. Two empty arrays give true, and a null argument throws.
        /// </summary>
        public bool Contains(string[] newSkuPropertys, string[] oldSkuPropertys)
        {
            if (newSkuPropertys.Length > oldSkuPropertys.Length)
            {
                bool containst = false;
                foreach (var item in oldSkuPropertys)
                {
                    if (!newSkuPropertys.Contains(item)) { containst = true; break; }
                }
                if (!containst) { return true; }
            }
            else
            {
                bool containst = false;
                foreach (var item in newSkuPropertys)
                {
                    if (!oldSkuPropertys.Contains(item)) { containst = true; break; }
                }

                if (!containst) { return true; }
            }
            return false;
        }

        /// <summary>
        /// 更新当前视图列
        /// </summary>
        private void UpdateVeiwColumns()
        {
            // Columns are WPF objects owned by the UI thread. On any other thread, the method runs
            // itself again synchronously through the application dispatcher.
            if (Application.Current.IsUIThread())
            {
                // The column set is rebuilt from scratch each time, in this order: the selection
                // column, the SKU columns (skipped in Old mode), then the four fixed columns.
                this.gridView.Columns.Clear();
                this.gridView.Columns.Add(SelectColumn);
                if (this.SelectNationalQuoteType != NationalQuoteType.Old)
                {
                    Dictionary<long, string> dic = new Dictionary<long, string>();
                    //获取当前商品规格
                    var skuProperty = SkuPrice?.Any() == true ? this.SkuPrice?.FirstOrDefault()?.SkuPropertyList : null;
                    if (skuProperty != null)
                    {
                        foreach (var item in skuProperty)
                        {
                            if (!dic.Keys.Contains(item.AttrId))
                            {
                                // The header is the attribute's NameCn. If Attr or Names is null,
                                // the header is null.
                                dic.Add(item.AttrId, ((AliProductAttribute2)item.Attr)?.Names?.NameCn);
                            }
                        }
                    }

                    long[] keys = new long[dic.Keys.Count];
                    int i = 0;
                    foreach (var item in dic)
                    {
                        //当前列记录属性ID
                        keys[i] = item.Key;
                        // Column n binds to SkuProperty n and sorts and filters on it, which pairs
                        // the n-th dictionary entry with the n-th SkuProperty slot of every row.
                        this.gridView.Columns.Add(new MultiFonctionGridViewColumn()
                        {
                            Header = item.Value,
                            SortFields = "SkuProperty" + (i + 1) + ".AttributeValue",
                            FilterField = "SkuProperty" + (i + 1),
                            Width = 100,
                            FilterType = FilterType.String,
                            DisplayMemberBinding = new Binding("SkuProperty" + (i + 1))
                        });
                        i++;
                        // The loop stops after six columns: the sixth pass raises i to 6, which is
                        // greater than 5. SkuProperty7 therefore gets no column, although the
                        // filter code handles slot 7.
                        if (i > 5) { break; }
                    }
                }
                // The fixed columns come from the XAML and are added again after each rebuild.
                gridView.Columns.Add(CountryColumn);
                gridView.Columns.Add(NationColumn);
                gridView.Columns.Add(PriceColumn);
                gridView.Columns.Add(NewPriceColumn);
            }
            else
            {
                // Invoke blocks until the UI thread has rebuilt the columns, so the caller
                // continues only after the rebuild.
                Application.Current.Dispatcher.Invoke(new UpdateVeiwColumnsHandl(UpdateVeiwColumns));
            }
        }

        /// <summary>
        /// Select-all follows the current filter. Every row in both collections is first
        /// unselected, then only the rows in listView.Items are marked, so rows hidden by
        /// ScreeningList end up unselected.
        /// </summary>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                if (this.Datas != null)
                {
                    if (this.Datas.NewNationalQuotes != null)
                    {
                        foreach (var items in this.Datas.NewNationalQuotes)
                        {
                            items.IsSelected = false;
                        }
                    }
                    if (this.Datas.OldNationalQuotes != null)
                    {
                        foreach (var items in this.Datas.OldNationalQuotes)
                        {
                            items.IsSelected = false;
                        }
                    }
                }
                // Items reflects the bound ItemsSource, which ScreeningList sets to the filtered
                // collection for the current mode.
                var listDatas = this.listView.Items.Cast<NewNationalQuoteConfigurationItem>().ToList();
                if (listDatas.IsEmptyAndGreaterThanZero())
                {
                    foreach (var item in listDatas)
                    {
                        item.IsSelected = true;
                    }
                }
                // The ListView's own selection is updated as well, to match the IsSelected flags.
                this.listView.SelectAll();
            }
            else
            {
                // Unchecking clears the flag on every row in both collections, whether visible or
                // not.
                if (this.Datas != null)
                {
                    if (this.Datas.NewNationalQuotes != null)
                    {
                        foreach (var items in this.Datas.NewNationalQuotes)
                        {
                            items.IsSelected = false;
                        }
                    }
                    if (this.Datas.OldNationalQuotes != null)
                    {
                        foreach (var items in this.Datas.OldNationalQuotes)
                        {
                            items.IsSelected = false;
                        }
                    }
                }
                this.listView.UnselectAll();
            }
        }
        /// <summary>
        /// Filter groups offered to the user. Each value in a group raises ValueChanged, and that
        /// event drives filtering.
        /// </summary>
        public List<Screening> Screening
        {
            get { return (List<Screening>)GetValue(ScreeningProperty); }
            set { SetValue(ScreeningProperty, value); }
        }

        /// <summary>
        /// The change callback makes sure that only the groups currently in Screening are wired to
        /// Logistcs_ValueChanged.
        /// </summary>
        public static readonly DependencyProperty ScreeningProperty =
            DependencyProperty.Register("Screening", typeof(List<Screening>), typeof(NationalQuoteList), new PropertyMetadata(default(List<Screening>), OnLogisticsChanged));

        private static void OnLogisticsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NationalQuoteList)d).OnLogisticsChanged((List<Screening>)e.NewValue, (List<Screening>)e.OldValue);
        }

        /// <summary>
        /// Unhooks every value of the old groups before hooking the new ones, so a replaced list no
        /// longer triggers filtering. Values is read without a null check, so every group must have
        /// a non-null Values list.
        /// </summary>
        protected virtual void OnLogisticsChanged(List<Screening> newValue, List<Screening> oldValue)
        {
            if (oldValue != null)
            {
                foreach (var item in oldValue)
                {
                    if (item.Values.Count > 0)
                    {
                        foreach (var o in item.Values)
                        {
                            o.ValueChanged -= Logistcs_ValueChanged;
                        }
                    }


                }
            }
            if (newValue != null)
            {
                foreach (var item in newValue)
                {
                    if (item.Values.Count > 0)
                    {
                        foreach (var o in item.Values)
                        {
                            o.ValueChanged += Logistcs_ValueChanged;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ValueChanged may arrive on another thread. CheckAccess sends it to the control's
        /// dispatcher, where this handler runs again before GetProperties touches keyValues and the
        /// list.
        /// </summary>
        private void Logistcs_ValueChanged(object sender, SeleItemsChangedEventargs e)
        {
            if (this.CheckAccess())
            {
                this.GetProperties();
            }
            else
            {
                this.Dispatcher.Invoke(new Action<object, SeleItemsChangedEventargs>(Logistcs_ValueChanged), sender, e);
            }

        }
        /// <summary>
        /// Rebuilds the filter map from the selected values of the groups and applies it again. For
        /// example, ticking US in the country group (Index 0) and Red in a group with Index 1 gives
        /// keyValues {0: [US], 1: [Red]}.
        /// </summary>
        private void GetProperties()
        {
            keyValues.Clear();

            // Handlers exist only for values of the current Screening list, so Screening is
            // non-null when this loop runs.
            for (int i = 0; i < this.Screening.Count; i++)
            {
                // A group adds a key only if IsEmptyAndGreaterThanZero accepts its list of
                // selected values; a group it rejects adds no key and imposes no filter.
                if (this.Screening[i].Selevalues?.Select(o => { return o.Value; })?.ToList().IsEmptyAndGreaterThanZero() == true)
                {
                    // Add throws if two groups share the same Index, because the group Index is
                    // used as the dictionary key.
                    keyValues.Add(this.Screening[i].Index, this.Screening[i].Selevalues?.Select(o => { return o.Value; })?.ToList());
                }


            }
            this.ScreeningList();
        }

        /// <summary>
        /// The active filter: a group Index (0 for country and 1 to 7 for the SkuProperty slots, as
        /// the switch in ScreeningList shows) mapped to the values the user ticked. Values within
        /// one key are alternatives, and separate keys must all match.
        /// </summary>
        private Dictionary<int, List<string>> keyValues = new Dictionary<int, List<string>>();
        /// <summary>
        /// Fills lisT with one country group (Index 0) and one group for each attribute name found
        /// on the New rows, then re-ticks the values that are ticked in the current Screening.
        /// Groups are keyed by name, so an attribute found in several slots keeps the index of the
        /// slot where it was first seen. The rows come from NewNationalQuotes in both modes.
        /// </summary>
        public void GetScreening(List<Screening> lisT)
        {
            //国家
            lisT.Add(new Screening("调价区域", 0) { Values = this.Datas.SelectCountry?.Select(o => { return new SeleItems(o, "调价区域"); })?.ToList() });
            foreach (var item in Datas.NewNationalQuotes)
            {
                //属性1
                if (item.SkuProperty1 != null)
                {
                    ScreeningAdd(item.SkuProperty1.AttributeName, item.SkuProperty1.AttributeValue, lisT, 1);
                }
                //属性2
                if (item.SkuProperty2 != null)
                {
                    ScreeningAdd(item.SkuProperty2.AttributeName, item.SkuProperty2.AttributeValue, lisT, 2);
                }
                //属性3
                if (item.SkuProperty3 != null)
                {
                    ScreeningAdd(item.SkuProperty3.AttributeName, item.SkuProperty3.AttributeValue, lisT, 3);
                }
                //属性4
                if (item.SkuProperty4 != null)
                {
                    ScreeningAdd(item.SkuProperty4.AttributeName, item.SkuProperty4.AttributeValue, lisT, 4);
                }
                //属性5
                if (item.SkuProperty5 != null)
                {
                    ScreeningAdd(item.SkuProperty5.AttributeName, item.SkuProperty5.AttributeValue, lisT, 5);
                }
                //属性6
                if (item.SkuProperty6 != null)
                {
                    ScreeningAdd(item.SkuProperty6.AttributeName, item.SkuProperty6.AttributeValue, lisT, 6);
                }
                //属性7
                if (item.SkuProperty7 != null)
                {
                    ScreeningAdd(item.SkuProperty7.AttributeName, item.SkuProperty7.AttributeValue, lisT, 7);
                }
            }
            // Ticks are matched by group name and value, so they carry over a rebuild when the
            // same value still exists; ticked values that no longer exist are dropped without
            // notice.
            if (Screening != null)
            {
                foreach (var items in Screening)
                {
                    if (items.Selevalues?.Count > 0 && items.Selevalues != null)
                    {
                        foreach (var item in items.Selevalues)
                        {
                            if (lisT?.FirstOrDefault(o => o.Name == items.Name) != null)
                            {
                                if (lisT?.FirstOrDefault(o => o.Name == items.Name)?.Values?.FirstOrDefault(s => s.Value == item.Value) != null)
                                {
                                    lisT.FirstOrDefault(o => o.Name == items.Name).Values.FirstOrDefault(s => s.Value == item.Value).IsSelected = true;
                                };
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds value to the group called name and creates the group with the given index on first
        /// use. For example, rows with Color Red in slot 1, Color Blue in slot 1 and Size M in slot
        /// 2 give Color(1) [Red, Blue] and Size(2) [M]; a second Red is ignored.
        /// </summary>
        public void ScreeningAdd(string name, string value, List<Screening> lisT, int index)
        {
            if (lisT?.FirstOrDefault(o => o.Name == name) != null)
            {
                if (lisT?.FirstOrDefault(o => o.Name == name)?.Values?.FirstOrDefault(o => o.Value == value) == null)
                {
                    lisT?.FirstOrDefault(o => o.Name == name)?.Values?.Add(new SeleItems(value, name));
                }
            }
            else
            {
                lisT.Add(new Screening(name, index) { Values = new List<SeleItems> { new SeleItems(value, name) } });
            }
        }

        /// <summary>
        /// Resets every filter: the filter map, the ticks in the column header filters and the
        /// ticks in the Screening groups. After ScreeningList recomputes the filtered collections,
        /// the list is bound directly to the unfiltered collection for the current mode.
        /// </summary>
        private void ResetSearch_Click(object sender, RoutedEventArgs e)
        {
            this.keyValues.Clear();
            foreach (var item in gridView.Columns)
            {
                if (item is MultiFonctionGridViewColumn gridViewColumn)
                {
                    if (gridViewColumn.FilterItems != null)
                    {
                        foreach (var FilterItem in gridViewColumn.FilterItems)
                        {
                            if (FilterItem.IsSelected)
                            {
                                FilterItem.IsSelected = false;
                            }

                        }
                    }

                }
            }
            // Unticking here keeps the group panel consistent with the now empty keyValues map.
            if (this.Screening?.Count > 0)
            {
                foreach (var items in this.Screening)
                {
                    if (items.Values?.Count > 0)
                    {
                        foreach (var item in items.Values)
                        {
                            item.IsSelected = false;
                        }
                    }

                }
            }
            this.ScreeningList();
            if (SelectNationalQuoteType == Entity.NationalQuoteType.Old)
            {
                this.listView.ItemsSource = Datas.OldNationalQuotes;
            }
            else
            {
                this.listView.ItemsSource = Datas.NewNationalQuotes;
            }
        }

        /// <summary>
        /// Applies keyValues to both row sets and binds the result. New rows are narrowed once per
        /// key: within one key any listed value may match, and across keys all must match. For
        /// example, {0:[US], 1:[Red]} keeps only US rows whose SkuProperty1 value is Red. Old rows
        /// are narrowed by the country key only. Datas and both source collections must be
        /// non-null.
        /// </summary>
        public void ScreeningList()
        {
            // Starts from a copy, so narrowing never removes rows from NewNationalQuotes itself.
            this.Datas.NewNationalQuotes1 = new ObservableCollection<NewNationalQuoteConfigurationItem>(this.Datas.NewNationalQuotes);
            if (keyValues.IsEmptyAndGreaterThanZero())
            {
                foreach (var Value in keyValues)
                {
                    // Each pass replaces NewNationalQuotes1 with a new collection holding the rows
                    // of the previous one that match this key.
                    this.Datas.NewNationalQuotes1 = new ObservableCollection<NewNationalQuoteConfigurationItem>(this.Datas.NewNationalQuotes1.Where(a =>
                    {
                        // FirstOrDefault(...) != null works as an "any" test on strings: it is
                        // true when some selected value equals the row's field for this key. An
                        // unknown key makes every row fail.
                        return (Value.Value.FirstOrDefault(s =>
                        {
                            switch (Value.Key)
                            {
                                case 0:
                                    return s == a.CountryCode;
                                case 1:
                                    return s == a.SkuProperty1?.AttributeValue;
                                case 2:
                                    return s == a.SkuProperty2?.AttributeValue;
                                case 3:
                                    return s == a.SkuProperty3?.AttributeValue;
                                case 4:
                                    return s == a.SkuProperty4?.AttributeValue;
                                case 5:
                                    return s == a.SkuProperty5?.AttributeValue;
                                case 6:
                                    return s == a.SkuProperty6?.AttributeValue;
                                case 7:
                                    return s == a.SkuProperty7?.AttributeValue;
                                default:
                                    return false;
                            }

                        })) != null;

                    }));

                    // With a country filter active, New rows whose country differs from a selected
                    // code lose their IsSelected flag. For example, with only US ticked, a CN row
                    // is unselected and a US row keeps its flag.
                    if (Value.Key == 0)
                    {
                        foreach (var item in Datas.NewNationalQuotes.Where(a =>
                        {
                            return (Value.Value.FirstOrDefault(s =>
                            {
                                return s != a.CountryCode;
                            })) != null;


                        }))
                        {
                            item.IsSelected = false;
                        }
                    }
                }
            }
            else { this.Datas.NewNationalQuotes1 = Datas.NewNationalQuotes; }

            // Old rows get the same treatment, but only key 0 applies to them. Without a filter,
            // NewNationalQuotes1 is the same instance as NewNationalQuotes, while
            // OldNationalQuotes1 is always a new collection.
            this.Datas.OldNationalQuotes1 = new ObservableCollection<NewNationalQuoteConfigurationItem>(this.Datas.OldNationalQuotes);
            if (keyValues.Where(o => o.Key == 0).IsEmptyAndGreaterThanZero())
            {
                foreach (var Value in keyValues.Where(o => o.Key == 0))
                {

                    this.Datas.OldNationalQuotes1 = new ObservableCollection<NewNationalQuoteConfigurationItem>(this.Datas.OldNationalQuotes1.Where(a =>
                    {
                        return (Value.Value.FirstOrDefault(s =>
                        {
                            return s == a.CountryCode;


                        })) != null;
                    }));
                    // Repeats the country-based deselection of New rows from the pass above.
                    if (Value.Key == 0)
                    {
                        foreach (var item in Datas.NewNationalQuotes.Where(a =>
                        {
                            return (Value.Value.FirstOrDefault(s =>
                            {
                                return s != a.CountryCode;
                            })) != null;


                        }))
                        {
                            item.IsSelected = false;
                        }
                    }

                }
            }
            // The bound collection sets what the view shows, what select-all marks and, through
            // the ...1 collections, what Clear_Click changes.
            if (SelectNationalQuoteType == Entity.NationalQuoteType.Old)
            {
                this.listView.ItemsSource = Datas.OldNationalQuotes1;
            }
            else
            {
                this.listView.ItemsSource = Datas.NewNationalQuotes1;
            }
        }

        /// <summary>
        /// Batch price: after the dialog returns true, every row in the filtered collection of the
        /// current mode gets the dialog's price, so only rows that pass the filter change. A
        /// cancelled dialog changes nothing.
        /// </summary>
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            if (this.SelectNationalQuoteType == Entity.NationalQuoteType.New)
            {
                if (this.Datas != null && Datas.NewNationalQuotes1 != null)
                {
                    BatchUpdateNewNationalQuote item = new BatchUpdateNewNationalQuote();
                    var dialogResult = item.ShowDialog();
                    if (dialogResult == true)
                    {
                        foreach (var items in Datas.NewNationalQuotes1)
                        {
                            items.QuotePrice = item.price;
                        }
                        // Shown once, after all filtered rows are updated.
                        JSON.GTA.BasicLibrary.UserInterfaceFactory.Message.ShowMessage("修改成功");
                    }
                }
                else
                {
                    // Shown when Datas or the filtered collection is null. An empty filtered
                    // collection still opens the dialog and then changes nothing.
                    JSON.GTA.BasicLibrary.UserInterfaceFactory.Message.ShowMessage("可修改数据为空");

                }
            }
            else
            {
                if (this.Datas != null && Datas.OldNationalQuotes1 != null)
                {
                    BatchUpdateNewNationalQuote item = new BatchUpdateNewNationalQuote();
                    var dialogResult = item.ShowDialog();
                    if (dialogResult == true)
                    {
                        foreach (var items in Datas.OldNationalQuotes1)
                        {
                            items.QuotePrice = item.price;
                        }
                        JSON.GTA.BasicLibrary.UserInterfaceFactory.Message.ShowMessage("修改成功");
                    }
                }
                else
                {
                    JSON.GTA.BasicLibrary.UserInterfaceFactory.Message.ShowMessage("可修改数据为空");

                }
            }


        }

        /// <summary>
        /// Adds an amount to the price of every row that matches one filter value. The hyperlink's
        /// Tag holds that value: a country when its Name is 调价区域, and otherwise an attribute name
        /// and value.
        /// </summary>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            var o = (sender as Hyperlink).Tag as SeleItems;
            double inputPrcie = 0;
            // The dialog writes the entered amount through the ref parameter. A false result
            // leaves all prices unchanged.
            if (ControlLibrary.InputDialog.ShowInputDialog("(" + o.Name + "：" + o.Value + ")调价", ref inputPrcie))
            {
                //新
                if (this.Product.SelectNationalQuoteType == Entity.NationalQuoteType.New)
                {
                    foreach (var items in Datas.NewNationalQuotes)
                    {
                        // QuotePrice is a string. A null string converts to 0, and text that is
                        // not a number throws and is caught, so in both cases the amount is added
                        // to 0. For example, "12.5" plus 3 gives "15.5", and "abc" plus 3 gives
                        // "3".
                        double price = 0;
                        try
                        {
                            price = Convert.ToDouble(items.QuotePrice);
                        }
                        catch
                        {

                        }
                        // price is read once, before the checks, so a row that matches both the
                        // country and an attribute slot still gets the amount only once. The
                        // "0.##" format keeps at most two decimals.
                        if (o.Name == "调价区域" && items.CountryCode == o.Value)
                        {
                            items.QuotePrice = (price + inputPrcie).ToString("0.##");
                        }
                        // Each slot is tested on the attribute name first and the value second, so
                        // a value shared by two attributes changes only the rows under the clicked
                        // attribute.
                        if (o.Name == items.SkuProperty1?.AttributeName)
                        {
                            if (o.Value == items.SkuProperty1?.AttributeValue)
                            {
                                items.QuotePrice = (price + inputPrcie).ToString("0.##");
                            }
                        };
                        if (o.Name == items.SkuProperty2?.AttributeName)
                        {
                            if (o.Value == items.SkuProperty2?.AttributeValue)
                            {
                                items.QuotePrice = (price + inputPrcie).ToString("0.##");
                            }
                        };
                        if (o.Name == items.SkuProperty3?.AttributeName)
                        {
                            if (o.Value == items.SkuProperty3?.AttributeValue)
                            {
                                items.QuotePrice = (price + inputPrcie).ToString("0.##");
                            }
                        };
                        if (o.Name == items.SkuProperty4?.AttributeName)
                        {
                            if (o.Value == items.SkuProperty4?.AttributeValue)
                            {
                                items.QuotePrice = (price + inputPrcie).ToString("0.##");
                            }
                        };
                        if (o.Name == items.SkuProperty5?.AttributeName)
                        {
                            if (o.Value == items.SkuProperty5?.AttributeValue)
                            {
                                items.QuotePrice = (price + inputPrcie).ToString("0.##");
                            }
                        };
                        if (o.Name == items.SkuProperty6?.AttributeName)
                        {
                            if (o.Value == items.SkuProperty6?.AttributeValue)
                            {
                                items.QuotePrice = (price + inputPrcie).ToString("0.##");
                            }
                        };
                        if (o.Name == items.SkuProperty7?.AttributeName)
                        {
                            if (o.Value == items.SkuProperty7?.AttributeValue)
                            {
                                items.QuotePrice = (price + inputPrcie).ToString("0.##");
                            }
                        };
                    }
                }
                //旧
                else
                {
                    // For Old rows only the country check is made; attribute values are ignored.
                    foreach (var items in Datas.OldNationalQuotes)
                    {
                        double price = 0;
                        try
                        {
                            price = Convert.ToDouble(items.QuotePrice);
                        }
                        catch
                        {

                        }
                        if (o.Name == "调价区域" && items.CountryCode == o.Value)
                        {
                            items.QuotePrice = (price + inputPrcie).ToString("0.##");
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Copies prices from one value of a filter group to other values of the same group. The
        /// hyperlink's Tag is the group's value list, its parent TextBlock's Tag is the source
        /// value, and the enclosing Border's Tag is the group index as text; the dialog picks the
        /// target values. Each row with a target value takes its price from the source row that
        /// agrees with it on every other dimension.
        /// </summary>
        private void Application_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Hyperlink;
            var v = button.Tag as List<SeleItems>;
            // With a single value there is nothing to copy to, so the message at the end is shown
            // instead.
            if (v?.Count > 1)
            {
                var vale = button.Parent as TextBlock;
                ApplicationNationalQuote item = new ApplicationNationalQuote(v, vale.Tag.ToString());

                if (item.ShowDialog() == true)
                {
                    var p = vale.Parent as Border;
                    var index = p.Tag.ToString();
                    if (this.Product.SelectNationalQuoteType == Entity.NationalQuoteType.New)
                    {
                        // Source rows are the New rows whose field for the group index equals the
                        // source value.
                        var filterData = new ObservableCollection<Entity.NewNationalQuoteConfigurationItem>(this.Datas.NewNationalQuotes.Where(i =>
                        {
                            switch (index)
                            {
                                case "0":
                                    return vale.Tag.ToString() == i.CountryCode;

                                case "1":
                                    return vale.Tag.ToString() == i.SkuProperty1?.AttributeValue;
                                case "2":
                                    return vale.Tag.ToString() == i.SkuProperty2?.AttributeValue;
                                case "3":
                                    return vale.Tag.ToString() == i.SkuProperty3?.AttributeValue;
                                case "4":
                                    return vale.Tag.ToString() == i.SkuProperty4?.AttributeValue;
                                case "5":
                                    return vale.Tag.ToString() == i.SkuProperty5?.AttributeValue;
                                case "6":
                                    return vale.Tag.ToString() == i.SkuProperty6?.AttributeValue;
                                case "7":
                                    return vale.Tag.ToString() == i.SkuProperty7?.AttributeValue;
                                default:
                                    return false;
                            }
                        }));
                        // item.Datas holds the targets chosen in the dialog, and each target is
                        // handled on its own.
                        foreach (var items in item.Datas)
                        {


                            // Target rows for this value, found with the same index switch used
                            // for the source rows.
                            var datas = new ObservableCollection<Entity.NewNationalQuoteConfigurationItem>(this.Datas.NewNationalQuotes.Where(i =>
                            {
                                switch (index)
                                {
                                    case "0":
                                        return items.Value == i.CountryCode;

                                    case "1":
                                        return items.Value == i.SkuProperty1?.AttributeValue;
                                    case "2":
                                        return items.Value == i.SkuProperty2?.AttributeValue;
                                    case "3":
                                        return items.Value == i.SkuProperty3?.AttributeValue;
                                    case "4":
                                        return items.Value == i.SkuProperty4?.AttributeValue;
                                    case "5":
                                        return items.Value == i.SkuProperty5?.AttributeValue;
                                    case "6":
                                        return items.Value == i.SkuProperty6?.AttributeValue;
                                    case "7":
                                        return items.Value == i.SkuProperty7?.AttributeValue;
                                    default:
                                        return false;
                                }
                            }));
                            foreach (var itemData in datas)
                            {
                                // Finds the source row that matches the target row on every
                                // dimension except the one being copied: for index 0, all seven
                                // SkuProperty values; for index n, the country plus the six other
                                // slots. For example, copying Red to Blue in slot 1 gives row (US,
                                // Blue, M) the price of (US, Red, M).
                                var data = filterData.FirstOrDefault(i =>
                                {
                                    switch (index)
                                    {
                                        case "0":
                                            if (itemData.SkuProperty1?.AttributeValue == i.SkuProperty1?.AttributeValue)
                                            {
                                                if (itemData.SkuProperty2?.AttributeValue == i.SkuProperty2?.AttributeValue)
                                                {
                                                    if (itemData.SkuProperty3?.AttributeValue == i.SkuProperty3?.AttributeValue)
                                                    {
                                                        if (itemData.SkuProperty4?.AttributeValue == i.SkuProperty4?.AttributeValue)
                                                        {
                                                            if (itemData.SkuProperty5?.AttributeValue == i.SkuProperty5?.AttributeValue)
                                                            {
                                                                if (itemData.SkuProperty6?.AttributeValue == i.SkuProperty6?.AttributeValue)
                                                                {
                                                                    if (itemData.SkuProperty7?.AttributeValue == i.SkuProperty7?.AttributeValue)
                                                                    {
                                                                        return true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            return false;
                                        case "1":
                                            if (itemData.SkuProperty2?.AttributeValue == i.SkuProperty2?.AttributeValue)
                                            {
                                                if (itemData.SkuProperty3?.AttributeValue == i.SkuProperty3?.AttributeValue)
                                                {
                                                    if (itemData.SkuProperty4?.AttributeValue == i.SkuProperty4?.AttributeValue)
                                                    {
                                                        if (itemData.SkuProperty5?.AttributeValue == i.SkuProperty5?.AttributeValue)
                                                        {
                                                            if (itemData.SkuProperty6?.AttributeValue == i.SkuProperty6?.AttributeValue)
                                                            {
                                                                if (itemData.SkuProperty7?.AttributeValue == i.SkuProperty7?.AttributeValue)
                                                                {
                                                                    if (itemData.CountryCode == i.CountryCode)
                                                                    {
                                                                        return true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            return false;
                                        case "2":
                                            if (itemData.SkuProperty1?.AttributeValue == i.SkuProperty1?.AttributeValue)
                                            {
                                                if (itemData.SkuProperty3?.AttributeValue == i.SkuProperty3?.AttributeValue)
                                                {
                                                    if (itemData.SkuProperty4?.AttributeValue == i.SkuProperty4?.AttributeValue)
                                                    {
                                                        if (itemData.SkuProperty5?.AttributeValue == i.SkuProperty5?.AttributeValue)
                                                        {
                                                            if (itemData.SkuProperty6?.AttributeValue == i.SkuProperty6?.AttributeValue)
                                                            {
                                                                if (itemData.SkuProperty7?.AttributeValue == i.SkuProperty7?.AttributeValue)
                                                                {
                                                                    if (itemData.CountryCode == i.CountryCode)
                                                                    {
                                                                        return true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            return false;
                                        case "3":
                                            if (itemData.SkuProperty1?.AttributeValue == i.SkuProperty1?.AttributeValue)
                                            {
                                                if (itemData.SkuProperty2?.AttributeValue == i.SkuProperty2?.AttributeValue)
                                                {
                                                    if (itemData.SkuProperty4?.AttributeValue == i.SkuProperty4?.AttributeValue)
                                                    {
                                                        if (itemData.SkuProperty5?.AttributeValue == i.SkuProperty5?.AttributeValue)
                                                        {
                                                            if (itemData.SkuProperty6?.AttributeValue == i.SkuProperty6?.AttributeValue)
                                                            {
                                                                if (itemData.SkuProperty7?.AttributeValue == i.SkuProperty7?.AttributeValue)
                                                                {
                                                                    if (itemData.CountryCode == i.CountryCode)
                                                                    {
                                                                        return true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            return false;
                                        case "4":
                                            if (itemData.SkuProperty1?.AttributeValue == i.SkuProperty1?.AttributeValue)
                                            {
                                                if (itemData.SkuProperty2?.AttributeValue == i.SkuProperty2?.AttributeValue)
                                                {
                                                    if (itemData.SkuProperty3?.AttributeValue == i.SkuProperty3?.AttributeValue)
                                                    {
                                                        if (itemData.SkuProperty5?.AttributeValue == i.SkuProperty5?.AttributeValue)
                                                        {
                                                            if (itemData.SkuProperty6?.AttributeValue == i.SkuProperty6?.AttributeValue)
                                                            {
                                                                if (itemData.SkuProperty7?.AttributeValue == i.SkuProperty7?.AttributeValue)
                                                                {
                                                                    if (itemData.CountryCode == i.CountryCode)
                                                                    {
                                                                        return true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            return false;
                                        case "5":
                                            if (itemData.SkuProperty1?.AttributeValue == i.SkuProperty1?.AttributeValue)
                                            {
                                                if (itemData.SkuProperty2?.AttributeValue == i.SkuProperty2?.AttributeValue)
                                                {
                                                    if (itemData.SkuProperty3?.AttributeValue == i.SkuProperty3?.AttributeValue)
                                                    {
                                                        if (itemData.SkuProperty4?.AttributeValue == i.SkuProperty4?.AttributeValue)
                                                        {
                                                            if (itemData.SkuProperty6?.AttributeValue == i.SkuProperty6?.AttributeValue)
                                                            {
                                                                if (itemData.SkuProperty7?.AttributeValue == i.SkuProperty7?.AttributeValue)
                                                                {
                                                                    if (itemData.CountryCode == i.CountryCode)
                                                                    {
                                                                        return true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            return false;
                                        case "6":
                                            if (itemData.SkuProperty1?.AttributeValue == i.SkuProperty1?.AttributeValue)
                                            {
                                                if (itemData.SkuProperty2?.AttributeValue == i.SkuProperty2?.AttributeValue)
                                                {
                                                    if (itemData.SkuProperty3?.AttributeValue == i.SkuProperty3?.AttributeValue)
                                                    {
                                                        if (itemData.SkuProperty4?.AttributeValue == i.SkuProperty4?.AttributeValue)
                                                        {
                                                            if (itemData.SkuProperty5?.AttributeValue == i.SkuProperty5?.AttributeValue)
                                                            {
                                                                if (itemData.SkuProperty7?.AttributeValue == i.SkuProperty7?.AttributeValue)
                                                                {
                                                                    if (itemData.CountryCode == i.CountryCode)
                                                                    {
                                                                        return true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            return false;
                                        case "7":
                                            if (itemData.SkuProperty1?.AttributeValue == i.SkuProperty1?.AttributeValue)
                                            {
                                                if (itemData.SkuProperty2?.AttributeValue == i.SkuProperty2?.AttributeValue)
                                                {
                                                    if (itemData.SkuProperty3?.AttributeValue == i.SkuProperty3?.AttributeValue)
                                                    {
                                                        if (itemData.SkuProperty4?.AttributeValue == i.SkuProperty4?.AttributeValue)
                                                        {
                                                            if (itemData.SkuProperty5?.AttributeValue == i.SkuProperty5?.AttributeValue)
                                                            {
                                                                if (itemData.SkuProperty6?.AttributeValue == i.SkuProperty6?.AttributeValue)
                                                                {
                                                                    if (itemData.CountryCode == i.CountryCode)
                                                                    {
                                                                        return true;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            return false;
                                        default:
                                            return false;
                                    }
                                });
                                // A target row with no matching source row keeps its price.
                                if (data != null)
                                {
                                    itemData.QuotePrice = data.QuotePrice;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Old mode copies between countries. Source rows belong to the source
                        // country and target rows to each chosen country, and two rows pair up
                        // when all seven SkuProperty values agree.
                        var filterData = new ObservableCollection<Entity.NewNationalQuoteConfigurationItem>(this.Datas.OldNationalQuotes.Where(i =>
                        {
                            return i.CountryCode == vale.Tag.ToString();
                        }));
                        foreach (var items in item.Datas)
                        {


                            var datas = new ObservableCollection<Entity.NewNationalQuoteConfigurationItem>(this.Datas.OldNationalQuotes.Where(i =>
                            {
                                return i.CountryCode == items.Value;
                            }));
                            foreach (var itemData in datas)
                            {
                                var data = filterData.FirstOrDefault(i =>
                                {
                                    if (itemData.SkuProperty1?.AttributeValue == i.SkuProperty1?.AttributeValue)
                                    {
                                        if (itemData.SkuProperty2?.AttributeValue == i.SkuProperty2?.AttributeValue)
                                        {
                                            if (itemData.SkuProperty3?.AttributeValue == i.SkuProperty3?.AttributeValue)
                                            {
                                                if (itemData.SkuProperty4?.AttributeValue == i.SkuProperty4?.AttributeValue)
                                                {
                                                    if (itemData.SkuProperty5?.AttributeValue == i.SkuProperty5?.AttributeValue)
                                                    {
                                                        if (itemData.SkuProperty6?.AttributeValue == i.SkuProperty6?.AttributeValue)
                                                        {
                                                            if (itemData.SkuProperty7?.AttributeValue == i.SkuProperty7?.AttributeValue)
                                                            {
                                                                return true;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    return false;
                                });
                                if (data != null)
                                {
                                    itemData.QuotePrice = data.QuotePrice;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("可应用为空");
            }
        }

        /// <summary>
        /// On a header click, the sort cycle of the first multi-function column advances and
        /// SortDescriptions is then emptied. Afterwards only that column's SortDirection and
        /// Datas.SortDirection hold the new state.
        /// </summary>
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.ClearColumnsSort();
            this.listView.Items.SortDescriptions.Clear();
        }
        /// <summary>
        /// Cycles the first MultiFonctionGridViewColumn in gridView through Ascending, Descending
        /// and back to none, always sorting by CountryCode whatever the column is, and copies the
        /// state into Datas.SortDirection as text. Datas must be non-null once such a column
        /// exists.
        /// </summary>
        private void ClearColumnsSort()
        {
            if (this.gridView != null && this.gridView.Columns != null)
            {
                foreach (var item in this.gridView.Columns)
                {
                    if (item is MultiFonctionGridViewColumn column)
                    {
                        if (column.SortDirection != null)
                        {
                            switch (column.SortDirection)
                            {
                                // Ascending becomes Descending, and the view is sorted again by
                                // CountryCode, descending.
                                case System.ComponentModel.ListSortDirection.Ascending:
                                    column.SortDirection = System.ComponentModel.ListSortDirection.Descending;
                                    this.listView.Items.SortDescriptions.Clear();
                                    this.listView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("CountryCode", System.ComponentModel.ListSortDirection.Descending));
                                    Datas.SortDirection = "Descending";
                                    break;
                                // Descending goes back to unsorted, and a null Datas.SortDirection
                                // records this.
                                case System.ComponentModel.ListSortDirection.Descending:
                                    column.SortDirection = null;
                                    this.listView.Items.SortDescriptions.Clear();
                                    Datas.SortDirection = null;
                                    break;
                                default:
                                    break;
                            }

                        }
                        else
                        {
                            // A column with no direction starts with ascending.
                            column.SortDirection = System.ComponentModel.ListSortDirection.Ascending;
                            this.listView.Items.SortDescriptions.Clear();
                            this.listView.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("CountryCode", System.ComponentModel.ListSortDirection.Ascending));
                            Datas.SortDirection = "Ascending";
                        }
                        // Returning here means only the first matching column is changed; the
                        // other columns keep their SortDirection.
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Runs the same sort cycle as the header click, but does not clear SortDescriptions
        /// afterwards, so the CountryCode sort stays applied.
        /// </summary>
        private void ButtonDown(object sender, RoutedEventArgs e)
        {
            this.ClearColumnsSort();
        }
        /// <summary>
        /// Enter moves focus to the next TextBox with the same Name under a shared ancestor, in
        /// visual-tree order, so a column of inputs can be filled row after row.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                try
                {
                    bool next = false;
                    TextBox textBox = sender as TextBox;
                    // Climbs six levels up from the text box. The first parent must be a Grid;
                    // otherwise the as-cast gives null, the next GetParent throws, and the catch
                    // shows the message.
                    DependencyObject grid = VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(textBox) as Grid)))));
                    foreach (var item in FindChildren<TextBox>(grid))
                    {
                        // next records that the current box has been passed. It is reset after the
                        // first match, so only one box receives focus; if the current box is the
                        // last one, focus does not move.
                        if (next && item.Name == textBox.Name)
                        {
                            item.Focus();
                            // SelectAll selects the whole text, so typing replaces the old value.
                            item.SelectionStart = item.Text.Length;
                            item.SelectAll();
                            next = false;
                        }
                        else if (item == textBox)
                        {
                            next = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowMessage(ex.Message);
                }

            }
        }

        /// <summary>
        /// Walks the tree depth-first and pre-order, yielding lazily: each child is returned if it
        /// is a T, followed by its own descendants. T elements nested inside another T are
        /// therefore returned as well. A parent with no children yields nothing.
        /// </summary>
        public IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : class
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            if (childrenCount > 0)
            {
                for (int i = 0; i < childrenCount; ++i)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);

                    T t = child as T;
                    if (t != null)
                        yield return t;

                    foreach (var c in this.FindChildren<T>(child))
                        yield return c;
                }
            }
        }
    }
}
