/*
 * Opens the field-publishing window for the page's selected products, keeping only those with a
 * positive ProductId, and reloads the page's data once that window closes.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.MelroDex;
using JSON.Trackers;
using System;
using System.Linq;
using System.Web;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    public partial class ProductsManage : Page
    {
        private void PublishForField_Click(object sender, RoutedEventArgs e)
        {
            // Stops early with a message when nothing is selected, before any filtering runs.
            if (!this.SelectedProducts.Any())
            {
                MessageBoxHelper.ShowMessage(Messages.SelectAtLeastOne);
                return;
            }
            JSON.GTA.Utilities.ThreadProxy.Execute<AliProduct[]>(delegate
            {
                // A product with a null or non-positive ProductId is dropped here, and the
                // window's view model applies the same test again when it builds its items.
                return (from p in this.SelectedProducts
                        where p.ProductId != null && p.ProductId.Value > 0L
                        select p).ToArray<AliProduct>();
            }, delegate (Utilities.ThreadProxyCallbackResult<AliProduct[]> s)
            {
                if (!s.HasError)
                {
                    AliProduct[] result = s.Result;
                    if (!result.Any<AliProduct>())
                    {
                        // If every selected product was dropped, an alert is shown and no window
                        // opens.
                        MessageBoxHelper.Alert(lang.TipOfForeignSKU);
                        return;
                    }
                    PublishProductForField publishProductForField = new PublishProductForField(this._productBLL, result)
                    {
                        Owner = Window.GetWindow(this)
                    };
                    publishProductForField.Closed += delegate (object sender1, EventArgs e1)
                    {
                        // Reloads after the window closes so that the outcome of any publishing
                        // shows on this page.
                        this.LoadData();
                    };
                    publishProductForField.Show();
                    return;
                }
                MessageBoxHelper.ShowMessage(s.Error.Message);
            }, null);
        }
    }
}
