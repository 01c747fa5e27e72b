/*
 * Locating modes chosen from a config entry's matchway attribute in Command.
 */
namespace JSON.GTA.Ali.CaptureData
{
    /// <summary>
    /// 匹配方式
    /// </summary>
    public enum MatchWay
    {
        XPath,
        ID,
        RegularExpress
    }
}
