/*
 * Enum numbered from 1, with the later members taking implicit values 2 and 3.
 */
namespace JSON.GTA.Logistics.ChinaPost
{
    /// <summary>
    /// 面单类型
    /// </summary>
    public enum FaceTypeEnum
    {
        预报 = 1,
        物流信息,
        纸质,
    }
}
