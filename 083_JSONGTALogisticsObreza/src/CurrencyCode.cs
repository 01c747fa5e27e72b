// the tests submit orders as the create-order window does
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CarriersB.Tests")]

namespace JSON.GTA.Logistics.Obreza
{
    /// <summary>
    /// 申报币种
    /// </summary>
    public enum CurrencyCode
    {
        USD = 0,
        CNY = 1,
        EUR = 2,
        GBP = 3
    }
}
