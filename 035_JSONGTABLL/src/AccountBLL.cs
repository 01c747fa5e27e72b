/*
 * Business layer for the signed-in account and its shops. It sits between the local store reached
 * through IAccountDAL, the remote services reached through ApiClient, and the shared session state
 * kept in AppContext. Update is the login-time sync: it saves the account, reconciles locally
 * saved shop tokens with the shops the server returned, rewrites the local shop list, repairs
 * Shopee parent links and then publishes the result through AppContext.SetAccount. ChangePassword,
 * AddShop and the nickname updates call the server first and write locally only when that call
 * succeeds. Most later methods read the account that AppContext currently holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.API.Contract.Enum;
using JSON.GTA.DAL;
using JSON.GTA.Entity;
using JSON.GTA.Shopee.API;
using JSON.GTA.Utilities;

namespace JSON.GTA.BLL
{
    public class AccountBLL
    {
        /// <summary>
        /// Local store for accounts and shops; every device-side read and write in this class goes
        /// through it.
        /// </summary>
        private readonly IAccountDAL _accountDAL;

        /// <summary>
        /// 初始化 <see cref="AccountBLL"></see> 类的新实例
        /// </summary>
        public AccountBLL()
        {
            // Resolved from the factory once at construction, so each instance keeps the same DAL
            // reference for its whole lifetime.
            _accountDAL = JSON.GTA.DAL.DALFactory.EnsureInstance().CreateAccountDAL();
        }

        /// <summary>
        /// 获取在当前设备所登录过的账户列表
        /// </summary>
        /// <returns></returns>
        public LocalAccount[] GetList()
        {
            return _accountDAL.GetList();
        }

        /// <summary>
        /// 删除设备上的账户数据
        /// </summary>
        /// <param name="localId"></param>
        /// <returns></returns>
        public bool Delete(int localId)
        {
            return _accountDAL.Delete(localId);
        }

        /// <summary>
        /// 更新会员数据
        /// </summary>
        /// <param name="onlineAccount">登录设备账户</param>
        /// <param name="localAccount">登录用户名、密码</param>
        /// <param name="rememberPassword">记住密码</param>
        public void Update(MemberInfo onlineAccount, LocalAccount localAccount, bool rememberPassword)
        {
            // Saves the signed-in account locally and takes back the stored record. Its LocalId
            // keys every shop read and write that follows, so this step must come first.
            localAccount = _accountDAL.ReplaceLocalAccount(onlineAccount, localAccount, rememberPassword);
            // Shops saved on this device in earlier sessions, together with their locally kept
            // tokens; each is matched to the server's shop list by ShopId.
            var sourceShops = _accountDAL.GetSourceShopList(localAccount.LocalId);
            foreach (var item in sourceShops)
            {
                // Shops may be null on the online account; a local shop with no server match gets
                // no token handling in this loop.
                var shop = onlineAccount.Shops?.FirstOrDefault(s => s.Id == item.ShopId);
                // A locally saved token takes priority. It is checked, copied onto the server shop
                // when CheckToken passes, and then pushed back to the server.
                if (!string.IsNullOrWhiteSpace(item.AccessToken))
                {
                    if (shop != null)
                    {
                        // For shop types CheckToken does not list it returns true, so for those
                        // types the local tokens always replace the server's.
                        if (CheckToken(item))
                        {
                            shop.AccessToken = item.AccessToken;
                            shop.RefreshToken = item.RefreshToken;
                        }
                        // The shop is marked valid whether or not the check passed; when it
                        // failed, the tokens sent below are the server's own.
                        shop.IsValidToken = true;
                        // Sends whichever tokens the shop now holds to the server and the open
                        // platform, so both agree with the device.
                        ApiClient.GtaLoginClient(onlineAccount).UpdateToken(new GtaUpdateTokenReq
                        {
                            UpdateType = TokenUpdateType.GtaAndOpenPlatform,
                            AccessToken = shop.AccessToken,
                            RefreshToken = shop.RefreshToken,
                            ShopId = shop.Id
                        });
                    }
                }
                else if (item.Authrized && item.ShopType == ShopType.TaoBao && shop != null)
                {
                    // A ShopType.TaoBao shop that is authorized locally but has no stored token is
                    // still treated as valid; the update carries only the shop id.
                    shop.IsValidToken = true;
                    ApiClient.GtaLoginClient(onlineAccount).UpdateToken(new GtaUpdateTokenReq
                    {
                        UpdateType = TokenUpdateType.GtaAndOpenPlatform,
                        ShopId = shop.Id
                    });
                }
            }
            // Merges the server shops into the local store for this account and returns the ids to
            // reload. From here on the method edits and publishes the reloaded list, not
            // sourceShops.
            var localShopIds = _accountDAL.ReplaceLocalShop(onlineAccount, sourceShops, localAccount.LocalId);
            var shops = _accountDAL.GetLocalShops(localAccount.LocalId, localShopIds);
            // Second pass over the reloaded local shops, copying authorization, tokens and
            // metadata from the matching server shop.
            foreach (var item in shops)
            {
                var shop = onlineAccount.Shops.FirstOrDefault(s => s.Id == item.ShopId);
                if (shop != null)
                {
                    // Server token state is applied only when the account shares tokens or the
                    // shop was already authorized on this device; otherwise the local flag stays
                    // as it is.
                    if (onlineAccount.IsEnableShare || item.Authrized)
                    {
                        // Authorization follows the validity decided in the first loop. A shop
                        // found invalid loses its authorization but keeps its old tokens.
                        item.Authrized = shop.IsValidToken;
                        if (shop.IsValidToken)
                        {
                            item.AccessToken = shop?.AccessToken;
                            item.RefreshToken = shop?.RefreshToken;
                        }
                    }
                }
                // Server metadata overwrites the local copy for every matched shop; unmatched
                // local shops keep their stored values.
                if (shop != null)
                {
                    item.ShopSource = shop.ShopSource;
                    item.ExpirationDate = shop.ExpirationDate;
                    item.ParentShopId = shop.ParentShopId;
                    item.Currency = shop.Currency;
                    //AIB店铺特殊处理
                    if (shop.ShopType != ShopType.AliInternational && shop.ShopType != ShopType.Lazada)
                    {
                        // For ShopType.AliInternational and ShopType.Lazada the site is not taken
                        // from the server, so the locally stored site is kept.
                        item.ShopSite = shop.ShopSite;
                    }
                }
            }

            // The parent repair runs only when the Shopee subset passes IsEmptyAndGreaterThanZero
            // and holds both a Main and a Sub store, and when some Sub store has ParentShopId zero
            // or below.
            if (shops.Where(i => i.ShopType == ShopType.Shopee).IsEmptyAndGreaterThanZero())
            {
                // storeList is a lazy query over shops, and its items are the same objects.
                // ParentShopId values set through it therefore reach AppContext.SetAccount.
                var storeList = shops.Where(i => i.ShopType == ShopType.Shopee);
                if (storeList.Contains(o => o.StoreType == StoreType.Main) &&
                    storeList.Contains(o => o.StoreType == StoreType.Sub))
                {
                    if (storeList.Where(o => o.StoreType == StoreType.Sub && o.ParentShopId <= 0)
                        .IsEmptyAndGreaterThanZero())
                    {
                        var merchant = storeList.Where(o => o.StoreType == StoreType.Main);
                        Dictionary<OnlineShop, List<int>> registerMerchant = new Dictionary<OnlineShop, List<int>>();
                        // Each Main store is asked, with its own access token, for the ids of the
                        // stores under it. A store whose request throws is left out of
                        // registerMerchant.
                        foreach (var m in merchant)
                        {
                            try
                            {
                                //store switch
                                registerMerchant.Add(m, new LoginAPIV2().GetShopListByMerchant(m, m.AccessToken));
                            }
                            catch
                            {
                            }
                        }

                        // Each child id is matched against the local Shopee stores by ShopIdentity
                        // as text; for example, id 123456 matches ShopIdentity "123456". The
                        // matched store is re-parented to that Main store if its ParentShopId
                        // differs, first locally and then on the server.
                        foreach (var item in registerMerchant)
                        {
                            if (item.Value.IsEmptyAndGreaterThanZero())
                            {
                                foreach (var child in item.Value)
                                {
                                    if (storeList.FirstOrDefault(i => i.ShopIdentity == child.ToString()) != null &&
                                        storeList.FirstOrDefault(i => i.ShopIdentity == child.ToString()).ParentShopId !=
                                        item.Key.ShopId)
                                    {
                                        // The local object is changed before the server call. If
                                        // that call throws, the exception leaves Update before
                                        // AppContext.SetAccount runs.
                                        storeList.FirstOrDefault(i => i.ShopIdentity == child.ToString()).ParentShopId =
                                            item.Key.ShopId;

                                        //update info...
                                        try
                                        {
                                            ApiClient.GtaLoginClient(onlineAccount).UpdateParentShopId(new GtaParentShopIdReq
                                            {
                                                ParentShopId = item.Key.ShopId,
                                                ShopId = storeList
                                                    .FirstOrDefault(i => i.ShopIdentity == child.ToString()).ShopId
                                            });
                                        }
                                        catch (Exception)
                                        {
                                            throw;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Publishes the account, its local record and the reconciled shop list as the current
            // session state.
            AppContext.SetAccount(onlineAccount, localAccount, shops);
        }

        /// <summary>
        /// Resolves a plugin assembly file name against the application's execution directory.
        /// </summary>
        static string GetFullPath(string assemblyName)
        {
            return System.IO.Path.Combine(AppUtility.ExecPath, assemblyName);
        }

        /// <summary>
        /// Each listed shop type asks AssemblyUtility for an ICheckToken built from the named type
        /// in that platform's API assembly; the lookup happens on every call.
        /// </summary>
        public bool CheckToken(OnlineShop shop)
        {
            switch (shop.ShopType)
            {
                case ShopType.DhGate:
                    return AssemblyUtility.CreateInstance<ICheckToken>(GetFullPath("JSON.GTA.DHGate.API.dll"), "JSON.GTA.DHGate.API.Shop").CheckTokenIsExpiration(shop);
                case ShopType.Wish:
                    return AssemblyUtility.CreateInstance<ICheckToken>(GetFullPath("JSON.GTA.Wish.API.dll"), "JSON.GTA.Wish.API.LoginAPI").CheckTokenIsExpiration(shop);
                case ShopType.Lazada:
                    return AssemblyUtility.CreateInstance<ICheckToken>(GetFullPath("JSON.GTA.Lazada.API.dll"), "JSON.GTA.Lazada.API.LoginAPI").CheckTokenIsExpiration(shop);
                case ShopType.Shopee:
                    return AssemblyUtility.CreateInstance<ICheckToken>(GetFullPath("JSON.GTA.Shopee.API.dll"), "JSON.GTA.Shopee.API.LoginAPIV2").CheckTokenIsExpiration(shop);
            }
            // Any other shop type counts as passing, which makes Update keep its locally stored
            // tokens.
            return true;
        }

        public void UpdateLastShop(int shopId)
        {
            // The store is written only when the shop actually changes, and the in-memory
            // LastShopId is updated only if that write reports success.
            if (AppContext.LocalAccount.LastShopId != shopId &&
                _accountDAL.UpdateLastShop(AppContext.AccountLocalId, shopId))
            {
                AppContext.LocalAccount.LastShopId = shopId;
            }
        }

        public bool ChangePassword(string newPassword)
        {
            // The server change comes first; if it fails, nothing local is touched and false is
            // returned.
            if (ApiClient.GetMemberClient().ChangePassword(newPassword))
            {
                AppContext.SetAccountPassword(newPassword);
                // The new password is also saved against the local account record.
                _accountDAL.UpdatePassword(AppContext.LocalAccount.LocalId, newPassword);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 修改二级密码
        /// </summary>
        /// <param name="newPassword"></param>
        /// <returns></returns>
        public bool ChangeSecondaryPassword(string newPassword)
        {
            if (ApiClient.GetMemberClient().ChangeSecondaryPassword(newPassword))
            {
                // On success only the session copy changes; the secondary password is not written
                // to the local store.
                AppContext.SetAccountSecondaryPassword(newPassword);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 更新是否自动登录
        /// </summary>
        /// <param name="isAutomaticLogin"></param>
        /// <returns></returns>
        public bool UpdateAutomaticLogin(bool isAutomaticLogin)
        {
            // The DAL result is not consulted; true is returned once the write call returns.
            _accountDAL.UpdateAutomaticLogin(AppContext.LocalAccount.LocalId, isAutomaticLogin);
            return true;
        }

        /// <summary>
        /// 添加店铺就行授权
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public bool AddShop(OnlineShop shop)
        {
            // A null shop is rejected before any server call.
            if (shop == null)
                return false;
            GtaShop localShop;
            // Registers the shop with the server, always flagged as holding a valid token. A null
            // reply means the bind failed, and nothing is saved locally.
            if ((localShop = ApiClient.GtaLoginClient(ApiClient.GetMemberInfo()).ShopBind(new GtaShop
            {
                ShopType = shop.ShopType,
                ShopIdentity = shop.ShopIdentity,
                NickName = shop.Nickname,
                ShopRefreshToken = shop.RefreshToken,
                ShopAccessToken = shop.AccessToken,
                Currency = shop.Currency,
                ShopSite = shop.ShopSite,
                StoreType = shop.StoreType,
                ParentShopId = shop.ParentShopId,
                IsValidToken = true,
            })) != null)
            {
                // The id assigned by the server becomes the shop's ShopId; Wish shops also record
                // it as WishLocalId.
                shop.SetShopId(localShop.Id);
                if (shop.ShopType == ShopType.Wish)
                {
                    shop.WishLocalId = localShop.Id;
                }
                return addShop(shop);
            }
            return false;
        }

        /// <summary>
        /// Saves a shop locally without the server bind that AddShop performs.
        /// </summary>
        public bool AddWish(OnlineShop shop)
        {
            return addShop(shop);
        }

        /// <summary>
        /// 保存新授权的卖家。
        /// </summary>
        /// <param name="shop">表示新授权的卖家。</param>
        /// <returns>如果本地保存成功则返回“真”，否则返回“假”。</returns>
        private bool addShop(OnlineShop shop)
        {
            // Wish shops are grouped under one parent entry keyed by AppContext.WishLocalParentId.
            // On first use that parent is saved locally and added to AssociatedShops, before the
            // child is saved.
            if (shop.ShopType == ShopType.Wish)
            {
                #region 判断是否存在Wish父级店铺，不存在则先新增父级店铺
                if (!AppContext.AssociatedShops.Contains(s => s.ShopId == AppContext.WishLocalParentId))
                {
                    OnlineShop parentWish = new OnlineShop(AppContext.WishLocalParentId, ShopType.Wish, Lang.WishTitle);
                    parentWish.Nickname = Lang.WishTitle;
                    if (_accountDAL.AddShop(AppContext.AccountLocalId, parentWish))
                    {
                        AppContext.AssociatedShops.AddForThread(parentWish);
                    }
                } 
                #endregion
            }
            //加入关联店铺列表
            shop.Authrized = true;
            // Authrized is already true on the object before saving, so it stays true even when
            // the save returns false.
            if (_accountDAL.AddShop(AppContext.AccountLocalId, shop))
            {
                if (shop.ShopType == ShopType.Wish)
                {
                    // A Wish shop already listed under the same ShopIdentity is replaced in place
                    // without raising OnShopChange; a new one is appended and the event fires.
                    // Shops of other types are always appended and always fire it.
                    if (AppContext.AssociatedShops.Contains(s => s.ShopIdentity == shop.ShopIdentity))
                    {
                        AppContext.AssociatedShops.InsertOrReplaceForThread(shop, (x, y) => x.ShopIdentity == y.ShopIdentity);
                    }
                    else
                    {
                        AppContext.AssociatedShops.AddForThread(shop);
                        AppContext.OnShopChange();
                    }
                }
                else
                {
                    AppContext.AssociatedShops.AddForThread(shop);
                    AppContext.OnShopChange();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// 店铺昵称是否重复
        /// </summary>
        /// <returns>重复返回true；否则返回false</returns>
        public bool ExistForShopNickname(OnlineShop shop, string nickname)
        {
            // The DAL performs the check for the local account that AppContext currently holds.
            return _accountDAL.ExistForShopNickname(AppContext.AccountLocalId, shop, nickname);
        }

        /// <summary>
        /// 更新店铺的令牌
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public bool UpdateShopForToken(OnlineShop shop)
        {
            //本地数据更新
            shop.Authrized = true;
            // The in-memory shop is marked authorized and visible before the server token update,
            // whose result is not checked.
            shop.IsDisplay = true;
            ApiClient.GtaLoginClient(ApiClient.GetMemberInfo()).UpdateToken(new GtaUpdateTokenReq()
            {
                AccessToken = shop.AccessToken,
                RefreshToken = shop.RefreshToken,
                ShopId = shop.ShopId,
                UpdateType = TokenUpdateType.GtaAndOpenPlatform,
            });
            // A shop with source Enterprises is switched to FreeTrail on the object and on the
            // server before the local save.
            if (shop.ShopSource == ShopSource.Enterprises)
            {
                shop.ShopSource = ShopSource.FreeTrail;
                ApiClient.GtaLoginClient(ApiClient.GetMemberInfo()).UpdateShopSource(new List<int> { shop.ShopId });
            }
            // The return value reflects only the local save.
            return _accountDAL.UpdateShopForToken(AppContext.AccountLocalId, shop);
        }
        /// <summary>
        /// 更新首页店铺显隐和排序
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="isDisplay"></param>
        /// <returns></returns>
        public bool UpdateShopForDisplayAndSort(OnlineShop shop, bool isDisplay, int sort,bool IsFrequentlyShop)
        {
            // Display flag, sort order and frequently-used flag are stored only locally for the
            // current account; no server call is made.
            return _accountDAL.UpdateShopForDisplayAndSort(AppContext.AccountLocalId, shop, isDisplay, sort,IsFrequentlyShop);
        }
        /// <summary>
        /// 更新店铺地址库Id
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="addressId"></param>
        /// <returns></returns>
        public bool UpdateShopForAddressId(OnlineShop shop, int? addressId)
        {
            return _accountDAL.UpdateShopForAddressId(AppContext.AccountLocalId, shop, addressId);
        }
        /// <summary>
        /// 更新店铺的昵称。
        /// </summary>
        /// <param name="shop">表示要更新昵称的卖家。</param>
        /// <returns>如果更新成功则返回“真”，否则返回“假”。</returns>
        public bool UpdateShopForNickname(OnlineShop shop, string nickname)
        {
            // Validation runs before any call. A null or empty nickname throws
            // ArgumentNullException, and a nickname already in use throws ArgumentException with
            // Lang.RepeatShopNickName.
            if (string.IsNullOrEmpty(nickname))
                throw new ArgumentNullException("nickname");
            if (ExistForShopNickname(shop, nickname))
                throw new ArgumentException(Lang.RepeatShopNickName);

            // && short-circuits, so the local nickname is written only after the server accepts
            // it.
            return ApiClient.GetShopClient().UpdateNickname(shop.ShopId, nickname)
                && _accountDAL.UpdateShopForNickname(AppContext.AccountLocalId, shop, nickname);
        }

        /// <summary>
        /// 更新店铺的昵称。
        /// </summary>
        /// <param name="shop">表示要更新昵称的卖家。</param>
        /// <returns>如果更新成功则返回“真”，否则返回“假”。</returns>
        public bool UpdateShopForName(OnlineShop shop, string nickname, string displayName)
        {
            if (string.IsNullOrEmpty(nickname))
                throw new ArgumentNullException("nickname");
            if (ExistForShopNickname(shop, nickname))
                throw new ArgumentException(Lang.RepeatShopNickName);
            // DisplayName is set only on the in-memory shop, and only after the server accepts
            // both names; the local write passes just the nickname.
            if (ApiClient.GetShopClient().UpdateNickname2(shop.ShopId, nickname, displayName))
            {
                shop.DisplayName = displayName;
                return _accountDAL.UpdateShopForNickname(AppContext.AccountLocalId, shop, nickname);
            }
            return false;
        }

        /// <summary>
        /// 更新店铺的个人信息。
        /// </summary>
        /// <param name="shop">表示要更新个人信息的店铺。</param>
        /// <param name="setting">表示一个需要更新的店铺设置。</param>
        /// <returns>如果更新成功则返回“真”，否则返回“假”。</returns>
        public bool UpdateShopForSetting(OnlineShop shop, IShopSetting setting)
        {
            return _accountDAL.UpdateShopForSetting(AppContext.AccountLocalId, shop, setting);
        }

        /// <summary>
        /// 服务器取消授权店铺及清除本地授权令牌数据
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public bool DeauthorizeShop(OnlineShop shop)
        {
            // With sharing enabled, the server-held token is revoked as well. The local
            // deauthorization runs in every case and alone decides the result.
            if (AppContext.OnlineAccount.IsEnableShare)
            {
                ApiClient.GtaLoginClient(ApiClient.GetMemberInfo()).UpdateToken(new GtaUpdateTokenReq()
                {
                    UpdateType = TokenUpdateType.GtaServer,
                    ShopId = shop.ShopId
                });
            }

            return _accountDAL.DeauthorizeShop(AppContext.AccountLocalId, shop);
        }
    }
}
