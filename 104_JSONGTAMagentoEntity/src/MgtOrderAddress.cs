namespace JSON.GTA.Magento.Entity
{
    using System;

    /// <summary>
     /// A Magento order address.
     /// </summary>
    [Serializable]
    public class MgtOrderAddress
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the company.
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// Gets or sets the street.
        /// </summary>
        public string Street { get; set; }

        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the region.
        /// </summary>
        public string Region { get; set; }

        /// <summary>
        /// Gets or sets the post code.
        /// </summary>
        public string PostCode { get; set; }

        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// Gets or sets the telephone number.
        /// </summary>
        public string Telephone { get; set; }

        /// <summary>
        /// Gets or sets the fax number.
        /// </summary>
        public string Fax { get; set; }
    }
}
