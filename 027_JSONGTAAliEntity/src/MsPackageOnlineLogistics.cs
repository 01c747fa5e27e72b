/*
 * Plain data holder for a package's online logistics record: the package id, tracking number and
 * logistics service name. A nested Address type carries a contact name, mobile and phone numbers,
 * and a postal location from country down to street and zip code.
 */
namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 包裹的线上物流信息（交接、揽收）
    /// </summary>
    public class MsPackageOnlineLogistics
    {
        /// <summary>
        /// 交接单或揽收用的地址
        /// </summary>
        public class Address
        {
            public string Name { get; set; }

            public string Mobile { get; set; }

            public string Phone { get; set; }

            public string Country { get; set; }

            public string Province { get; set; }

            public string City { get; set; }

            public string District { get; set; }

            public string Street { get; set; }

            public string ZipCode { get; set; }
        }

        public long PackageId { get; set; }

        public string TrackingNumber { get; set; }

        public string LogisticsServiceName { get; set; }
    }
}
