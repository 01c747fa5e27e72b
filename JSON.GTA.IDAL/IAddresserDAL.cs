namespace JSON.GTA.IDAL
{
    /// <summary>
    /// 发件人地址
    /// </summary>
    public interface IAddresserDAL
    {
    }
}
