/*
 * Pairs a category ID with its array of recommended specific names.
 */
namespace JSON.GTA.Ebay.Entity
{
    class EbayCategorySpecifics
    {
        public string CategoryID { get; set; }
        public EbayNameRecommendationType[] NameRecommendation { get; set; }
    }
}
