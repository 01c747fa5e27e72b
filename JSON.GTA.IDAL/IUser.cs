/*
 * Data access for local users. Users are looked up by name alone or by name and password. It also
 * manages the links between a user and their shops, including which shop the user last logged
 * into.
 */
using System.Collections.Generic;
using JSON.GTA.Entity;

namespace JSON.GTA.IDAL
{
    /// <summary>
    /// 本地用户（LOCAL_USER）
    /// </summary>
    public interface IUser
    {
        LOCAL_USER Add(LOCAL_USER user);

        LOCAL_USER Get(string userName);

        LOCAL_USER Get(string userName, string passWord);

        bool Update(LOCAL_USER user);

        bool Delete(long userId);

        IList<LOCAL_USER> GetUsers();

        bool RemoveShops(LOCAL_USER user);

        bool Remove(LOCAL_USER user, IList<ONLINE_SHOP> removeShops);

        bool SetLastLoginShop(long userId, long shopId);

        long GetLastLoginShop(long userId);
    }
}
