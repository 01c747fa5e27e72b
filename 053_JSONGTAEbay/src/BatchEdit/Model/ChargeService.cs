/*
 * Batch-edit model for paid listing options on an eBay product. Its value is a ChargeServiceInfo
 * built from the product's SiteID, and SetValue copies that value's gallery type, photo display
 * and listing enhancements back onto the product. Its one processor, AlterChargeServiceProcessor,
 * is built with the shop given to the constructor.
 */
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class ChargeService : SimpleModelBase<ChargeServiceInfo>
    {
        private readonly ONLINE_SHOP _currentShop;
        public ChargeService(ONLINE_SHOP currentShop)
        {
            _currentShop = currentShop;
        }

        public override string Title
        {
            get
            {
                return lang.ChargeService;
            }
        }

        protected override JSON.GTA.BatchEditBase.IProcessor[] GenProcessors()
        {
            return new JSON.GTA.BatchEditBase.IProcessor[]
            {
                new AlterChargeServiceProcessor(_currentShop)
            };
        }

        protected override ChargeServiceInfo GetValue(JSON.GTA.Ebay.Entity.EbayItemBusinessProduct product)
        {
            // Only SiteID comes from the product, so the other fields start at their defaults and
            // do not reflect the product's current settings.
            return new ChargeServiceInfo(product.SiteID);
        }

        protected override void SetValue(ref JSON.GTA.Ebay.Entity.EbayItemBusinessProduct product, ChargeServiceInfo value)
        {
            product.PictureDetails.GalleryType = value.GalleryType;
            product.PictureDetails.PhotoDisplay = value.PhotoDisplay;
            product.ListingEnhancement = value.ListingEnhancement;
        }
    }
}
