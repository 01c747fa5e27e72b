/*
 * Code-behind for an order list that wraps a MultiFonctionListView. It builds the grid's columns
 * from a saved layout or from a fixed default set, and lets the settings dialog save a new layout
 * and rebuild. It mirrors the list's selection into SelectedItem and SelectedItems, and forwards
 * context-menu clicks, filtering and header clicks as events. The select column is always added
 * first; every other column comes from GetDisplayColumns, which also records in
 * _isCustomDislpayColumn whether a saved layout was used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using LogisticsManager = JSON.GTA.API.Contract.Entity.LogisticsManager;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// 速卖通订单列表（MSOrderManage 的 listView）：多功能列表、可配置的列，
    /// 右键菜单的各项操作以事件交给页面处理。
    /// </summary>
    public partial class MsOrderList : UserControl
    {
        /// <summary>
        /// GridViewColumnConfig.Read and Save both use this key, so the layout that Setting_Click
        /// saves is the one GetDisplayColumns reads back.
        /// </summary>
        const string GridViewConfigKey = "Ali.MsOrderList";

        /// <summary>
        /// Registered without a change callback; nothing in this code-behind reacts when it is set.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(MsOrderList), new PropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Written by listView_SelectionChanged; setting it from outside does not change the list's
        /// selection, because there is no change callback.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(MsOrderList), new PropertyMetadata(null));

        /// <summary>
        /// 只选中一行时为该订单，否则为 null
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>批量更新（sender 为操作名：CN、EN、Weigth、CKG、DeclareInfo、DeclareInfoCost）</summary>
        public event EventHandler OnBatchClick;
        /// <summary>设置本地状态（菜单项的 CommandParameter 为 AliOrderLocalState 的名字）</summary>
        public event RoutedEventHandler SetLocalStateEvent;
        /// <summary>
        /// These menu events pass the clicked menu item as sender, so handlers can read its
        /// parameter or tag.
        /// </summary>
        public event RoutedEventHandler GenerateRemarkEvent;
        public event RoutedEventHandler PreferenceLogistics;
        public event RoutedEventHandler PreferenceNotAllot;
        public event RoutedEventHandler ClearPreference;
        public event RoutedEventHandler RecreatePackageCodeRemove;
        /// <summary>设置物流渠道（菜单项的 Tag 为会员设置的 LogisticsManager）</summary>
        public event RoutedEventHandler SetterLogistics;
        /// <summary>列表的过滤（MultiFonctionListView.Filter）</summary>
        public event EventHandler<FilterEventArgs> Filter;
        public event EventHandler<RoutedEventArgs> ColumnHeaderClick;

        /// <summary>
        /// True when the last GetDisplayColumns call resolved at least one saved column; false when
        /// it fell back to the defaults.
        /// </summary>
        bool _isCustomDislpayColumn;

        public MsOrderList()
        {
            InitializeComponent();
            // Builds the columns once at creation, reading any saved layout.
            UpdateVeiwColumns(true);
        }

        public MultiFonctionListView OwnerListView
        {
            get { return listView; }
        }

        public bool IsSelected
        {
            get { return listView.SelectedItems.Count > 0; }
        }

        /// <summary>
        /// 选中的订单；设置时按给出的订单重新选择
        /// </summary>
        public AliOrder[] SelectedItems
        {
            get { return listView.GetSelectedItems<AliOrder>(); }
            set
            {
                // Clearing first makes the selection exactly the given orders; a null array leaves
                // nothing selected.
                listView.UnselectAll();
                if (value == null)
                {
                    return;
                }
                foreach (var item in value)
                {
                    listView.SelectedItems.Add(item);
                }
            }
        }

        public void SelectAll()
        {
            listView.SelectAll();
        }

        public void UnselectAll()
        {
            listView.UnselectAll();
        }

        public T[] GetSelectedItems<T>()
        {
            return listView.GetSelectedItems<T>();
        }

        public void Refresh()
        {
            listView.Refresh();
        }

        public void UpdateVeiwColumns()
        {
            // Passes false, so the grid is rebuilt only if the defaults are in use, and a saved
            // layout already shown is kept as it is.
            UpdateVeiwColumns(false);
        }

        public void UpdateVeiwColumns(bool isRefresh)
        {
            // The select column stays leftmost and is not part of the configurable set.
            if (isRefresh || !_isCustomDislpayColumn)
            {
                // Runs on refresh or whenever the defaults are in use; _isCustomDislpayColumn
                // still reflects the previous build here, since GetDisplayColumns updates it only
                // afterwards.
                gridView.Columns.Clear();
                gridView.Columns.Add(SelectColumn);
                foreach (var column in GetDisplayColumns())
                {
                    gridView.Columns.Add(column);
                }
            }
        }

        private List<MultiFonctionGridViewColumn> GetDisplayColumns()
        {
            var columns = new List<MultiFonctionGridViewColumn>();
            // Saved entries give the column order. Each Name is looked up with FindName, and names
            // that resolve to nothing, or to the select column, are skipped.
            var configs = GridViewColumnConfig.Read(GridViewConfigKey);
            if (configs != null && configs.Length > 0)
            {
                foreach (var item in configs)
                {
                    var column = FindName(item.Name) as MultiFonctionGridViewColumn;
                    if (column != null && column != SelectColumn)
                    {
                        // This changes the live column objects, so even a call that doesn't
                        // rebuild the grid, such as the one in Setting_Click, reapplies the saved
                        // widths.
                        column.Width = item.Width;
                        if (item.IsFilterRange)
                        {
                            column.FilterRange = item.FilterRange;
                        }
                        columns.Add(column);
                    }
                }
                _isCustomDislpayColumn = true;
            }
            // If every saved name failed to resolve, the flag set above is reset and the default
            // thirteen columns are used; a layout listing only an unknown name shows the defaults.
            if (columns.Count == 0)
            {
                _isCustomDislpayColumn = false;
                columns.AddRange(new[]
                {
                    OrderIdColumn, MarksColumn, LocalStateColumn, OrderStateColumn, CountryColumn, StoreCodesColumn,
                    QuantityColumn, PreferredChannelColumn, LogisticsColumn, LogisticsStateColumn, PayAmountColumn,
                    LocalRemarkColumn, MemoColumn
                });
            }
            return columns;
        }

        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            var cs = new ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, GetDisplayColumns()));
            var config = new GridViewConfig(cs) { Owner = Window.GetWindow(this) };
            // Cancelling leaves both the saved layout and the grid unchanged. On OK the layout is
            // saved first, then the grid is rebuilt with refresh so the new saved order is read
            // back.
            if (config.ShowDialog() == true)
            {
                GridViewColumnConfig.Save(GridViewConfigKey, config.DisplayColumns);
                UpdateVeiwColumns(true);
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Ticked selects every row; unticked or indeterminate clears the selection.
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting two or more rows, or none, gives null: selecting three orders clears
            // SelectedItem.
            SelectedItem = listView.SelectedItems.Count == 1 ? listView.SelectedItem : null;
        }

        private void listView_Filter(object sender, FilterEventArgs e)
        {
            // Forwarded with this control, not the inner list, as sender.
            Filter?.Invoke(this, e);
        }

        private void listView_ColumnHeaderClick(object sender, RoutedEventArgs e)
        {
            ColumnHeaderClick?.Invoke(this, e);
        }

        private void SetLocalState_Click(object sender, RoutedEventArgs e)
        {
            SetLocalStateEvent?.Invoke(sender, e);
        }

        private void GenerateRemark_Click(object sender, RoutedEventArgs e)
        {
            GenerateRemarkEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// Each menu item wired to this handler needs a Tag; the Tag's text is passed as sender,
        /// not the menu item.
        /// </summary>
        private void Batch_Click(object sender, RoutedEventArgs e)
        {
            // The page switches on the sender's text: the operation's name.
            OnBatchClick?.Invoke(((MenuItem)sender).Tag.ToString(), e);
        }

        private void PreferenceLogistics_Click(object sender, RoutedEventArgs e)
        {
            PreferenceLogistics?.Invoke(sender, e);
        }

        private void PreferenceNotAllot_Click(object sender, RoutedEventArgs e)
        {
            PreferenceNotAllot?.Invoke(sender, e);
        }

        private void ClearPreference_Click(object sender, RoutedEventArgs e)
        {
            ClearPreference?.Invoke(sender, e);
        }

        private void RecreatePackageCodeRemove_Click(object sender, RoutedEventArgs e)
        {
            RecreatePackageCodeRemove?.Invoke(sender, e);
        }

        /// <summary>
        /// 打开“设置物流渠道”时列出会员设置的物流渠道（程序服务器的 Logistics/GetList）
        /// </summary>
        private void SetterLogistics_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            // SubmenuOpened bubbles up from nested submenus, so only opening setterLogistics
            // itself rebuilds the list.
            if (e.OriginalSource != setterLogistics)
            {
                return;
            }
            // The items are rebuilt on every opening, so the list reflects the server's current
            // answer.
            setterLogistics.Items.Clear();
            List<LogisticsManager> managers;
            try
            {
                // A null list is treated as empty; a failure shows its message as a disabled entry
                // with no click handler.
                managers = ApiClient.GetLogisticsClient().GetList() ?? new List<LogisticsManager>();
            }
            catch (Exception ex)
            {
                setterLogistics.Items.Add(new MenuItem { Header = ex.Message, IsEnabled = false });
                return;
            }
            foreach (var manager in managers)
            {
                // The manager object is kept in Tag so the SetterLogistics handler can tell which
                // one was clicked.
                var item = new MenuItem { Header = manager.Name, Tag = manager };
                item.Click += SetterLogisticsItem_Click;
                setterLogistics.Items.Add(item);
            }
            if (managers.Count == 0)
            {
                // With no managers, a disabled placeholder keeps the submenu from being empty.
                setterLogistics.Items.Add(new MenuItem { Header = "未设置物流渠道", IsEnabled = false });
            }
        }

        private void SetterLogisticsItem_Click(object sender, RoutedEventArgs e)
        {
            SetterLogistics?.Invoke(sender, e);
        }
    }
}
