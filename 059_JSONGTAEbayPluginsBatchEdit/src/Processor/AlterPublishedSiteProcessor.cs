/*
 * Batch-edit step that replaces an item's publishing site id with the site chosen in the argument,
 * ignoring the value being edited.
 */
using JSON.GTA.Entity;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.BatchEditBase;
using JSON.GTA.UserInterfaceFactory;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
	/// <summary>
	/// 修改发布站点
	/// </summary>
    internal class AlterPublishedSiteProcessor : ProcessorBase<int, EbaySiteDetails>
	{
		public AlterPublishedSiteProcessor( ONLINE_SHOP currentShop )
		{
		    CurrentShop = currentShop;
		}

	    public ONLINE_SHOP CurrentShop { get; private set; }

	    #region Overrides of ProcessorBase<int,EbaySiteDetails>

		public override string Title
		{
			get { return lang.ModifyPublishedSite; }
		}

        public override string DataTemplateKey
        {
            get { return "AlterPublishedSiteProcessor"; }
        }
        /// <summary>
        /// No site is preselected, so an argument left at this default makes Process return -1.
        /// </summary>
        protected override EbaySiteDetails GetArgumentDefault()
	    {
	        return null;
	    }

	    protected override string VerifyArgument( EbaySiteDetails argument )
		{
			return base.VerifyArgument( argument );
		}

		protected override int Process( int value, EbaySiteDetails argument )
		{
            // The result depends only on the argument: its SiteID, or -1 when no site has been
            // chosen.
            if (argument != null) return argument.SiteID;
		    else return -1;
		}

		#endregion

	}
}
