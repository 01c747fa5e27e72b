namespace JSON.GTA.DAL
{
  using System.Collections.Generic;
  using JSON.GTA.Entity;
  using JSON.GTA.API.Contract;
  using System.Reflection;

  /// <summary>
  ///  操作数据在对象POOL的接口
  /// </summary>
  public interface IAccountDAL
  {
    /// <summary>
    ///  获得注册账号的列表
    /// </summary>
    /// <returns></returns>
    LocalAccount[] GetList();

    /// <summary>
    ///  删除一个账号
    /// </summary>
    /// <returns></returns>
    bool Delete(int localId);

    /// <summary>
    ///  得到一个用户(Login通过JSON获得)
    /// </summary>
    /// <returns></returns>
    LocalAccount ReplaceLocalAccount(GTA.API.Contract.MemberInfo member, LocalAccount localAccount, bool rememberPassword);

    /// <summary>
    /// 获得SourceShop列表
    /// </summary>
    /// <param name="accountLocalId"></param>
    /// <returns></returns>
    List<OnlineShop> GetSourceShopList(int accountLocalId);

    /// <summary>
    /// 获得SystemShop,并更新数据库
    /// </summary>
    /// <param name="member"></param>
    /// <param name="sourceShops"></param>
    /// <param name="localAccountId"></param>
    List<OnlineShop> ReplaceLocalShop(GTA.API.Contract.MemberInfo member, List<OnlineShop> sourceShops, int localAccountId);

    /// <summary>
    /// 同步删除LocalShop
    /// </summary>
    /// <param name="sourceShop"></param>
    /// <param name="localAccountId"></param>
    void DeleteLocalShop(List<OnlineShop> sourceShop, int localAccountId);

    /// <summary>
    /// 获得localShops
    /// </summary>
    /// <param name="localAccountId"></param>
    /// <returns></returns>
    OnlineShop[] GetLocalShops(int localAccountId, List<OnlineShop> newShops);

    /// <summary>
    /// 首次运行插入默认店铺
    /// </summary>
    /// <param name="systemId"></param>
    void ChcekSystem(string systemId);

    /// <summary>
    /// 更新lastShop
    /// </summary>
    bool UpdateLastShop(int localId, int shopId);

    /// <summary>
    /// 取消授权
    /// </summary>
    bool DeauthorizeShop(int localId, OnlineShop shop);

    /// <summary>
    /// 更新Token
    /// 更新Token和SystemId
    /// </summary>
    bool UpdateShopForToken(int localId, OnlineShop shop);

    /// <summary>
    /// 更新
    /// 用于内部同步在线Shop，目前只更新IsDisPlay，和Sort 
    /// </summary>
    bool UpdateShopForDisplayAndSort(int localId, OnlineShop shop, bool isDisplay, int sort, bool IsFrequentlyShop);

    /// <summary>
    /// 更新地址
    /// </summary>
    bool UpdateShopForAddressId(int localId, OnlineShop shop, int? addressId);

    /// <summary>
    /// 更新昵称
    /// </summary>
    bool UpdateShopForNickname(int localId, OnlineShop shop, string nickname);

    /// <summary>
    /// 更新设置
    /// </summary>
    bool UpdateShopForSetting(int localId, OnlineShop shop, IShopSetting setting);

    /// <summary>
    /// 更新数据库地址和数据库版本
    /// </summary>
    bool UpdateShopDB(OnlineShop shop, JSON.GTA.Entity.DatabaseType dbType, DatabaseInfo dbValue, int dbVersion);

    /// <summary>
    /// 给LocalId增加Shop
    /// </summary>
    /// <param name="localId"></param>
    /// <param name="shop"></param>
    bool AddShop(int localId, OnlineShop shop);

    /// <summary>
    /// 同个Nickname是否双存在了
    /// </summary>
    /// <returns></returns>
    bool ExistForShopNickname(int localId, OnlineShop shop, string nickname);

    /// <summary>
    /// 更新账户密码
    /// </summary>
    /// <param name="localId"></param>
    /// <param name="newPassword"></param>
    void UpdatePassword(int localId, string newPassword);

    /// <summary>
    /// 更新是否为自动登录
    /// </summary>
    /// <param name="localId"></param>
    /// <param name="isAutomaticLogin"></param>
    void UpdateAutomaticLogin(int localId, bool isAutomaticLogin);
  }
}
