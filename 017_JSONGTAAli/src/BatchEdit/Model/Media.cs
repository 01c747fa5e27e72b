/*
 * Batch-edits a product's video. The whole product goes through one of three processors (edit
 * using the shop, edit by ID, or clear), and the product that comes back replaces the original.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 产品视频
    /// </summary>
    class Media : SimpleModelBase<AliProduct>
    {
        private JSON.GTA.Entity.OnlineShop CurrentShop;
        public override string Category { get; set; } = "其他";

        public Media(JSON.GTA.Entity.OnlineShop shop)
        {
            CurrentShop = shop;
        }

        public override string Title
        {
            get { return "产品视频"; }
        }

        protected override JSON.GTA.BatchEditBase.IProcessor[] GenProcessors()
        {
            return new JSON.GTA.BatchEditBase.IProcessor[]
                       {
                          new EditMediaProcessor(CurrentShop),
                          new EditMediaIDProcessor(),
                          new ClearMediaProcessor(false)
                          
                       };
        }
        protected override AliProduct GetValue(AliProduct product)
        {
            return product;
        }
        /// <summary>
        /// Swaps the caller's reference for the returned product and always reports a change. No
        /// comparison with the previous video is made.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, AliProduct value)
        {
            product = value;
            return true;
        }
    }
}
