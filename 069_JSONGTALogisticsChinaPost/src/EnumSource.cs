/*
 * Two-member enum with explicit values 1 and 2 and no Display names attached.
 */
namespace JSON.GTA.Logistics.ChinaPost
{
    public enum EnumSource
    {
        丢弃 = 1, 
        退回 = 2,
    }
}
