/*
 * Batch-edit model for the product's StoreCategory2ID, a long that is read and written directly.
 * Apart from this field and its title it matches EbayStore, including its single
 * AlterEbayStoreProcessor built from the constructor's shop.
 */
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class EbayStore2 : SimpleModelBase<long>
    {
        private readonly ONLINE_SHOP _currentShop;
        public EbayStore2(ONLINE_SHOP currentShop)
        {
            _currentShop = currentShop;
        }

        public override string Title
        {
            get
            {
                return lang.EbayStore2;
            }
        }

        protected override JSON.GTA.BatchEditBase.IProcessor[] GenProcessors()
        {
            return new JSON.GTA.BatchEditBase.IProcessor[]
            {
                new AlterEbayStoreProcessor(_currentShop)
            };
        }

        protected override long GetValue(EbayItemBusinessProduct product)
        {
            return product.StoreCategory2ID;
        }

        protected override void SetValue(ref EbayItemBusinessProduct product, long value)
        {
            product.StoreCategory2ID = value;
        }
    }
}
