/*
 * Hosts AutoBuildSkuCodeViewModel for the product of the given ProductViewModel. Pressing OK
 * writes a SKU onto every variation and then closes with DialogResult true.
 */
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.ViewModel;

namespace JSON.GTA.Ebay.SKUControl
{
    /// <summary>
    /// 自动生成SKU（AutoBuildSkuButton 打开）：按格式给商品的每个多属性组合写 SKU
    /// </summary>
    public partial class AutoBuildSkuCode : BaseWindow
    {
        private readonly AutoBuildSkuCodeViewModel _viewModel;

        public AutoBuildSkuCode(ProductViewModel product)
        {
            DataContext = _viewModel = new AutoBuildSkuCodeViewModel(product.Product);
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Perform();
            DialogResult = true;
        }
    }
}
