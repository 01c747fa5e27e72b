namespace JSON.GTA.Magento.Entity
{
    /// <summary>
    /// store class
    ///  (ref. core_store)
    /// </summary>
    public class MgtStore
    {
        /// <summary>
        /// Store Id
        /// </summary>
        public int StoreId { get; set; }
        /// <summary>
        /// Code
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Group Id
        /// </summary>
        public int GroupId { get; set; }
        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Sort Order
        /// </summary>
        public int SortOrder { get; set; }
        /// <summary>
        /// is Active
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// constructor
        /// </summary>
        public MgtStore()
        { }
    }
}
