/*
 * A WPF user control for one product attribute of a category. It loads the child attributes of a
 * chosen attribute value on demand. The chain of ids from the root to the value and the category
 * id go to a background call through ThreadProxy. The callback then stores the result on the value
 * and clears its loading flag. Nothing loads until CurrentShop and a positive CategoryId are set.
 */
using System.Windows;
using System.Windows.Controls;

using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductSingleAttributeControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProductSingleAttributeControl : UserControl, IProductAttributeControl
    {
        public static readonly DependencyProperty CurrentShopProperty =
            DependencyProperty.Register("CurrentShop", typeof(OnlineShop), typeof(ProductSingleAttributeControl), new PropertyMetadata(null));
        public static readonly DependencyProperty CategoryIdProperty =
            DependencyProperty.Register("CategoryId", typeof(long), typeof(ProductSingleAttributeControl), new PropertyMetadata(0L));

        public ProductSingleAttributeControl()
        {
            InitializeComponent();
        }

        public OnlineShop CurrentShop
        {
            get { return (OnlineShop)GetValue(CurrentShopProperty); }
            set { SetValue(CurrentShopProperty, value); }
        }

        /// <summary>
        /// 1688商品分类ID
        /// </summary>
        public long CategoryId
        {
            get { return (long)GetValue(CategoryIdProperty); }
            set { SetValue(CategoryIdProperty, value); }
        }

        /// <summary>
        /// Skips null values, values already loaded, and the case where the shop or category is
        /// missing; in that last case no loading flag is set.
        /// </summary>
        public void LoadChildAttributes(AliProductAttributeValue2 value)
        {
            if (value != null && !value.IsLoaded)
            {
                var categoryId = this.CategoryId;
                var onlineShop = this.CurrentShop;
                if (onlineShop != null && categoryId > 0)
                {
                    // The flag is set before the background call starts and is cleared only in the
                    // callback, whether the call succeeds or fails.
                    value.IsAttributesLoading = true;
                    // The path is computed on the calling thread and passed in as an argument
                    // along with categoryId.
                    var pathIdList = value.GetPathList();
                    // The value is passed as the tag so that the callback can find the item the
                    // result belongs to.
                    ThreadProxy.Execute(
                        (categoryId_, pathIdList_) => ProductCategory2BLL.CreateInstance(onlineShop).GetProductAttributes(categoryId_, pathIdList_),
                        categoryId,
                        pathIdList,
                        LoadChildAttributesCallback,
                        value);
                }
            }
        }

        private void LoadChildAttributesCallback(ThreadProxyCallbackResult obj)
        {
            var value = (AliProductAttributeValue2)obj.Tag;
            if (obj.HasError)
            {
                // On error the message is shown and ChildAttributes is left as it was.
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // The result is expected to be an AliProductAttribute2 array; it is wrapped
                // read-only before being assigned.
                value.ChildAttributes = new System.Collections.ObjectModel.ReadOnlyCollection<AliProductAttribute2>((AliProductAttribute2[])obj.Result);
            }
            value.IsAttributesLoading = false;
        }
    }
}
