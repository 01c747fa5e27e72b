namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// DHGate收货人信息
    /// </summary>
    public class DHReceiver
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Tel { get; set; }
        public string PostalCode { get; set; }

        /// <summary>
        /// 将source的收货信息复制到target
        /// </summary>
        public static void Clone(DHReceiver source, DHReceiver target)
        {
            target.FirstName = source.FirstName;
            target.LastName = source.LastName;
            target.Email = source.Email;
            target.AddressLine1 = source.AddressLine1;
            target.AddressLine2 = source.AddressLine2;
            target.City = source.City;
            target.State = source.State;
            target.Country = source.Country;
            target.Tel = source.Tel;
            target.PostalCode = source.PostalCode;
        }
    }
}
