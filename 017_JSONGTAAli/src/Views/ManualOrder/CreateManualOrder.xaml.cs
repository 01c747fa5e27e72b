/*
 * Code-behind for a dialog that builds one manual order. Products get into the order in three
 * ways: picked from a warehouse dialog, added as blank rows, or removed through a row's hyperlink.
 * Each change copies the current products into a list, edits the list, and assigns a new array
 * back to ViewModel.Order.OrderProducts. Save_Click checks the required fields and then checks the
 * order ID through the view model. On success it sets PayAmount and closes with DialogResult true,
 * so the caller can read the result from AliOrder. Keyboard and text handlers move focus to the
 * matching box in the next row and filter the HS code suggestions.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using JSON.GTA.Controls;

namespace JSON.GTA.Ali.Views.ManualOrder
{    
    public partial class CreateManualOrder : BaseWindow
    {
        /// <summary>
        /// Created once in the constructor and also used as DataContext, so bindings and every
        /// handler work on the same order.
        /// </summary>
        private CreateManualOrderViewModel ViewModel;
        public CreateManualOrder()
        {
            InitializeComponent();
            this.DataContext = ViewModel = new CreateManualOrderViewModel();
        }

        /// <summary>
        /// Adds one product for each item chosen in the WarehouseProduct dialog, but only when that
        /// dialog returns true.
        /// </summary>
        private void AddWarehouse_Click(object sender, RoutedEventArgs e)
        {
            Views.ManualOrder.WarehouseProduct product = new WarehouseProduct();
            if (product.ShowDialog() == true)
            {
                List<AliOrderProduct> orderProducts = GetOrderProducts();

                foreach (var item in product.Datas)
                {
                    orderProducts.Add(new AliOrderProduct(ViewModel.CurrentShop, ViewModel.Order, 0.0, 0.0, 1, string.Empty, false)
                    {
                        CHDeclareName = item.CHDeclareName,
                        ENDeclareName = item.ENDeclareName,
                        StoreCode = item.Sku,
                        Quantity = 1,
                        ProductImageUrl = item.ImageUrl,
                        ProductUnitPrice = item.UnitCost.ToDouble() ?? 0D,
                        DeclaredValue = item.DeclaredValue.ToDouble() ?? 0D,
                        DeclaredWeight=item.Weight.ToDouble() ?? 0D,
                        CustomsCode = item.CustomsCode
                    });
                }
                ViewModel.Order.OrderProducts = orderProducts.ToArray();
            }
        }

        public AliOrder AliOrder { get { return ViewModel.Order; } }

        /// <summary>
        /// Returns a new list each time, so callers must assign their edited list back to
        /// Order.OrderProducts for the change to reach the order.
        /// </summary>
        public List<AliOrderProduct> GetOrderProducts()
        {
            List<AliOrderProduct> orderProducts = new List<AliOrderProduct>();
            // When the helper check fails, the result is an empty list.
            if (ViewModel.Order.OrderProducts.IsEmptyAndGreaterThanZero())
            {
                orderProducts.AddRange(ViewModel.Order.OrderProducts);
            }
            return orderProducts;
        }

        /// <summary>
        /// Appends an empty product row for the user to fill in.
        /// </summary>
        private void AddCustom_Click(object sender, RoutedEventArgs e)
        {
            List<AliOrderProduct> orderProducts = GetOrderProducts();
            orderProducts.Add(new AliOrderProduct(ViewModel.CurrentShop, ViewModel.Order, 0.0, 0.0, 1, string.Empty, false));
            ViewModel.Order.OrderProducts = orderProducts.ToArray();
        }

        /// <summary>
        /// Collects every failed check before reporting anything. Product errors are checked per
        /// row, and Distinct merges repeats: two rows with no SKU produce the SKU message once.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            List<string> requireErrors = new List<string>();
            if (ViewModel.Order.OrderID <= 0)
            {
                requireErrors.Add("订单号不能为空");
            }

            if (string.IsNullOrWhiteSpace(ViewModel.Order.ContactName))
            {
                requireErrors.Add("收件人不能为空");
            }

            if (string.IsNullOrWhiteSpace(ViewModel.Order.CountryCode))
            {
                requireErrors.Add("国家不能为空");
            }

            if (string.IsNullOrWhiteSpace(ViewModel.Order.DetailAddress))
            {
                requireErrors.Add("地址不能为空");
            }

            if (string.IsNullOrWhiteSpace(ViewModel.Order.City))
            {
                requireErrors.Add("城市不能为空");
            }

            if (string.IsNullOrWhiteSpace(ViewModel.Order.Province))
            {
                requireErrors.Add("省/州不能为空");
            }

            if (string.IsNullOrWhiteSpace(ViewModel.Order.ZIP))
            {
                requireErrors.Add("邮编不能为空");
            }
            // Only one of Mobile and PhoneNumber has to be filled in.
            if (string.IsNullOrWhiteSpace(ViewModel.Order.Mobile) && string.IsNullOrWhiteSpace(ViewModel.Order.PhoneNumber))
            {
                requireErrors.Add("手机和电话不能同时为空");
            }

            if (ViewModel.Order.OrderProducts.IsEmptyAndGreaterThanZero())
            {
                foreach (AliOrderProduct orderProduct in ViewModel.Order.OrderProducts)
                {
                    if (string.IsNullOrWhiteSpace(orderProduct.StoreCode))
                    {
                        requireErrors.Add("产品SKU不能为空");
                    }

                    if (orderProduct.Quantity <= 0)
                    {
                        requireErrors.Add("产品数量不能为空");
                    }

                    if (orderProduct.ProductUnitPrice <= 0d)
                    {
                        requireErrors.Add("产品单价不能为空");
                    }

                    if (string.IsNullOrWhiteSpace(orderProduct.CHDeclareName))
                    {
                        requireErrors.Add("产品中文名称不能为空");
                    }

                    if (string.IsNullOrWhiteSpace(orderProduct.ENDeclareName))
                    {
                        requireErrors.Add("产品英文名称不能为空");
                    }

                    if (orderProduct.DeclaredValue <= 0)
                    {
                        requireErrors.Add("产品申报单价不能为空");
                    }

                    if (orderProduct.DeclaredWeight <= 0)
                    {
                        requireErrors.Add("产品申报重量不能为空");
                    }
                }
            }
            else
            {
                requireErrors.Add("订单产品不能为空");
            }

            // Messages are joined with CRLF into one box, and nothing further happens until they
            // are fixed.
            if (requireErrors.IsEmptyAndGreaterThanZero())
            {
                MessageBoxHelper.ShowMessage(string.Join("\r\n", requireErrors.Distinct()));
                return;
            }

            // An order date that was never set is filled with the current local time, marked as
            // Unspecified kind.
            if (ViewModel.Order.OrderBeginDate == DateTime.MinValue)
            {
                ViewModel.Order.OrderBeginDate = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);
            }            
            ViewModel.IsWaitting = true;
            ViewModel.WaittingMessage = "正在保存....";

            // Runs existOrderByOrderID with the order ID. A duplicate ID makes it throw, and the
            // callback then shows tag.Error's message instead of closing.
            ThreadProxy.Execute<long>(ViewModel.existOrderByOrderID, ViewModel.Order.OrderID, (ThreadProxyCallbackResult tag) =>
            {
                // The wait state is cleared first, so it is reset on both the error path and the
                // success path.
                ViewModel.IsWaitting = false;
                ViewModel.WaittingMessage = "";
                if (tag.HasError)
                {
                    MessageBoxHelper.ShowMessage(tag.Error.Message);
                    return;
                }

                MessageBoxHelper.ShowMessage("创建手工订单成功");
                // PayAmount is unit price times quantity summed over all products, plus Freight.
                // For example, products at 5.0×2 and 3.0×1 with freight 4 give 17.
                ViewModel.Order.PayAmount = ViewModel.Order.OrderProducts.Sum(o => (o.ProductUnitPrice * o.Quantity)) + ViewModel.Freight;
                DialogResult = true;
            }, null);
        }

        /// <summary>
        /// The Hyperlink's Tag holds the product of its row, which is removed from the copied list
        /// with List.Remove.
        /// </summary>
        private void remove_Click(object sender, RoutedEventArgs e)
        {
            AliOrderProduct ali = (sender as Hyperlink).Tag as AliOrderProduct;
            List<AliOrderProduct> orderProducts = GetOrderProducts();
            orderProducts.Remove(ali);
            ViewModel.Order.OrderProducts = orderProducts.ToArray();
        }

        /// <summary>
        /// The button's Tag holds a URL. A null or empty Tag does nothing; any other value is
        /// opened with WebUtility.OpenUrl.
        /// </summary>
        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            string tag = string.Empty;
            if (button.Tag == null)
            {
                return;
            }
            tag = button.Tag.ToString();
            if (tag != "")
            {
                WebUtility.OpenUrl(tag);
            }
        }

        /// <summary>
        /// Walks the visual tree depth-first, yielding each parent before its descendants. Results
        /// are produced lazily as the caller enumerates.
        /// </summary>
        public IEnumerable<T> FindChildren<T>(DependencyObject parent) where T : class
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; ++i)
            {
                DependencyObject currentChild = VisualTreeHelper.GetChild(parent, i);

                var target = currentChild as T;

                if (target != default(T))
                    yield return target;

                var children = FindChildren<T>(currentChild);

                foreach (T child in children)
                    yield return child;
            }
        }       

        /// <summary>
        /// On Enter, moves focus to the next TextBox that has the same Name as the sender, which is
        /// the same column in a later row.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                bool IsFind = false;
                //获取当前textb的Parent 
                var textb = sender as TextBox;

                // The row Grid sits two visual levels above the TextBox, or three when it is
                // wrapped in one more element.
                Grid parent = VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(textb)) as Grid;
                if (parent == null)
                {
                    parent = VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(textb))) as Grid;
                }

                // Searching from two levels above the row Grid covers the sibling rows as well as
                // the current one.
                var pparent = VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(parent));

                foreach (TextBox item in FindChildren<TextBox>(pparent))
                {
                    // IsFind turns on once the sender is passed. The first later box with the same
                    // name gets focus and its text is selected, and the flag is then cleared so
                    // only that one box is picked.
                    if (IsFind && item.Name == textb.Name)
                    {
                        item.Focus();
                        item.SelectionStart = item.Text.Length;
                        item.SelectAll();//全选
                        IsFind = false;
                    }
                    else if (item == textb)
                    {
                        IsFind = true;
                    }
                }
            }
        }

        /// <summary>
        /// The list's Tag holds the TextBox it belongs to. The chosen HS code's Value is written
        /// into that box.
        /// </summary>
        private void _mult_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var mult = sender as MultiFonctionListView;
            TextBox textB = mult.Tag as TextBox;
            var item = mult.SelectedItem as HsCodeCommonModel;
            if(item!=null)
            textB.Text = item.Value;
        }

        /// <summary>
        /// Filters the shared HS code list by Name or Value. Empty text matches every entry,
        /// because Contains("") is true.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textB = sender as TextBox;
            string SearchText = textB.Text;
           var newdata= OnlineHsCodeBLL.OnlineHsCodeData.Where(o => o.Name.Contains(SearchText) || o.Value.Contains(SearchText)).ToList();
            if (newdata.IsEmptyAndGreaterThanZero() && !string.IsNullOrWhiteSpace(SearchText))
            {
                // Either branch replaces HsCodeData with the filtered list, which raises
                // HsCodeData's change notification.
                ViewModel.HsCodeData = newdata;
            }
            else
            ViewModel.HsCodeData = newdata;
        }
    }
}
