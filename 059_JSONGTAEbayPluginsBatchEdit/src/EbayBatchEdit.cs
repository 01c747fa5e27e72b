using System;
using System.Linq;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit
{
    /// <summary>
    /// The plug-in's export that 006's BatchEditHelper imports (IEbayBatchEdit is an InheritedExport): opens the
    /// batch-edit window over the chosen listings of the current shop, applies the queued steps to each in their
    /// order and stores the listings locally.
    /// </summary>
    public class EbayBatchEdit : IEbayBatchEdit
    {
        public bool BatchEdit(EbayItemBusinessProduct[] products, Func<ONLINE_SHOP, SelectImageType, Uri> selectImageUrl)
        {
            var shop = (ONLINE_SHOP)JSON.GTA.AppContext.CurrentShop;
            var window = new MainWindow(shop, products, selectImageUrl);
            if (window.ShowDialog() != true)
                return false;
            Apply(products, window.ActionItems.ToArray(), ProductBLL.CreateInstance((OnlineShop)shop).LocalUpdateProduct);
            return true;
        }

        internal static void Apply(EbayItemBusinessProduct[] products, ActionItem[] steps, Action<EbayItemBusinessProduct> save)
        {
            for (int i = 0; i < products.Length; i++)
            {
                foreach (var step in steps)
                    step.Process(ref products[i]);
                save(products[i]);
            }
        }
    }
}
