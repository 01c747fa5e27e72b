/*
 * Batch-edits the cover image URL of a product's first video. It offers an edit processor and the
 * clear processor built with true.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 产品视频封面图
    /// </summary>
    class MediaImageUrl : SimpleModelBase<string>
    {
        public override string Category { get; set; } = "其他";

        public override string Title
        {
            get { return "视频封面图地址"; }
        }

        protected override JSON.GTA.BatchEditBase.IProcessor[] GenProcessors()
        {
            return new JSON.GTA.BatchEditBase.IProcessor[]
                       {                        
                          new EditMediaImageUrlProcessor(),
                          new ClearMediaProcessor(true)
                       };
        }
        protected override string GetValue(AliProduct product)
        {
            // A product with no MediaId yields null, and the processors receive that null as the
            // current value.
            if (product.MediaId == null)
                return null;
            return product.VideoInfos[0].PosterUrl;
        }
        protected override bool SetValue(ref AliProduct product, string value)
        {
            // The flag is true when the URL is already equal, so the method returns true only when
            // the new URL differs; replacing "a" with "a" returns false.
            bool changed = product.VideoInfos[0].PosterUrl == value;
            product.VideoInfos[0].PosterUrl = value;
            return !changed;
        }
    }
}
