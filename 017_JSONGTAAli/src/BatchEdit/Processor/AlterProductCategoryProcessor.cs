/*
 * Batch processor that sets a product's category id to the ID of the chosen category and ignores
 * the incoming id.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class AlterProductCategoryProcessor : ProcessorBase<long, AliProductCategory>
    {
        public AlterProductCategoryProcessor(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }
        /// <summary>
        /// 当前店铺
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        public override string Title
        {
            get
            {
                return "修改类目";
            }
        }

        public override string DataTemplateKey
        {
            get
            {
                return "AlterProductCategoryProcessor";
            }
        }

        protected override AliProductCategory GetArgumentDefault()
        {
            return null;
        }

        /// <summary>
        /// Returns argument.ID when a category is chosen and 0 otherwise; the value passed in never
        /// survives.
        /// </summary>
        protected override long Process(long value, AliProductCategory argument)
        {
            if (argument != null)
            {
                return argument.ID;
            }
            return 0;
        }

        /// <summary>
        /// A null category yields lang.EmptyValueMessage and any chosen category yields an empty
        /// string, so only whether a category is present is checked.
        /// </summary>
        protected override string VerifyArgument(AliProductCategory argument)
        {
            if (argument != null)
            {
                return string.Empty;
            }
            return lang.EmptyValueMessage;
        }
    }
}
