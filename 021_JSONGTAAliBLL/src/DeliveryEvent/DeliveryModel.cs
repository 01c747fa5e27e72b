/*
 * Pairs one order with the per-seller delivery models built for it; both are set once in the
 * constructor and can only be read afterwards.
 */
using JSON.GTA.Ali.Entity;
using System.Collections.Generic;

namespace JSON.GTA.Ali.BLL.DeliveryEvent
{
    public class DeliveryModel
    {
        public DeliveryModel(AliOrder aliOrder, List<SellerDeliveryModel> models)
        {
            this.AliOrder = aliOrder;
            this.DeliveryModels = models; 
        }

        public AliOrder AliOrder { get; private set; }

        public List<SellerDeliveryModel> DeliveryModels { get; private set; }
    }
}
