using System;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    public partial class InventoryStock
    {
        public partial class InventoryStockViewModel
        {
            /// <summary>
            /// Saves one counted product on a worker thread as a stock-taking entry (its stock on
            /// record and the counted quantity); SaveCallback shows the row once the server
            /// accepts it.
            /// </summary>
            private void SaveInventory(InventoryStockProduct model)
            {
                IsWaiting = true;
                WaitMessage = "正在保存……";
                var entry = CreateEntry(model.Product, model.InventoryStockQuantity);
                ThreadProxy.Execute(() => _api.AddLiquidationTask(entry), SaveCallback);
            }

            /// <summary>
            /// The stock-taking entry the server keeps for a counted product.
            /// </summary>
            public static LiquidationProducts CreateEntry(Product product, int countedQuantity)
            {
                return new LiquidationProducts()
                {
                    CreateTime = DateTime.Now,
                    OriginalQuantity = product.Quantity,
                    ProductId = product.Id,
                    RealityProductQuantity = countedQuantity,
                    ProductInfo = new Product()
                    {
                        Id = product.Id,
                        Sku = product.Sku,
                        UnitCost = product.UnitCost
                    }
                };
            }

            /// <summary>
            /// Removes the counted entry of this product on a worker thread; DeleteCallback puts
            /// the product back into the uncounted pool.
            /// </summary>
            public void DeleteProduct(long productId)
            {
                delProductId = productId;
                IsWaiting = true;
                WaitMessage = "正在删除……";
                ThreadProxy.Execute(() => _api.DeleteLiquidationProduct(productId), DeleteCallback);
            }
        }
    }
}
