namespace JSON.GTA.IDAL
{
    /// <summary>
    /// 店铺（ONLINE_SHOP）
    /// </summary>
    public interface IShop
    {
    }
}
