namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 店铺报价币种（SmtShopCurrencySelect 的选项；其名称写入 OnlineShop.Currency）
    /// </summary>
    public enum CurrencyCode
    {
        USD,
        CNY
    }
}
