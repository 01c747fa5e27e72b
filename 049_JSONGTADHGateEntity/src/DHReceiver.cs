/*
 * Holds a recipient's contact and address fields, derives a display name and a one-line address
 * from them, and supports comparing and copying those fields. CompareTo and Clone cover the same
 * ten settable fields, and Name and AddressLine follow from them.
 */
using System.Linq;

namespace JSON.GTA.DHGate.Entity
{
    /// <summary>
    /// DHGate收货人信息
    /// </summary>
    public class DHReceiver
    {
        /// <summary>
        /// 收货人姓名（名 + 姓）
        /// </summary>
        public string Name
        {
            // Blank parts are dropped before joining: FirstName "Ann" with a null LastName gives
            // "Ann", and two blanks give an empty string.
            get { return string.Join(" ", new[] { FirstName, LastName }.Where(s => !string.IsNullOrWhiteSpace(s))); }
        }

        /// <summary>
        /// 地址（两行合成一行）
        /// </summary>
        public string AddressLine
        {
            get { return string.Join(" ", new[] { AddressLine1, AddressLine2 }.Where(s => !string.IsNullOrWhiteSpace(s))); }
        }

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
        /// 比较两个收货人：各项收货信息都相同时为 0（合单只合并同一收货人）
        /// </summary>
        public int CompareTo(DHReceiver other)
        {
            // A null other counts as smaller, so this receiver compares greater.
            if (other == null)
                return 1;
            string[] mine = { FirstName, LastName, Email, AddressLine1, AddressLine2, City, State, Country, Tel, PostalCode };
            string[] theirs = { other.FirstName, other.LastName, other.Email, other.AddressLine1, other.AddressLine2, other.City, other.State, other.Country, other.Tel, other.PostalCode };
            // Compares the field pairs in order, treating null as empty, and returns the first
            // non-zero result. FirstOrDefault yields 0 when every pair matches, so null and ""
            // count as equal, but differences in case and spaces do not.
            return mine.Zip(theirs, (a, b) => string.CompareOrdinal(a ?? string.Empty, b ?? string.Empty)).FirstOrDefault(c => c != 0);
        }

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
