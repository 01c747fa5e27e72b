/*
 * Default product row with an extra Picture column; IsDownloaded starts false until the image is
 * filled.
 */
using JSON.DataTableConverter;

namespace JSON.GTA.Ali.Print.Models
{
    class DefaultProductItemWithImage : DefaultProductItem, IImageItem
    {
        public DefaultProductItemWithImage()
            : base()
        {
            this.IsDownloaded = false;
        }

        [DataColumn("Picture", false)]
        public byte[] Picture { get; set; }
        public bool IsDownloaded { get;set; }
    }
}
