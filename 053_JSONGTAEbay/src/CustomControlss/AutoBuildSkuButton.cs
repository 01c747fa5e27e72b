/*
 * Button that opens the modal AutoBuildSkuCode dialog for the ProductViewModel held in its Tag,
 * owned by the button's window.
 */
using System.Windows.Controls;
using System.Windows;
using JSON.GTA.Ebay.ViewModel;
using JSON.GTA.Ebay.BLL;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    ///  自动生成SKU的按钮
    /// </summary>
    public class AutoBuildSkuButton:Button
    {
        protected override void OnClick()
        {
            base.OnClick();
            // Any other Tag, including null, leaves only the base click behaviour.
            ProductViewModel product = this.Tag as ProductViewModel;
            if (product != null)
            {
                SKUControl.AutoBuildSkuCode sku = new SKUControl.AutoBuildSkuCode(product);
                sku.Owner = Window.GetWindow(this);
                sku.ShowDialog();
            }
        }
    }
}
