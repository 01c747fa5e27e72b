/*
 * Sets the published site of each edited listing to the SiteID of the chosen EbaySiteDetails.
 * Because the default argument is null, the result is -1 until a site is chosen, and the incoming
 * value is always ignored.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.ViewModel;
using JSON.GTA.Entity;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    class AlterPublishedSiteProcessor : ProcessorBase<int, EbaySiteDetails>
    {
        public AlterPublishedSiteProcessor(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop
        {
            get; private set;
        }

        public override string Title => lang.ModifyPublishedSite;

        public override string DataTemplateKey => "AlterPublishedSiteProcessor";

        protected override EbaySiteDetails GetArgumentDefault()
        {
            return null;
        }

        /// <summary>
        /// Adds no checks of its own beyond those of the base class.
        /// </summary>
        protected override string VerifyArgument(EbaySiteDetails argument)
        {
            return base.VerifyArgument(argument);
        }

        protected override int Process(int value, EbaySiteDetails argument)
        {
            if (argument != null)
            {
                return argument.SiteID;
            }
            return -1;
        }
    }
}
