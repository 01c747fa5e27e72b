/*
 * Replaces a product's category id with the ID of a chosen AliProductCategory as a batch-edit
 * step. The argument starts as null, and VerifyArgument reports EmptyValueMessage until a category
 * is selected.
 */
namespace JSON.GTA.Ali.Plugins.BatchEdit.Processor
{
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.Plugins.BatchEditBase;
    using JSON.GTA.Entity;

    class AlterProductCategoryProcessor : ProcessorBase<long, AliProductCategory>
    {
        public AlterProductCategoryProcessor(ONLINE_SHOP currentShop)
        {
            this.CurrentShop = currentShop;
        }

        public ONLINE_SHOP CurrentShop { get; private set; }

        #region Properties & overrides

        public override string Title
        {
            get { return lang.AlterProductCategoryProcessor; }
        }

        public override string DataTemplateKey
        {
            get { return "AlterProductCategoryProcessor"; }
        }

        protected override AliProductCategory GetArgumentDefault()
        {
            return null;
        }

        /// <summary>
        /// The incoming id is ignored. A null argument yields 0 instead of the original id.
        /// </summary>
        protected override long Process(long value, AliProductCategory argument)
        {
            if (argument != null)
            {
                return argument.ID;
            }

            return 0;
        }

        protected override string VerifyArgument(AliProductCategory argument)
        {
            if (argument != null)
            {
                return string.Empty;
            }

            return lang.EmptyValueMessage;
        }

        #endregion
    }
}
