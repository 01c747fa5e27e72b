using System;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    public partial class InventoryLinkage
    {
        public partial class InventoryLinkageViewModel
        {
            /// <summary>
            /// Saves the combination code (SkuInfo) with its linked products and their ratios
            /// through the inventory service's mixed-SKU save; rows with no product chosen are
            /// skipped. The callback (the view model's own when none is given) gets the service's
            /// answer.
            /// </summary>
            public void Save(Action<ThreadProxyCallbackResult> callback)
            {
                this.IsWaiting = true;
                this.Waiting = "正在保存.....";
                ThreadProxy.Execute<bool>(SaveLinks, callback ?? SaveCallback);
            }

            private bool SaveLinks()
            {
                if (string.IsNullOrWhiteSpace(this.SkuInfo.Sku))
                {
                    throw new Exception("请输入商家编码");
                }
                var links = this.Datas.Where(d => d.SelectSku != null && !string.IsNullOrWhiteSpace(d.SelectSku.Sku))
                    .Select(d => new InventoryEntity
                    {
                        Sku = d.SelectSku.Sku,
                        ProductInfo = new Product { Id = d.SelectSku.ProductId, Sku = d.SelectSku.Sku },
                        ConversionRatio = d.ConversionRatio,
                    }).ToArray();
                if (links.Length == 0)
                {
                    throw new Exception("请选择关联产品");
                }
                return _api.SaveMixSkuInfo(this.SkuInfo, links, false);
            }
        }
    }
}
