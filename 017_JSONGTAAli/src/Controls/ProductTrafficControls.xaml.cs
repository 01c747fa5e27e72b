/*
 * Shows daily traffic figures for the bound product. Setting Value to an AliProduct starts a
 * query. If the control is hidden at that moment, a pending flag is set and the query runs the
 * next time it becomes visible. The query fetches the figures through ThreadProxy and stores them
 * on the product and on the matching summary product. It then saves that entry, hides the progress
 * bar and shows any error.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.BasicLibrary;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 产品流量数据展示控件
    /// </summary>
    public partial class ProductTrafficControls : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// 当前产品
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(ProductTrafficControls), new PropertyMetadata(default(object), OnValueChanged));

        /// <summary>
        /// 当前在线商铺
        /// </summary>
        public static readonly DependencyProperty CurrentShopProperty =
            DependencyProperty.Register("CurrentShop", typeof(OnlineShop), typeof(ProductTrafficControls), new PropertyMetadata(default(OnlineShop)));


        /// <summary>
        /// 控件重绘
        /// </summary>
        private bool IsHasRefreshDatas = false;

        /// <summary>
        /// 当前产品
        /// </summary>
        private AliProduct _product;
        /// <summary>
        /// 数据控件
        /// </summary>
        public ProductTrafficControls()
        {
            this.InitializeComponent();
            // Visibility changes are watched so that a query deferred while hidden can run later.
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(this.MessageList_IsVisibleChanged);
        }


        /// <summary>
        /// 数据消息展示控件
        /// </summary>
        private void MessageList_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //判断控件是否可见
            if (this.IsVisible && this.IsHasRefreshDatas == true)
            {
                // Runs only when a query was deferred, so simply showing the control again does
                // not refetch.
                QueryTrafficStatistics();
            }
        }


        /// <summary>
        /// 根据产品ID查询产品流量信息
        /// </summary>
        private void QueryTrafficStatistics()
        {
            if (this.IsVisible)
            {
                // Clearing the pending flag first means a later visibility change won't repeat
                // this query.
                this.IsHasRefreshDatas = false;
                //记录功能
                FunctionRecord.Current.Record(GtaFunctions.QueryTrafficStat, null);
                this.progressBar.IsShowProgress = true;
                // Uses whatever CurrentShop holds when the query starts, so a shop set after Value
                // is not used for that query.
                BLL.Product productBll = BLL.Product.EnsureInstance(this.CurrentShop);
                // Products without a ProductId are not queried.
                if (_product.ProductId.HasValue)
                {
                    // The first delegate fetches and saves the figures. The second takes the
                    // outcome, hides the progress bar and reports any error message.
                    ThreadProxy.Execute(() =>
                    {

                        AliProEverydayBusinessInfo[] trafficData = productBll.GetTrafficByProductId(_product.ProductId.Value);
                        // A null result leaves the product's existing figures untouched.
                        if (trafficData != null)
                        {
                            this._product.ProductBusinessInfo = trafficData;
                            // The summary entry with the same ID gets the same figures, and it is
                            // the object passed to SaveProductBusinessInfo.
                            var addItems = productBll.SummaryProducts.FirstOrDefaultForThread(item => item.ID == this._product.ID);
                            addItems.ProductBusinessInfo = this._product.ProductBusinessInfo;
                            productBll.SaveProductBusinessInfo(addItems);
                        }
                    }, result =>
                       {
                           this.progressBar.IsShowProgress = false;
                           if(result.HasError)
                           {
                               UserInterfaceFactory.Message.ShowMessage(result.Error.Message);
                           }                           
                       }, null);
                }
            }
            else
            {
                // The control is hidden, so the request is remembered instead of querying now.
                this.IsHasRefreshDatas = true;
            }
        }


        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }


        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProductTrafficControls).OnValueChanged(e.OldValue, e.NewValue);
        }


        private void OnValueChanged(object oldValue, object newValue)
        {
            // A value that is not an AliProduct sets _product to null and starts no query.
            this._product = newValue as AliProduct;
            if (this._product != null)
            {
                QueryTrafficStatistics();
            }
        }

        public OnlineShop CurrentShop
        {
            get { return (OnlineShop)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }

        /// <summary>
        /// 默认异步结果
        /// </summary>
        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            if (!result.HasError)
            {
                this.progressBar.IsShow = false;
            }
        }
    }
}
