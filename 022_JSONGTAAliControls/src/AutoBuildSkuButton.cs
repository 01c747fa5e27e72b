/*
 * Button that opens the SKU code builder dialog for the SKU prices held in its Tag.
 */
using System.Collections.ObjectModel;
using JSON.GTA.Ali.Entity;
using System.Windows.Controls;
using JSON.GTA.Utilities;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Controls
{
    public class AutoBuildSkuButton : Button
    {
        protected override void OnClick()
        {
            base.OnClick();

            // Only a ReadOnlyCollection<AliProductSkuPrice> in Tag opens the dialog; any other
            // value, or null, makes the click do nothing beyond the base behaviour.
            var productSkus = this.Tag as ReadOnlyCollection<AliProductSkuPrice>;
            if (productSkus != null)
            {
                var window = new AutoBuildSkuCode(productSkus);
                //窗口所有者必须带上，否则MessageBoxHelper组件将导致窗口打开时有问题
                window.Owner = Window.GetWindow(this);
                // Blocks until the dialog closes; the dialog writes codes straight into the SKU
                // objects from Tag.
                window.ShowDialog();
                window = null; 
            }
        }
    }
}
