namespace JSON.GTA.Magento.Entity
{
    /// <summary>
     /// Represent a carrier in Magento.
     /// </summary>
    public class Carrier
    {
        /// <summary>
        /// One shared array built once per process. Instances returns this same array, so a caller
        /// that replaces an element changes the list for every other caller.
        /// </summary>
        private static Carrier[] _instances = 
        {
            new Carrier("Custom Value", "custom", true),
            new Carrier("DHL (Deprecated)", "dhl", false),
            new Carrier("Federal Express", "fedex", false),
            new Carrier("United Parcel Service", "ups", false),
            new Carrier("United States Postal Service", "usps", false),
            new Carrier("DHL", "dhlint", false),
        };

        /// <summary>
        /// Gets the value.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the carrier is custom.
        /// </summary>
        public bool IsCustom { get; private set; }

        /// <summary>
        /// Private so the set of carriers is fixed to the entries above. Only the first entry is
        /// marked custom.
        /// </summary>
        private Carrier(string title, string value, bool isCustom)
        {
            this.Title = title;
            this.Value = value;
            this.IsCustom = isCustom;
        }

        /// <summary>
        /// Gets the carrier instances.
        /// </summary>
        public static Carrier[] Instances
        {
            get
            {
                return _instances;
            }
        }
    }
}
