namespace JSON.GTA.IDAL
{
    /// <summary>
    /// 国家代码
    /// </summary>
    public interface ICountryCodeDAL
    {
    }
}
