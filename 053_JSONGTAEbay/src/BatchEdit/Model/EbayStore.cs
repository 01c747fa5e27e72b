/*
 * Batch-edit model for the product's StoreCategoryID, a long that is read and written directly.
 * Its only processor, AlterEbayStoreProcessor, is built from the shop passed to the constructor,
 * and each GenProcessors call makes a new array.
 */
using JSON.GTA.Ebay.Plugins.BatchEdit.Processor;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class EbayStore : SimpleModelBase<long>
    {
        private readonly ONLINE_SHOP _currentShop;
        public EbayStore(ONLINE_SHOP currentShop)
        {
            _currentShop = currentShop;
        }

        public override string Title
        {
            get
            {
                return lang.EbayStore;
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
            return product.StoreCategoryID;
        }

        protected override void SetValue(ref EbayItemBusinessProduct product, long value)
        {
            product.StoreCategoryID = value;
        }
    }
}
