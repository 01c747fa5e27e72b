/*
 * Edits the SKU prices of an AliProduct in place through its view model. Index 0 of the combo box
 * applies one Price to every SKU. Index 1 applies each value's Price for the selected attribute to
 * the SKUs carrying that value. Validation errors stop the save before anything changes.
 */
namespace JSON.GTA.Ali.Views
{
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.ControlLibrary;
    using System;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// AmendSpecificationPrice.xaml 的交互逻辑
    /// </summary>
    public partial class AmendSpecificationPrice : BaseWindow
    {
        AmendSpecificationPriceViewModels ViewModels;
        AliProduct Product;

        public AmendSpecificationPrice(AliProduct product)
        {
            InitializeComponent();
            this.Product = product;
            this.DataContext = ViewModels = new AmendSpecificationPriceViewModels(product);
            _Combobox.ItemsSource = new string[] { "全量修改", "按属性修改" };
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModels.SelectedIndex == 0)
            {
                if (!String.IsNullOrWhiteSpace(ViewModels.Error))
                {
                    MessageBoxHelper.ShowMessage(ViewModels.Error);
                    return;
                }

                foreach (var p in Product.SkuPriceList)
                {
                    p.SkuPrice = ViewModels.Price.ToDouble(p.SkuPrice);
                }
            }
            else if (ViewModels.SelectedIndex == 1)
            {
                var Values = ViewModels.SelectedData.AttributeValues.Where(o => !String.IsNullOrWhiteSpace(o.Error));
                if (Values.IsEmptyAndGreaterThanZero())
                {
                    MessageBoxHelper.ShowMessage(String.Join("\r\n", Values.Select(o => o.ToString() + ":" + o.Error)));
                    return;
                }

                foreach (var p in ViewModels.SelectedData.AttributeValues)
                {
                    // For example, with selected attribute Id 14 and value Id 29, only SKUs
                    // holding a property with AttrId 14 and AttrValueId 29 get this value's price.
                    var o1 = Product.SkuPriceList.Where(o => o.SkuPropertyList.FirstOrDefault(i => i.AttrId == ViewModels.SelectedData.AttributeName.Id && i.AttrValueId == p.AttributeValue.Id) != null);
                    if (o1.IsEmptyAndGreaterThanZero())
                    {
                        foreach (var item in o1)
                        {
                            item.SkuPrice = p.Price.ToDouble(item.SkuPrice);
                        }
                    }
                }
            }

            // The product is already changed at this point; setting DialogResult closes the modal
            // window before the confirmation box appears.
            DialogResult = true;
            MessageBoxHelper.ShowMessage("修改成功");
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
