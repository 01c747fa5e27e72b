/*
 * Eight declaration units whose member names are Chinese words, numbered from zero to seven.
 */
namespace JSON.GTA.Logistics.Morego
{
    /// <summary>
    /// 申报单位，以中文名称发送给Morego
    /// </summary>
    public enum UnitCode
    {
        件 = 0,
        套 = 1,
        打 = 2,
        公斤 = 3,
        米 = 4,
        双 = 5,
        个 = 6,
        箱 = 7
    }
}
