/*
 * A user control that shows and edits the seller remark of an AliOrder. Setting Order starts a
 * background query for the remark. If the control is hidden at that moment, IsHasRefreshDatas
 * defers the query until the control becomes visible. When the remark box loses focus, its text is
 * uploaded if it differs from the order's Memo. Both the query and the upload choose an MSOrderBLL
 * instance from the shop mode setting: a null shop in Muilt mode, and the order's own shop in any
 * other mode.
 */
namespace JSON.GTA.Ali.CustomControls
{
    using JSON.GTA.Ali.BLL;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// OrderSellerRemark.xaml 的交互逻辑
    /// </summary>
    public partial class OrderSellerRemark : UserControl
    {
        #region 属性
        /// <summary>
        /// True while a remark query is still owed because the control was hidden when it was
        /// requested.
        /// </summary>
        bool IsHasRefreshDatas = false;
        /// <summary>
        /// 当前订单
        /// </summary>
        AliOrder _aliOrder;

        /// <summary>
        /// 订单
        /// </summary>
        public AliOrder Order
        {
            get { return (AliOrder)GetValue(OrderProperty); }
            set { SetValue(OrderProperty, value); }
        }

        public static readonly DependencyProperty OrderProperty =
            DependencyProperty.Register("Order", typeof(AliOrder), typeof(OrderSellerRemark), new PropertyMetadata(OnOrderChanged));

        /// <summary>
        /// Static property-changed callback that forwards to the instance method below.
        /// </summary>
        private static void OnOrderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as OrderSellerRemark).OnOrderChanged(e.OldValue, e.NewValue);
        }

        private void OnOrderChanged(object oldVaue, object newValue)
        {
            // Cached for the worker lambdas. It is null when Order is cleared or is not an
            // AliOrder, and QueryRemark then skips the query.
            _aliOrder = newValue as AliOrder;
            QueryRemark();
        }
        #endregion

        public OrderSellerRemark()
            : base()
        {
            InitializeComponent();
            this.IsVisibleChanged += OrderSellerRemark_IsVisibleChanged;
        }

        /// <summary>
        /// Runs a deferred query only on the change to visible, and only if one was skipped while
        /// the control was hidden.
        /// </summary>
        void OrderSellerRemark_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                if (IsHasRefreshDatas)
                {
                    QueryRemark();
                }
            }
        }

        /// <summary>
        /// Fetches the remark now when the control is visible, otherwise only records that a fetch
        /// is pending.
        /// </summary>
        void QueryRemark()
        {
            if (this.IsVisible == false)
            {
                IsHasRefreshDatas = true;
                return;
            }
            // The flag is cleared before the query, so a later visibility change does not repeat
            // it.
            IsHasRefreshDatas = false;
            if (_aliOrder != null)
            {
                progressbar.IsShow = true;
                ThreadProxy.Execute(() =>
                {
                    if (GTASetting.Current.AliShopModelValue == AliShopModelType.Single)
                    {
                        MSOrderBLL.CreateInstance(_aliOrder.CurrentShop).QueryOrderRemark(_aliOrder);
                        return;
                    }
                    if (GTASetting.Current.AliShopModelValue == AliShopModelType.Muilt)
                    {
                        MSOrderBLL.CreateInstance((OnlineShop)null).QueryOrderRemark(_aliOrder);
                        return;
                    }
                    // Any mode other than Single or Muilt falls back to the order's own shop, the
                    // same as Single.
                    MSOrderBLL.CreateInstance(_aliOrder.CurrentShop).QueryOrderRemark(_aliOrder);
                },
                          result =>
                          {
                              // The progress bar is hidden before errors are shown, so it never
                              // stays up after a failure.
                              progressbar.IsShow = false;
                              if (result.HasError)
                                  MessageBoxHelper.ShowMessage(result.Error);
                          });
            }
        }

        private void txtOrderRemark_LostFocus(object sender, RoutedEventArgs e)
        {
            // The text is read on the UI thread and captured by the worker lambda. The
            // null-conditional yields null if the text box is absent.
            var remark = txtOrderRemark?.Text;
            // An unchanged remark is not uploaded, so moving focus through the box without editing
            // sends nothing.
            if (_aliOrder != null && remark != _aliOrder.Memo)
            {
                progressbar.IsShow = true;
                ThreadProxy.Execute(() =>
                {
                    if (GTASetting.Current.AliShopModelValue == AliShopModelType.Single)
                    {
                        MSOrderBLL.CreateInstance(_aliOrder.CurrentShop).SetOrderRemark(remark, _aliOrder);
                        return;
                    }
                    if (GTASetting.Current.AliShopModelValue == AliShopModelType.Muilt)
                    {
                        MSOrderBLL.CreateInstance((OnlineShop)null).SetOrderRemark(remark, _aliOrder);
                        return;
                    }
                    MSOrderBLL.CreateInstance(_aliOrder.CurrentShop).SetOrderRemark(remark, _aliOrder);
                }
                , result =>
                {
                    progressbar.IsShow = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error);
                        return;
                    }
                    // Shown only after an upload that finished without error.
                    MessageBoxHelper.ShowMessage("后台备注上传成功");
                });
            }
        }
    }
}
