/*
 * Clears the rectangular and/or square marketing image of a product by setting the Value of the
 * matching CommonModel entry to null. It reuses ReplaceWishMarketImagesProcessor.MarketingInfo as
 * its argument, and only that argument's Rectangle and Square flags are read here.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ali.Entity;
using System.Linq;
namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 批量操作：移除营销图片。
    /// </summary>
    class RemoveMarketImagesProcessor : ProcessorBase<System.Collections.Generic.List<CommonModel>, ReplaceWishMarketImagesProcessor.MarketingInfo>
    {
        public override string Title
        {
            get { return "批量移除营销图"; }
        }
        public override string DataTemplateKey
        {
            get
            {
                return "RemoveMarketingImage";
            }
        }
        protected override ReplaceWishMarketImagesProcessor.MarketingInfo GetArgumentDefault()
        {
            return new ReplaceWishMarketImagesProcessor.MarketingInfo();
        }

        protected override System.Collections.Generic.List<CommonModel> Process(System.Collections.Generic.List<CommonModel> value, ReplaceWishMarketImagesProcessor.MarketingInfo argument)
        {
            // Entries are found by name: "1" for the rectangle and "2" for the square, as in
            // MarketingInfo's default Models. Only the first match is cleared and the entry stays
            // in the list; a missing entry or a null list leaves the input untouched.
            if (argument.Rectangle && value != null)
            {
                CommonModel rectangle = value.FirstOrDefault(s => s.Name=="1");
                if (rectangle != null) rectangle.Value = null;
            }
            if (argument.Square && value != null)
            {
                CommonModel square = value.FirstOrDefault(s => s.Name == "2");
                if (square != null) square.Value = null;
            }
            return value;
        }
    }
}
