/*
 * Displays AliIssueInfo rows in a ListView whose GridView columns come either from a saved column
 * configuration or from a fixed default set. The grid always starts with SelectColumn. Row
 * selection is mirrored into SelectItem, and the selected rows feed the copy, translate, upload
 * and open actions. The _isCustomDislpayColumn flag is written by GetIssueDisplayColumns and read
 * by UpdateIssueVeiwColumns. Column building needs the XAML-named columns, so it can only run
 * after InitializeComponent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.BLL;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Views;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// IssueOrderList.xaml 的交互逻辑
    /// </summary>
    public partial class IssueOrderList
    {
        /// <summary>
        /// True only when a saved configuration produced at least one column;
        /// GetIssueDisplayColumns sets it and UpdateIssueVeiwColumns reads it.
        /// </summary>
        bool _isCustomDislpayColumn = false;

        public IssueOrderList()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the column fields and FindName lookups
            // resolve only once the XAML has loaded; passing true forces a full rebuild.
            UpdateIssueVeiwColumns(true);
        }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(System.Collections.IEnumerable), typeof(IssueOrderList), new PropertyMetadata(null));
        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        /// <summary>
        /// Holds the issue only when exactly one row is selected; listView_SelectionChanged keeps
        /// it up to date.
        /// </summary>
        public static readonly DependencyProperty SelectItemProperty = DependencyProperty.Register("SelectItem", typeof(AliIssueInfo), typeof(IssueOrderList), new PropertyMetadata(null));
        public AliIssueInfo SelectItem
        {
            get { return (AliIssueInfo)GetValue(SelectItemProperty); }
            set { SetValue(SelectItemProperty, value); }
        }

        /// <summary>
        /// The getter returns the list's current selection as an AliIssueInfo array; the setter
        /// replaces the selection, so null simply clears it.
        /// </summary>
        public AliIssueInfo[] SelectedItems
        {
            get
            {
                return (AliIssueInfo[])listView.GetSelectedItems<AliIssueInfo>();
            }
            set
            {
                listView.SelectedItems.Clear();
                if (value != null)
                {
                    foreach (var item in value)
                    {
                        listView.SelectedItems.Add(item);
                    }
                }
            }
        }


        /// <summary>
        /// 获取Owner ListView
        /// </summary>
        public ListView OwnerListView
        {
            get { return listView; }
        }

        /// <summary>
        /// 获取列表项是否已被选中
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return listView.SelectedItems.Count > 0;
            }
        }

        /// <summary>
        /// 全选按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so only true selects all; both false and null unselect.
            if ((sender as CheckBox).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        /// <summary>
        /// 设置过滤方法
        /// </summary>
        public event EventHandler<FilterEventArgs> Filter
        {
            // Forwards subscriptions to the inner listView's Filter event, so handlers run against
            // the list itself.
            add { this.listView.Filter += value; }
            remove { this.listView.Filter -= value; }
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        public void Refresh()
        {
            listView.Refresh();
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With three rows selected, SelectItem becomes null rather than one of them; it never
            // holds a value during a multi-selection.
            if (listView.SelectedItems.Count == 1)
            {
                this.SelectItem = listView.SelectedItem as AliIssueInfo;
            }
            else
            {
                this.SelectItem = null;
            }
        }

        /// <summary>
        /// 商品显示设置按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProductSetting_Click(object sender, RoutedEventArgs e)
        {
            // Seeds the dialog with the columns currently in effect, whether saved or default.
            GridViewConfig config = new GridViewConfig(new ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, GetIssueDisplayColumns())));
            config.Owner = Window.GetWindow(this);
            // Saving and rebuilding happen only when the dialog is confirmed; the rebuild passes
            // true so the newly saved configuration is read back.
            if (config.ShowDialog() == true)
            {
                GridViewColumnConfig.Save(IssueGridViewConfigKey, config.DisplayColumns);
                UpdateIssueVeiwColumns(true);
            }
        }

        const string IssueGridViewConfigKey = "OrderIssueList";
        private void UpdateIssueVeiwColumns(bool isRefresh)
        {
            // When isRefresh is false, the grid is rebuilt only if no custom configuration is in
            // effect; both callers pass true.
            if (isRefresh || !_isCustomDislpayColumn)
            {
                // Clearing and re-adding SelectColumn first keeps the selection column at the far
                // left.
                gridView.Columns.Clear();
                gridView.Columns.Add(SelectColumn);
                foreach (var item in GetIssueDisplayColumns())
                {
                    gridView.Columns.Add(item);
                }
            }
        }

        /// <summary>
        /// 获取配置项
        /// </summary>
        /// <returns></returns>
        private List<MultiFonctionGridViewColumn> GetIssueDisplayColumns()
        {
            List<MultiFonctionGridViewColumn> list = new List<MultiFonctionGridViewColumn>();
            var configs = GridViewColumnConfig.Read(IssueGridViewConfigKey);
            if (configs != null && configs.Length > 0)
            {
                foreach (var item in configs)
                {
                    // Configuration entries are matched to XAML-named columns by Name; entries
                    // whose name resolves to no MultiFonctionGridViewColumn are skipped.
                    var column = this.FindName(item.Name) as MultiFonctionGridViewColumn;
                    if (column != null)
                    {
                        column.Width = item.Width;
                        // FilterRange is copied only when the entry marks it as set; otherwise the
                        // column keeps its own value.
                        if (item.IsFilterRange)
                        {
                            column.FilterRange = item.FilterRange;
                        }
                        list.Add(column);
                    }
                }
                // This is set even when no entry matched a column; the empty-list check below
                // resets it.
                _isCustomDislpayColumn = true;
            }
            // Example: a saved configuration whose two entries both name unknown columns leaves
            // the list empty, so the 21 default columns below are used and the flag goes back to
            // false.
            if (list.Count == 0)
            {
                _isCustomDislpayColumn = false;
                list.Add(OperationColumn);
                list.Add(IssueID);
                list.Add(MarksColumn);
                list.Add(ShopName);
                list.Add(OrderID);
                list.Add(IssueStatus);
                list.Add(IssuelocalStatus);
                list.Add(ReasonEnglish);
                list.Add(GmtCreate);
                list.Add(GmtModified);
                list.Add(BuyerName);
                list.Add(CountryName);
                list.Add(ProductImage);
                list.Add(ProductName);
                list.Add(ProductAmount);
                list.Add(LimitRefundAmount);
                list.Add(ProductQuantity);
                list.Add(SkuCode);
                list.Add(SkuProperties);
                list.Add(JalbeLixlerOperator);
                list.Add(ActualRefundAmount);
            }
            return list;
        }

        private void CopyIssueID_Click(object sender, RoutedEventArgs e)
        {
            // The guard skips the copy when nothing is selected; IDs 11 and 12 become "11" and
            // "12" joined by Environment.NewLine.
            if (this.IsSelected)
            {
                var cols = new List<long>();
                foreach (var item in this.SelectedItems)
                {
                    cols.Add(item.IssueID);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, cols));
            }
        }

        /// <summary>
        /// Same pattern as the issue ID copy, using OrderID.
        /// </summary>
        private void CopyOrderID_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                var cols = new List<long>();
                foreach (var item in this.SelectedItems)
                {
                    cols.Add(item.OrderID);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, cols));
            }
        }

        /// <summary>
        /// Same pattern, using ProductID.
        /// </summary>
        private void CopyProductID_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                var cols = new List<long>();
                foreach (var item in this.SelectedItems)
                {
                    cols.Add(item.ProductID);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, cols));
            }
        }

        /// <summary>
        /// Copies the ReasonChinese text, one selected issue per line.
        /// </summary>
        private void CopyIssueContent_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                var cols = new List<string>();
                foreach (var item in this.SelectedItems)
                {
                    cols.Add(item.ReasonChinese);
                }
                ClipboardUtility.SetText(string.Join(Environment.NewLine, cols));
            }
        }

        private void TranIssueContent_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                // Hands the selection captured at click time to Translate through
                // ThreadProxy.Execute, passing null for the two remaining arguments.
                ThreadProxy.Execute(this.Translate, this.SelectedItems, null, null);
            }
        }

        private void Translate(AliIssueInfo[] SelectedItems)
        {
            // One translator, created for the current shop, serves every item in this run.
            TranslatorBLL translatorBLL = new TranslatorBLL(AppContext.CurrentShop, 0);
            foreach (var item in SelectedItems)
            {
                // Overwrites ReasonEnglish in place with the Chinese-to-English result of its own
                // current value.
                item.ReasonEnglish = translatorBLL.Translate(item.ReasonEnglish, LanguagesEnum.Chinese, LanguagesEnum.English, null);
            }
           
        }

        private void UploadImage_Click(object sender, RoutedEventArgs e)
        {
            // Usage is recorded before the Tag is checked, so it is logged even when no dialog
            // opens.
            FunctionRecord.Current.Record(GtaFunctions.AliLookIssue, null);

            // The hyperlink's Tag carries the row's issue; when it is not an AliIssueInfo, nothing
            // happens.
            AliIssueInfo info = (sender as Hyperlink).Tag as AliIssueInfo;
            
            if (info != null)
            {      
                IssueUploadImage issueUploadImage = new IssueUploadImage(info);
                // Modal, so the handler waits until the upload dialog closes.
                issueUploadImage.ShowDialog();
            }
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            object o = (sender as Hyperlink).Tag;
            // The Tag is formatted in as issueId by string.Format; a null Tag gives an empty
            // issueId.
            WebUtility.OpenUrl(string.Format("https://trade.aliexpress.com/issue/fastissue/Detail.htm?issueId={0}", o));
        }
    }
}
