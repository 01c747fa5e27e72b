/*
 * Holds a recipient address taken from a platform order. The constructor copies each field and
 * resolves the platform's country text against the shared country table. It keeps the raw text in
 * SourceCountry, so a caller can map it when no match is found. Street and TelAndMobile are
 * computed on each read from the stored parts.
 */
using System.Linq;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 收件人
    /// </summary>
    public class Addresser2
    {
        /// <param name="country">平台订单上的国家(简码或名称)，在国家代码表中查找</param>
        public Addresser2(string name, string street1, string street2, string city, string province, string country, string postcode,
            string tel, string mobile, string email, string fax, string duty)
        {
            Name = name;
            Street1 = street1;
            Street2 = street2;
            City = city;
            Province = province;
            SourceCountry = country;
            // The first address built triggers loading of the country table through
            // Country2Collection.Current; an unmatched country leaves Country null.
            Country = Country2Collection.Current[country];
            Postcode = postcode;
            Tel = tel;
            Mobile = mobile;
            Email = email;
            Fax = fax;
            Duty = duty;
        }

        public string Name { get; private set; }

        /// <summary>
        /// 完整街道地址：Street1与Street2以空格连接
        /// </summary>
        public string Street
        {
            // Blank parts are skipped, so Street1 "8 Main St" with a null Street2 gives "8 Main
            // St" with no trailing space.
            get { return string.Join(" ", new[] { Street1, Street2 }.Where(s => !string.IsNullOrWhiteSpace(s))); }
        }

        public string Street1 { get; private set; }

        public string Street2 { get; private set; }

        public string City { get; private set; }

        public string Province { get; private set; }

        /// <summary>
        /// 国家，平台的国家在国家代码表中找不到时为null，可由物流组件映射后设置
        /// </summary>
        public Country2 Country { get; set; }

        /// <summary>
        /// 平台订单上的国家
        /// </summary>
        public string SourceCountry { get; private set; }

        public string Postcode { get; private set; }

        public string Tel { get; private set; }

        public string Mobile { get; private set; }

        /// <summary>
        /// 电话与手机，以","分隔
        /// </summary>
        public string TelAndMobile
        {
            // Distinct drops an exact repeat: Tel "123" with Mobile "123" gives "123", while Tel
            // "123" with Mobile "456" gives "123,456".
            get { return string.Join(",", new[] { Tel, Mobile }.Where(s => !string.IsNullOrWhiteSpace(s)).Distinct()); }
        }

        public string Email { get; private set; }

        public string Fax { get; private set; }

        /// <summary>
        /// 收件人税号(CPF)
        /// </summary>
        public string Duty { get; private set; }
    }
}
