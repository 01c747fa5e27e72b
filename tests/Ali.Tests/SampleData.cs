/*
 * Builds JSON objects for tests to load into the fake gateway server. ApiTime and Money make the
 * time and money values that Order places in its fields. Order reads its trailing arguments three
 * at a time as product id, price and count. Each triple becomes one child line. The sum of price
 * times count is written as orderAmount, initOderAmount and payAmount. Apart from ids, buyer,
 * country and times, every field is a fixed value.
 */
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Ali.Tests
{
    /// <summary>
    /// Orders and products in the shape the AliExpress gateway answers (api.findOrderById).
    /// </summary>
    public static class SampleData
    {
        /// <summary>
        /// The format has millisecond precision and uses the invariant culture, so output does not
        /// vary with the machine's culture. The "-0800" suffix is appended as text whatever the
        /// DateTime's Kind is, and the clock value is not shifted. A time of 14:05:06.007 ends in
        /// "140506007-0800".
        /// </summary>
        public static string ApiTime(DateTime time)
        {
            return time.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + "-0800";
        }

        /// <summary>
        /// The amount is stored as a JSON number under "amount", and the currency defaults to "USD"
        /// when none is given.
        /// </summary>
        public static JObject Money(double amount, string currency = "USD")
        {
            return new JObject { { "amount", amount }, { "currencyCode", currency } };
        }

        /// <summary>
        /// An order waiting to be shipped, with one product line per (productId, price, count).
        /// </summary>
        public static JObject Order(long orderId, DateTime created, string buyer, string country, params object[] lines)
        {
            var children = new JArray();
            double total = 0;
            // Only complete triples are read, and one or two leftover arguments are ignored. With
            // seven arguments, i takes the values 0 and 3, and at i = 6 the test 8 < 7 fails, so
            // the seventh argument is dropped.
            for (int i = 0; i + 2 < lines.Length; i += 3)
            {
                // Convert accepts boxed ints, doubles or numeric strings, so callers may pass
                // literals such as 501 or 12.5. Text that is not a number throws here.
                long productId = Convert.ToInt64(lines[i]);
                double price = Convert.ToDouble(lines[i + 1]);
                int count = Convert.ToInt32(lines[i + 2]);
                // The total is the sum over lines of price times count. Lines (12.5, 2) and (3.0,
                // 1) give 25 + 3 = 28.
                total += price * count;
                // A child id is orderId * 10 plus the 1-based line position, so order 8001 gets
                // children 80011 and 80012. lotNum repeats the count.
                children.Add(new JObject
                {
                    { "id", orderId * 10 + i / 3 + 1 },
                    { "childOrderIndex", i / 3 },
                    { "productId", productId },
                    { "productName", "Product " + productId },
                    { "productCount", count },
                    { "lotNum", count },
                    { "productUnit", "piece" },
                    { "productPrice", Money(price) },
                    { "skuCode", "SKU-" + productId },
                    { "productImgUrl", "http://img.example/" + productId + ".jpg" },
                    { "productSnapUrl", "http://snap.example/" + productId },
                    { "logisticsType", "CAINIAO_STANDARD" },
                    { "logisticsServiceName", "AliExpress Standard Shipping" },
                    { "freightCommitDay", 30 },
                });
            }
            // gmtModified equals gmtCreate, and payment is stamped five minutes later. The status
            // is fixed at WAIT_SELLER_SEND_GOODS, which is the state the order-list tests ask for.
            // Freight is zero, so orderAmount equals the product total.
            return new JObject
            {
                { "id", orderId },
                { "gmtCreate", ApiTime(created) },
                { "gmtModified", ApiTime(created) },
                { "gmtPaySuccess", ApiTime(created.AddMinutes(5)) },
                { "orderStatus", "WAIT_SELLER_SEND_GOODS" },
                { "frozenStatus", "NO_FROZEN" },
                { "issueStatus", "NO_ISSUE" },
                { "fundStatus", "PAY_SUCCESS" },
                { "receiptAddress", new JObject
                    {
                        { "contactPerson", buyer + " Person" },
                        { "country", country },
                        { "province", "Province" },
                        { "city", "City" },
                        { "detailAddress", "1 Main Street" },
                        { "zip", "10001" },
                        { "mobileNo", "5550100" },
                    } },
                { "buyerInfo", new JObject { { "loginId", buyer }, { "firstName", buyer }, { "lastName", "Buyer" }, { "country", country } } },
                { "logisticsAmount", Money(0) },
                { "orderAmount", Money(total) },
                { "initOderAmount", Money(total) },
                { "payAmount", Money(total) },
                { "childOrderList", children },
            };
        }
    }
}
