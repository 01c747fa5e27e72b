namespace JSON.GTA.Magento.Entity
{
    /// <summary>
     /// An option of a Magento order item.
     /// </summary>
    public class MgtOrderItemOption
    {
        /// <summary>
        /// Gets or sets the option key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the option value.
        /// </summary>
        public string Value { get; set; }
    }
}
