/*
 * Partial logic for the Product user control: it registers display, error-type and current-shop
 * dependency properties, and reports the outcome of an asynchronous product save. The save
 * callback and both locale filters read the shared _viewModel. The filters keep only detail
 * entries whose locale matches the view model's current LocaleType.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// Product.xaml 的交互逻辑
    /// </summary>
    public partial class Product : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Registered with a default of true.
        /// </summary>
        public static readonly DependencyProperty IsDisplayInfoProperty =
            DependencyProperty.Register("IsDisplayInfo", typeof(bool), typeof(Product),
                new PropertyMetadata(true));

        /// <summary>
        /// Registered under the name "productErrorType", with a default of ProductErrorType.None.
        /// </summary>
        public static readonly DependencyProperty productErrorTypeProperty =
            DependencyProperty.Register("productErrorType", typeof(ProductErrorType), typeof(Product),
                new PropertyMetadata(ProductErrorType.None));
        /// <summary>
        /// 当前选择的店铺
        /// </summary>
        public static readonly DependencyProperty CurrentShopProperty =
            DependencyProperty.Register("CurrentShop", typeof(OnlineShop), typeof(Product), new PropertyMetadata(null));


        #endregion

        #region 保存当前刊登商品的详细信息

        /// <summary>
        ///保存当前刊登商品的详细信息
        /// </summary>
        void OnSaveProductCompleted(ThreadProxyCallbackResult result)
        {
            // Cleared before the error check, so the progress indicator stops on both the failure
            // path and the success path.
            _viewModel.IsShowProgress = false;
            if (result.HasError)
            {

                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            bool bl = true;
            // A result that is not a bool becomes null, and null never equals true, so no success
            // message is shown for it.
            if ((result.Result as bool?) == bl)
            {
                MessageBoxHelper.ShowMessage("保存成功");
            }
        }
        #endregion

        #region MobileDetail语言过滤

        /// <summary>
        /// 详描语言过滤器
        /// </summary>
        private bool FilterMobileDetailLocale(DeTailLocale s)
        {
            // Requires _viewModel.Value to be set when the filter runs.
            return s.LocaleType == _viewModel.Value.LocaleType;
        }
        #endregion

        #region MobileStructuredDetail语言过滤

        /// <summary>
        /// 详描语言过滤器（新版）
        /// </summary> 
        private bool FilterMobileStructuredDetailLocale(DeTailLocale s)
        {
            return s.LocaleType == _viewModel.Value.LocaleType;
        }
        #endregion
    }
}
