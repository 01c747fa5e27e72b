namespace JSON.GTA.Magento.Entity
{
    /// <summary>
    /// Website class
    ///  (ref. core_website)
    /// </summary>
    public class MgtWebsite
    {
        /// <summary>
        /// Website Id
        /// </summary>
        public int WebsiteId { get; set; }
        /// <summary>
        /// Website Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Stores
        /// </summary>
        public MgtStore[] Stores { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        public MgtWebsite()
        { }
    }
}
