/*
 * Lets the user pick a size chart template for a shop and category, and keeps the selection in
 * step with the bindable SizeChartId. When either the shop or the category changes, the list is
 * loaded from a per-shop, per-category JSON cache file. If a refresh is requested or the file is
 * more than 20 days old, it is fetched through the product service instead and then written back
 * to that file. The loaded list starts with a placeholder whose id is 0; selecting an item writes
 * its id to SizeChartId, and a change of SizeChartId re-selects the matching item.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Controls
{
    // ProductSizeChartControl.xaml 的交互逻辑
    public partial class ProductSizeChartControl : UserControl
    {

        public ProductSizeChartControl()
        {
            InitializeComponent();
        }


        public static readonly DependencyProperty SizeChartIdProperty = DependencyProperty.Register("SizeChartId", typeof(long), typeof(ProductSizeChartControl), new PropertyMetadata(0L, OnSizeChartIdChanged));
        public long SizeChartId
        {
            get { return (long)GetValue(SizeChartIdProperty); }
            set { SetValue(SizeChartIdProperty, value); }
        }
        /// <summary>
        /// Only re-selects within the list already loaded; it does not reload it.
        /// </summary>
        private static void OnSizeChartIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = (ProductSizeChartControl)d;
            ctrl.BindSizeChartId();
        }

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ProductSizeChartControl), new PropertyMetadata("尺码表："));
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }


        /// <summary>
        /// Changing the shop or the category reloads the list from cache or server.
        /// </summary>
        public static readonly DependencyProperty CurrentShopProperty = DependencyProperty.Register("CurrentShop", typeof(OnlineShop), typeof(ProductSizeChartControl), new PropertyMetadata(null, OnCurrentShopChanged));
        public OnlineShop CurrentShop
        {
            get { return (OnlineShop)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }
        private static void OnCurrentShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProductSizeChartControl)d).GetSizeChartList(false);
        }

        public static readonly DependencyProperty CategoryIdProperty = DependencyProperty.Register("CategoryId", typeof(long), typeof(ProductSizeChartControl), new PropertyMetadata(0L, OnCategoryIdChanged));
        public long CategoryId
        {
            get { return (long)GetValue(CategoryIdProperty); }
            set { SetValue(CategoryIdProperty, value); }
        }
        private static void OnCategoryIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProductSizeChartControl)d).GetSizeChartList(false);
        }

        private void GetSizeChartList(bool isRefresh)
        {
            // Stays disabled when there is no shop, the category is not positive, or a fetch is
            // pending or has failed.
            comboBox.IsEnabled = false;
            var shop = this.CurrentShop;
            if (shop != null)
            {
                long categoryId = this.CategoryId;
                if (categoryId > 0)
                {
                    var dataPath = ProductSizeChart.GetDataPath(shop, categoryId.ToString());
                    var dataFile = new FileInfo(dataPath);
                    // FileInfo for a missing file reports a LastWriteTime far in the past, so a
                    // missing cache also triggers a fetch.
                    if (isRefresh || (DateTime.Now - dataFile.LastWriteTime).TotalDays > 20)
                    {
                        refreshButton.IsRefreshing = true;
                        // The category id is passed as the callback tag so a result can be matched
                        // to the category it was fetched for.
                        ThreadProxy.Execute<long, ProductSizeChart[]>(BLL.Product.EnsureInstance(shop, false).GetSizeChartList, categoryId, GetSizeChartListCallback, categoryId);
                    }
                    else
                    {
                        try
                        {
                            comboBox.ItemsSource = ProductSizeChart.GetDatas(dataPath,SizeChartId);
                            BindSizeChartId();
                            comboBox.IsEnabled = true;
                        }
                        catch
                        {
                            // Any failure reading or parsing the cache falls back to a forced
                            // fetch.
                            GetSizeChartList(true);
                        }
                    }
                }
            }
        }
        private void GetSizeChartListCallback(ThreadProxyCallbackResult result)
        {
            // Results for a category that is no longer current are dropped, and their refresh
            // indicator is left to the current request.
            if (result != null && (long)result.Tag == this.CategoryId)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    // The list is cleared and the combo box is left disabled.
                    comboBox.ItemsSource = null;
                }
                else
                {
                    var datas = (ProductSizeChart[])result.Result;
                    var defaultValue=new List<ProductSizeChart>();
                    defaultValue.Add(new ProductSizeChart() {SizeChartId=0,Name="选择尺寸模板"});
                    if (datas!=null && datas.Length>0)
                    {
                      defaultValue.AddRange(datas);
                    }
                    // Keeps a chart id that the fetched list lacks. Example: SizeChartId 123 with
                    // fetched ids 5 and 7 gives [placeholder 0, 5, 7, custom 123], and 123 is then
                    // selected at index 3.
                    if (datas.IndexOf(item => item.SizeChartId == this.SizeChartId) == -1 && SizeChartId > 0)
                    {
                        defaultValue.Add(new ProductSizeChart() { Name = "自定义尺码表(" + this.SizeChartId + ")", SizeChartId = this.SizeChartId });
                    }
                    // The cache written here includes the placeholder and any custom entry, so
                    // later cache loads return the same shape.
                    File.WriteAllText(ProductSizeChart.GetDataPath(CurrentShop,CategoryId.ToString()),JsonConvert.SerializeObject(defaultValue));
                    comboBox.ItemsSource = defaultValue;
                    BindSizeChartId();
                    comboBox.IsEnabled = true;
                }
                refreshButton.IsRefreshing = false;
            }
        }
        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(JSON.GTA.Entity.GtaFunctions.AliProductSizeChartRefresh);
            GetSizeChartList(true);
        }
        private void comboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var item = this.comboBox.SelectedItem as ProductSizeChart;
            if (item != null)
            {
                // This reruns BindSizeChartId, which selects the same item again, so there is no
                // further change.
                this.SetCurrentValue(SizeChartIdProperty, item.SizeChartId);
            }
        }
        private void BindSizeChartId()
        {
            // Does nothing unless ItemsSource is a List<ProductSizeChart>.
            var datas = this.comboBox.ItemsSource as List<ProductSizeChart>;
            if (datas != null)
            {
                var sizeChartId = this.SizeChartId;
                int dataItemIndex = datas.IndexOf(item=>item.SizeChartId==sizeChartId);
                // An id not in the list falls back to the placeholder at index 0.
                if (dataItemIndex == -1)
                    dataItemIndex = 0;
                this.comboBox.SelectedIndex = dataItemIndex;
            }
        }
    }
}
