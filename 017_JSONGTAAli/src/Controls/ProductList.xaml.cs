/*
 * Wraps a ListView of AliProductItem rows with a selection model, a configurable column layout and
 * context-menu actions. UpdateVeiwColumns rebuilds the columns from GetDisplayColumns, which
 * returns either the layout saved under GridViewConfigKey or a default list that depends on the
 * View property. Changing View or confirming the settings dialog triggers that rebuild. Selection
 * changes pass through listView_SelectionChanged into SelectedLocalId, whose change callback
 * raises SelectedLocalIdChanged; an emptied selection can raise prductsss instead. Most copy and
 * open handlers act only when IsSelected is true, and the copy handlers join per-item text with
 * Environment.NewLine before putting it on the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JSON.GTA.Controls;
using JSON.GTA.Ali.Entity;
using System.Windows;
using System.Collections;
using System.Windows.Documents;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using String = System.String;
using System.Linq;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductList.xaml 的交互逻辑
    /// </summary>
    public partial class ProductList : UserControl
    {
        /// <summary>
        /// Setting_Click saves the column layout under this key and GetDisplayColumns reads it back
        /// with the same key, so the two stay paired.
        /// </summary>
        const string GridViewConfigKey = "Ali.ProductList";
        /// <summary>
        /// Set by the previous GetDisplayColumns call when at least one saved column resolved.
        /// UpdateVeiwColumns(false) skips its rebuild while this is true, so a View change keeps a
        /// user's saved layout.
        /// </summary>
        private bool _isCustomDislpayColumn = false;

        /// <summary>
        /// Depth-first search of the visual tree for descendants of type T. The name filter applies
        /// only to direct children, because recursive calls pass an empty name. Example: with name
        /// "a", a direct child Popup named "b" is skipped, but a Popup named "b" two levels down is
        /// still returned. An empty name collects every T descendant.
        /// </summary>
        public List<T> GetChildObjects<T>(DependencyObject obj, string name) where T : FrameworkElement
        {
            DependencyObject child = null;
            List<T> childList = new List<T>();

            // Runs from 0 to count minus one, so an element with no visual children adds nothing
            // and yields an empty list.
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                child = VisualTreeHelper.GetChild(obj, i);

                if (child is T)
                {
                    if (((T)child).Name == name || string.IsNullOrEmpty(name))
                    {
                        childList.Add((T)child);
                    }
                }

                childList.AddRange(GetChildObjects<T>(child, ""));
            }
            return childList;
        }

        public ProductList()
        {
            // The columns are built with isRefresh true, so the saved or default layout is applied
            // as soon as the control is created.
            InitializeComponent();
            UpdateVeiwColumns(true);
            // The Items view raises CurrentChanged when its current item moves, and
            // Items_CurrentChanged re-raises that outward.
            ListView.Items.CurrentChanged += new EventHandler(Items_CurrentChanged);
        }

        public event EventHandler ItemsCurrentChanged;

        /// <summary>
        /// Forwards the original sender, which is the items collection view and not this control.
        /// </summary>
        void Items_CurrentChanged(object sender, EventArgs e)
        {
            if(ItemsCurrentChanged!= null)
            {
                ItemsCurrentChanged(sender, e);
            }
        }

        /// <summary>
        /// Defaults to ProductListView.Default. Each change calls OnViewChanged, which adjusts the
        /// columns for the new view.
        /// </summary>
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(
            "View", typeof(ProductListView), typeof(ProductList), new UIPropertyMetadata(ProductListView.Default, new PropertyChangedCallback(OnViewChanged)));

        /// <summary>
        /// The getter returns an array built from the current selection. The setter replaces the
        /// whole selection by clearing it first, and a null value leaves nothing selected, the same
        /// as SetSelectedItems.
        /// </summary>
        public AliProductItem[] SelectedItems
        {
            get
            {
                return listView.GetSelectedItems<AliProductItem>();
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
        /// The copy and open handlers below check this first and do nothing on an empty selection.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.listView.SelectedItems.Count > 0;
            }
        }

        public ProductListView View
        {
            get { return (ProductListView)this.GetValue(ViewProperty); }
            set { this.SetValue(ViewProperty, value); }
        }

        private static void OnViewChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ProductList productList = sender as ProductList;
            if (productList != null)
            {
                // Passing false keeps a saved custom layout in place; only a default layout is
                // rebuilt, so it picks up the column that belongs to the new View.
                productList.UpdateVeiwColumns(false);
            }
        }

        /// <summary>
        /// Written only by listView_SelectionChanged: the item's ID when one item is selected and
        /// -1 when several are. The change callback runs only when the value actually differs, so
        /// moving from one multi-selection to another raises SelectedLocalIdChanged once.
        /// </summary>
        public static readonly DependencyProperty SelectedLocalIdProperty = DependencyProperty.Register(
            "SelectedLocalId", typeof(int), typeof(ProductList), new UIPropertyMetadata(0, new PropertyChangedCallback(OnSelectedLocalIdChanged)));
        public int SelectedLocalId
        {
            get { return (int)this.GetValue(SelectedLocalIdProperty); }
            private set { this.SetValue(SelectedLocalIdProperty, value); }
        }

        private static void OnSelectedLocalIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ProductList product = d as ProductList;
            // The control itself is passed as the sender of SelectedLocalIdChanged.
            if (product.SelectedLocalIdChanged != null)
            {
                product.SelectedLocalIdChanged(product, EventArgs.Empty);
            }
        }
        public event EventHandler SelectedLocalIdChanged;
        /// <summary>
        /// Raised by listView_SelectionChanged with a null sender when the selection becomes empty
        /// while SelectedLocalId is still positive.
        /// </summary>
        public event EventHandler prductsss;

       

        /// <summary>
        /// No change callback is registered, so the code in this class does not react when the
        /// source is replaced.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
          "ItemsSource", typeof(IEnumerable<AliProductItem>), typeof(ProductList), new UIPropertyMetadata(null));
        /// <summary>
        /// 获取或设置产品项的数据源
        /// </summary>
        public IEnumerable<AliProductItem> ItemsSource
        {
            get { return (IEnumerable<AliProductItem>)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }
        /// <summary>
        /// 当客户双击产品项时引发
        /// </summary>
        public event EventHandler<MouseButtonEventArgs> ItemDoubleClick;
        private void Item_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only left-button double-clicks count. The loop walks up from OriginalSource toward
            // e.Source, the element that handled the event. If it meets a CheckBox it returns
            // without raising ItemDoubleClick, so toggling a row's check box does not also open
            // the item.
            if (e.ChangedButton == MouseButton.Left && ItemDoubleClick != null)
            {
                DependencyObject obj = e.OriginalSource as DependencyObject;
                // If the walk reaches null before it reaches Source, the loop ends and the event
                // is still raised.
                while (obj != null && obj != e.Source)
                {
                    if (obj is CheckBox)
                    {
                        return;
                    }
                    else if (obj is FrameworkContentElement)
                    {
                        // Content elements such as Run or Hyperlink are not Visuals, so
                        // VisualTreeHelper cannot give their parent; their logical Parent is
                        // followed instead.
                        obj = ((FrameworkContentElement)obj).Parent;
                    }
                    else
                    {
                        obj = VisualTreeHelper.GetParent(obj);
                    }
                }
                ItemDoubleClick(sender, e);
            }
        }

        /// <summary>
        /// Stored only, with no change callback.
        /// </summary>
        public static readonly DependencyProperty CurrentShopProperty = DependencyProperty.Register(
            "CurrentShop", typeof(JSON.GTA.Entity.OnlineShop), typeof(ProductList), new PropertyMetadata(null));
        public JSON.GTA.Entity.OnlineShop CurrentShop
        {
            get { return (JSON.GTA.Entity.OnlineShop)this.GetValue(CurrentShopProperty); }
            set { this.SetValue(CurrentShopProperty, value); }
        }
        public ListView ListView
        {
            get { return listView; }
        }
        public void SetSelectedItems(IEnumerable<AliProductItem> items)
        {
            listView.SelectedItems.Clear();
            if (items != null)
            {
                foreach (var item in items)
                {
                    listView.SelectedItems.Add(item);
                }
            }
        }

        private void Copy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only when the parameter's text is non-empty. Copy_Executed
            // depends on this when it calls e.Parameter.ToString() without a check.
            e.CanExecute = e.Parameter != null && !String.IsNullOrEmpty(e.Parameter.ToString());
        }

        private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The message shown follows the Boolean returned by ClipboardUtility.SetText.
            if (ClipboardUtility.SetText(e.Parameter.ToString()))
            {
                MessageBoxHelper.ShowMessage(lang.CopySucceedMessage);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.CopyFailMessage);
            }
        }
        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so both unchecked (false) and indeterminate (null)
            // lead to UnselectAll.
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }
        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selection count is mapped to SelectedLocalId. Example: selecting an item with ID
            // 7 gives 7, and adding a second item gives -1. Clearing after that raises nothing,
            // because -1 is not positive. Selecting 7 and then clearing raises prductsss, and
            // SelectedLocalId stays 7.
            if (this.listView.SelectedItems.Count == 1)
            {
                if (this.listView.SelectedItem is AliProductItem)
                {
                    var p = this.listView.SelectedItem as AliProductItem;
                    this.SelectedLocalId = p.ID;
                }
            }
            else if (this.listView.SelectedItems.Count > 1)
            {
                this.SelectedLocalId = -1;
            }
            else if (this.listView.SelectedItems.Count == 0)
            {
                if (SelectedLocalId > 0)
                {
                    prductsss(null, EventArgs.Empty);
                }
            }
        }

        #region Listview 相关
        public event EventHandler<FilterEventArgs> Filter
        {
            add
            {
                // Subscriptions go straight to the inner list's Filter event, so Refresh below
                // applies them again.
                this.listView.Filter += value;
            }
            remove
            {
                this.listView.Filter -= value;
            }
        }
        public void Refresh()
        {
            this.listView.Refresh();
        }
        #endregion
        public void ReplaceSelectedItems(AliProductItem oldValue, AliProductItem newValue)
        {
            // The swap happens only when oldValue is selected, so a replaced item instance stays
            // selected under its new object. If oldValue was not selected, newValue is not
            // selected either.
            if (this.listView.SelectedItems.Contains(oldValue))
            {
                this.listView.SelectedItems.Remove(oldValue);
                this.listView.SelectedItems.Add(newValue);
            }
        }
        #region 可用方法
        public AliProductItem[] GetSelectedItems()
        {
            return this.listView.GetSelectedItems<AliProductItem>();
        }

        /// <summary>
        /// Guard helper for callers: on an empty selection it tells the user and returns false.
        /// </summary>
        public bool CheckIsSelected()
        {
            if (this.listView.SelectedItems.Count > 0)
            {
                return true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectProductMessage);
                return false;
            }
        }

        #endregion
        private void Setting_Click(object sender, RoutedEventArgs e)
        {
            // The dialog is seeded with the column configs built for this control and the columns
            // currently displayed. On OK the layout is saved and the columns are rebuilt with
            // isRefresh true, so the new layout applies at once. Cancel changes nothing.
            var window = new GridViewConfig(new System.Collections.ObjectModel.ObservableCollection<GridViewColumnConfig>(GridViewColumnConfig.Create(this, GetDisplayColumns())));
            // Setting Owner ties the dialog to the window that contains this control.
            window.Owner = System.Windows.Window.GetWindow(this);
            if (window.ShowDialog() == true)
            {
                GridViewColumnConfig.Save(GridViewConfigKey, window.DisplayColumns);
                UpdateVeiwColumns(true);
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The Hyperlink's Tag carries the row's AliProductItem, and the page opened is built
            // from its ProductId. Any other sender or Tag does nothing.
            AliProductItem productItem = (sender as Hyperlink)?.Tag as AliProductItem;

            if (productItem != null)
                WebUtility.OpenUrl($"http://www.aliexpress.com/item//{productItem.ProductId}.html");
        }
        /// <summary>
        /// 更新产品数据的显示列
        /// </summary>
        private void UpdateVeiwColumns(bool isRefresh)
        {
            // ErrorMessageColumn is taken out first and placed at index 4 only for PublicFail.
            // GetDisplayColumns never takes this column from saved config, so when the rebuild
            // below is skipped, this insertion is the only way it enters a custom layout.
            this.gridView.Columns.Remove(this.ErrorMessageColumn);

            if (this.View == ProductListView.PublicFail)
            {
                this.gridView.Columns.Insert(4, this.ErrorMessageColumn);
            }

            // The flag read here comes from the previous GetDisplayColumns call. A rebuild clears
            // every column, including the one just inserted; the default list then adds
            // ErrorMessageColumn itself for PublicFail.
            if (isRefresh || !_isCustomDislpayColumn)
            {
                this.gridView.Columns.Clear();
                this.gridView.Columns.Add(this.SelectColumn);
                foreach (var column in this.GetDisplayColumns())
                {
                    this.gridView.Columns.Add(column);
                }
            }
        }
        public List<MultiFonctionGridViewColumn> GetDisplayColumns()
        {
            // Saved columns come back in their saved order, each found by name through FindName. A
            // name that does not resolve to a MultiFonctionGridViewColumn is skipped.
            var columns = new List<MultiFonctionGridViewColumn>();
            var configs = GridViewColumnConfig.Read(GridViewConfigKey);
            if (configs != null && configs.Length > 0)
            {
                foreach (var config in configs)
                {
                    // ErrorMessageColumn is left out of the saved layout, because
                    // UpdateVeiwColumns places it according to View.
                    if (config.Name.Equals("ErrorMessageColumn") == false)
                    {
                        var column = this.FindName(config.Name) as MultiFonctionGridViewColumn;
                        if (column != null)
                        {
                            // A width of zero or less becomes 50; for example, saved 0 gives 50
                            // and saved 120 stays 120.
                            column.Width = config.Width <= 0d ? 50d : config.Width;
                            // FilterRange is copied only when the config marks it as set, so
                            // otherwise the column keeps its existing range.
                            if (config.IsFilterRange) { column.FilterRange = config.FilterRange; }
                            columns.Add(column);
                        }
                    }
                }
                // This is set whenever any config exists, even if every entry was skipped; the
                // check below resets it in that case.
                _isCustomDislpayColumn = true;
            }
            // Default layout. The third column depends on View: Offline adds OfflineReasonColumn,
            // PublicFail adds ErrorMessageColumn, and other views add neither.
            if (columns.Count == 0)
            {
                _isCustomDislpayColumn = false;
                columns.Add(this.ImageColumn);
                columns.Add(this.SeqIdColumn);
                switch (this.View)
                {
                    case ProductListView.Offline:
                        columns.Add(this.OfflineReasonColumn);
                        break;
                    case ProductListView.PublicFail:
                        columns.Add(this.ErrorMessageColumn);
                        break;
                }
                columns.Add(this.MarksColumn);
                columns.Add(this.SubjectColumn);
                columns.Add(this.BrandColumn);
                columns.Add(this.ProductPlaceName);
                columns.Add(this.CategoryColumn);
                columns.Add(this.GroupIdsColumn);
                columns.Add(this.PriceColumn);
                columns.Add(this.IpmSkuStockColmun);

                columns.Add(this.OnlineStateColumn);
                columns.Add(this.LocalStateColumn);
                columns.Add(this.FreightTemplateIdColumn);
                columns.Add(this.SourceColumn);
                columns.Add(this.UpdateTimeColumn);
                columns.Add(this.WsOfflineDateColumn);
                columns.Add(this.SkuCodeColumn);
                columns.Add(this.IsQuoteColumn);
                columns.Add(this.QuoteCountryColumn);
                columns.Add(this.ActivitysColumn);
                columns.Add(this.SizeChartIdColumn);
                columns.Add(this.MarketImageInfosColumn);
                columns.Add(this.DetailSourcesColumn);
                columns.Add(this.MsrEuNameColumn);
                columns.Add(this.IsVideoColumn);
            }
            return columns;
        }
        #region
        private void CopySkuCode_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                var list = new List<string>();
                // One SKU code per line, in selection order.
                list.AddRange(this.SelectedItems.Select(p => p.SkuCode));
                ClipboardUtility.SetText(System.String.Join(Environment.NewLine, list));
            }
        }

        private void CopyProductId_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                var list = new List<long>();
                // ProductId.Value is read for every selected item, so each one is expected to
                // carry a product id.
                list.AddRange(this.SelectedItems.Select(p => p.ProductId.Value));
                ClipboardUtility.SetText(System.String.Join(Environment.NewLine, list));
            }
        }

        private void CopyDiagnosis_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                var builder = new StringBuilder();
                var list = new List<string>();
                // The builder is cleared for each item. Items without Diagnosis, or with no
                // positive count and no error details, add nothing. Each count line ends in "\n",
                // so the blocks in the joined text are separated by "\n" followed by
                // Environment.NewLine.
                foreach (var v in listView.GetSelectedItems<AliProductItem>())
                {
                    if (v.Diagnosis != null)
                    {
                        builder.Clear();
                        if (v.Diagnosis.ImagesNumber > 0)
                            builder.AppendFormat("主图质量不佳{0}\n", v.Diagnosis.ImagesNumber);
                        if (v.Diagnosis.ReqNumber > 0)
                            builder.AppendFormat("必填属性缺失{0}\n", v.Diagnosis.ReqNumber);
                        if (v.Diagnosis.KeyNumber > 0)
                            builder.AppendFormat("关键属性缺失{0}\n", v.Diagnosis.KeyNumber);
                        if (v.Diagnosis.AttrGeneralNumber > 0)
                            builder.AppendFormat("普通属性缺失{0}\n", v.Diagnosis.AttrGeneralNumber);
                        if (v.Diagnosis.AttrImagesNumber > 0)
                            builder.AppendFormat("属性图质量不佳{0}\n", v.Diagnosis.AttrImagesNumber);
                        if (!String.IsNullOrWhiteSpace(v.Diagnosis.ErrorDetails))
                            builder.AppendFormat("中文图片:{0}", v.Diagnosis.ErrorDetails);
                        if(!String.IsNullOrWhiteSpace(builder.ToString()))
                        {
                            list.Add(builder.ToString());
                        }
                    }
                }
                ClipboardUtility.SetText(String.Join(Environment.NewLine, list));
            }
        }

        private void CopyCauseofFailure_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                var list = new List<string>();
                // Error messages are copied one per line, in selection order.
                list.AddRange(this.SelectedItems.Select(p => p.ErrorMessage));
                ClipboardUtility.SetText(System.String.Join(Environment.NewLine, list));
            }
        }

        private void CopyProductSource_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                List<string> list = new List<string>();
                // All items' sources are flattened into one list of Title:Uri lines. Items with a
                // null SourceList add nothing.
                foreach (var item in this.ListView.GetSelectedItems<AliProductItem>())
                {
                    if (item.SourceList != null)
                    {
                        for (int i = 0; i < item.SourceList.Length; i++)
                        {
                            list.Add(item.SourceList[i].Title + ":" + item.SourceList[i].Uri);
                        }
                    }
                }
                ClipboardUtility.SetText(String.Join(Environment.NewLine, list));
            }
        }

        private void CopyTitle_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                var list = new List<string>();
                // Subjects are copied one per line.
                list.AddRange(this.SelectedItems.Select(p => p.Subject));
                ClipboardUtility.SetText(System.String.Join(Environment.NewLine, list));
            }
        }

        private void TheFrontDetails_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                // Only the first selected item is used, even when several are selected. Its
                // ProductId goes into WebUtility.GetHref with the ProductFront format, and the
                // page opens only if a non-null address comes back.
                var p = listView.GetSelectedItems<AliProductItem>();
                string str = WebUtility.GetHref(HrefFormats.ProductFront, p[0].ProductId.ToString());
                if (str != null)
                {
                    WebUtility.OpenUrl(str);
                }
            }
        }
        private void TheFrontDetailsPhone_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                var p = listView.GetSelectedItems<AliProductItem>();
                // The mobile page address is formatted from the first selected item's ProductId.
                string str = String.Format("http://m.aliexpress.com/item/info/{0}.html", p[0].ProductId);
                if (str != null)
                {
                    WebUtility.OpenUrl(str);
                }
            }
        }

        private void ProductBackgroundDetails_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                var p = listView.GetSelectedItems<AliProductItem>();
                // Same pattern as TheFrontDetails_Click, but with the ProductDeta format.
                string str = WebUtility.GetHref(HrefFormats.ProductDeta, p[0].ProductId.ToString());
                if (str != null)
                {
                    WebUtility.OpenUrl(str);
                }
            }
        }
        private void ProductBackgroundEditor_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                var p = listView.GetSelectedItems<AliProductItem>();
                // Same pattern again, with the ProductEdit format.
                string str = WebUtility.GetHref(HrefFormats.ProductEdit, p[0].ProductId.ToString());
                if (str != null)
                {
                    WebUtility.OpenUrl(str);
                }
            }
        }
        private void InvertSelection_Click(object sender, RoutedEventArgs e)
        {
            // Each item's selection is flipped in turn. Example: with items A, B and C and only A
            // selected, B and C end up selected. Every change fires the selection handlers.
            foreach (var p in this.listView.Items)
            {
                if (this.listView.SelectedItems.Contains(p))
                {
                    this.listView.SelectedItems.Remove(p);
                }
                else
                {
                    this.listView.SelectedItems.Add(p);
                }
            }
        }
        private void CopyProductBackgroundEditor_Click(object sender, RoutedEventArgs e)
        {
            // There is no IsSelected check here. Each selected item's ProductFront address is
            // copied on its own line, and an empty selection joins to an empty string.
            var p = listView.GetSelectedItems<AliProductItem>();
            List<string> listurstr = new List<string>();
            foreach (var str in p)

            {
                listurstr.Add(WebUtility.GetHref(HrefFormats.ProductFront, str.ProductId.ToString()));
            }
            ClipboardUtility.SetText(System.String.Join(Environment.NewLine, listurstr));
        }

        /// <summary>
        /// 复制方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            // Copies the text of the clicked MenuItem's Tag.
            ClipboardUtility.SetText((sender as MenuItem).Tag.ToString());
        }

        public event EventHandler PublishPro;
        private void PublishPro_Click(object sender, RoutedEventArgs e)
        {
            // Passes the menu item click outward, with the menu item as sender.
            PublishPro(sender, e);
        }
        #endregion
        #region
        /// <summary>
        /// Rebuilds the event as a left-button MouseButtonEventArgs, reusing its device, timestamp
        /// and stylus, and hands it to the PopupContentControl's SelectPreviewMouseDown.
        /// </summary>
        private void ProductItem_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            (sender as PopupContentControl).SelectPreviewMouseDown(new MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left, e.StylusDevice));
        }
        private void PopupContentControl_MouseLeave(object sender, MouseEventArgs e)
            {
            // On mouse leave, GetChildObjects searches the control's visual tree for Popups, and
            // the first one is closed when IsEmptyAndGreaterThanZero returns true for that list.
            PopupContentControl popupContent = sender as PopupContentControl;
            var poppList = GetChildObjects<System.Windows.Controls.Primitives.Popup>(popupContent, "");
            if (poppList.IsEmptyAndGreaterThanZero())
            {
                poppList.FirstOrDefault().IsOpen = false;
            }
        }
        #endregion
        #region 复制
        private void CopySerialNumber_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                // Copies the selected items' local IDs, one per line.
                var list = new List<int>();
                list.AddRange(this.SelectedItems.Select(p => p.ID));
                ClipboardUtility.SetText(System.String.Join(Environment.NewLine, list));
            }
        }
        #endregion
    }
}
