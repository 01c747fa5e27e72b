/*
 * Value holder for ChargeService. The site ID is fixed at construction, and gallery type, photo
 * display and listing enhancements are set freely.
 */
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
{
    class ChargeServiceInfo
    {
        public ChargeServiceInfo(int siteId)
        {
            SiteID = siteId;
        }

        public int SiteID { get; private set; }

        public EbayGalleryTypeCode GalleryType { get; set; }

        public EbayPhotoDisplayCode PhotoDisplay { get; set; }

        public EbayListingEnhancementsCode[] ListingEnhancement { get; set; }
    }
}
