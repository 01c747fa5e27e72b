/*
 * Button that records its use, then opens the AutoBuildSkuCode dialog for the AliProduct held in
 * its Tag.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Controls
{
    public class AutoBuildSkuButton : Button
    {
        protected override void OnClick()
        {
            FunctionRecord.Current.Record(GtaFunctions.AliBuildSkuButton);
            base.OnClick();
            // Any other Tag does nothing. The dialog opens only when IsEmptyAndGreaterThanZero
            // holds for the SKU list; otherwise a message is shown.
            if ((this.Tag as AliProduct) is AliProduct product)
            {
                if (product.SkuPriceList.IsEmptyAndGreaterThanZero())
                    new AutoBuildSkuCode(product.SkuPriceList) { Owner = Window.GetWindow(this) }.ShowDialog();
                else
                    UserInterfaceFactory.Message.ShowMessage("规格为空");
            }
        }
    }
}
