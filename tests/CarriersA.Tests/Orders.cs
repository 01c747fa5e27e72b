using JSON.GTA.Logistics;

namespace CarriersA.Tests
{
    /// <summary>
    /// The orders the order screens hand the carriers: one buyer in the United States, one product.
    /// </summary>
    internal static class Orders
    {
        public static LogisticsOrder2 Create(string number, double? declareValue, int quantity = 2)
        {
            var receiver = new Addresser2("John Smith", "12 Main Street", "Apt 4", "Springfield", "IL", "US", "62701", "2175550100", "2175550101", "john@example.com", null, null);
            var product = new LogisticsProduct2("P1", number, "Ceramic cup", null, "陶瓷杯", "Ceramic cup", "CUP-01", "Color:White", quantity, "piece", 6.5, declareValue, 0.25, null, null, "691200");
            return new LogisticsOrder2(number, receiver, new LogisticsResult2(null, "Standard Shipping"), new[] { product }, "fragile", null, null);
        }
    }
}
