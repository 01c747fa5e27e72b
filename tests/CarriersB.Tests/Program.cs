using JSON.GTA.API.Contract;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;
using JSON.GTA.Logistics;

namespace CarriersB.Tests
{
    /// <summary>
    /// What the order screens hand the carriers (one buyer in the United States, one product, from an
    /// AliExpress shop), and the program's state they read: the setting store (the shop's tax number)
    /// and the carrier accounts saved under Logistics/Config.
    /// </summary>
    internal static class Program
    {
        public static readonly OnlineShop Shop = new OnlineShop(7, ShopType.Ali, "shop-7");

        public static LogisticsOrder2 Order(string number, string receiver = "John Smith", double? declareValue = 6.5)
        {
            var address = new Addresser2(receiver, "12 Main Street", "Apt 4", "Springfield", "IL", "US", "62701", "2175550100", "2175550101", "john@example.com", null, null);
            var product = new LogisticsProduct2("P1", number, "Ceramic cup", null, "陶瓷杯", "Ceramic cup", "CUP-01", "Color:White", 2, "piece", 6.5, declareValue, 0.25, null, null, "691200");
            return new LogisticsOrder2(number, address, new LogisticsResult2(null, "Standard Shipping"), new[] { product }, "fragile", null, Shop);
        }

        /// <summary>
        /// The setting store as the program creates it (no tax number for the shop yet)
        /// </summary>
        public static void CreateSettingStore()
        {
            new Setting().CreateOrUpgrade();
        }

        public static void SaveAccount(LogisticsCompany company, params string[] account)
        {
            LogisticsClientHelper.Save(company, account);
        }
    }
}
