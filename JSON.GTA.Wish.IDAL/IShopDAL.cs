/*
 * Declares reading a member's shops, inserting or updating one, and deleting by shopSeqID; the
 * last two return bool.
 */
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.IDAL
{
    /// <summary>
    /// Wish账号（子店铺）数据访问
    /// </summary>
    public interface IShopDAL
    {
        WishShop[] GetShop(int loginMemberId);
        bool InsertOrUpdateShop(WishShop shop);
        bool DeleteShop(int shopSeqID);
    }
}
