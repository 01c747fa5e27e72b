/*
 * Offers AlterMasterPlateLists as the only processor and hands it the product itself, so the
 * processor works on the same object the caller holds.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Wish.BatchEdit.Processor;


namespace JSON.GTA.Wish.BatchEdit.Model
{
    public class MasterPlateLists : SimpleModelBase<WishProduct>
    {
        public override string Title
        {
            get { return "国际运费"; }
        }

        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[]
            {
              
        
                new AlterMasterPlateLists()
            };
        }

        /// <summary>
        /// Because this returns the product rather than a copy, edits made by the processor land on
        /// it directly.
        /// </summary>
        protected override WishProduct GetValue(WishProduct product)
        {
            return product;
        }

        protected override void SetValue(ref WishProduct product, WishProduct value)
        {

        }
    }





}
