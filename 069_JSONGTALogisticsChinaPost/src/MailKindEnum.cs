/*
 * Enum starting at 1 with implicit values 2 to 4, then skipping 5 to set 6 explicitly.
 */
namespace JSON.GTA.Logistics.ChinaPost
{
    public enum MailKindEnum
    {
        礼品 = 1,
        商品货样,
        文件,
        其他,
        物品 = 6,
    }

}
