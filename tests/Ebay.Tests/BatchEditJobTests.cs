/*
 * Tests one batch-edit price step: a ProductPrice model set to add 2.5, wrapped in an ActionItem
 * and applied to a fixed-price listing.
 */
using System;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.Plugins.BatchEdit;
using JSON.GTA.Ebay.Plugins.BatchEdit.Model;
using Xunit;

namespace Ebay.Tests
{
    /// <summary>
    /// The batch edit's queued step (ActionItem) applied to a listing, as the batch-edit window queues it.
    /// </summary>
    public class BatchEditJobTests
    {
        [Fact]
        public void A_queued_price_step_adds_to_a_fixed_price_listing_and_leaves_unset_offer_prices()
        {
            // ProductPrice is looked up by its full name and built through a non-public
            // constructor, so renaming or moving the type breaks this line.
            var type = typeof(ActionItem).Assembly.GetType("JSON.GTA.Ebay.Plugins.BatchEdit.Model.ProductPrice");
            var model = (IModel)Activator.CreateInstance(type, true);
            model.SelectedProcessorIndex = 0; // add a number
            ((ProcessorBase<double, double>)model.GetSelectedProcessor()).Argument = 2.5;
            var step = new ActionItem(model);

            var product = new EbayItemBusinessProduct { ListingType = EbayListingTypeCode.FixedPriceItem, StartPrice = 10 };
            step.Process(ref product);

            // 10 + 2.5 = 12.5, while the best-offer price, never set, stays 0.
            Assert.Equal(12.5, product.StartPrice);
            Assert.Equal(0, product.BestOfferAutoAcceptPrice);
        }
    }
}
