/*
 * Plain product record: a long id plus name, score and offline flag as strings.
 */
namespace JSON.GTA.Ali.Entity
{
    public class DRSProduct
    {
        public string is_offline { get; set; }
        public string score { get; set; }
        public string product_name { get; set; }
        public long product_id { get; set; }
    }
}
