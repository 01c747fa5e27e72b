/*
 * Keeps, for one shop, the list of Wish stores bound to the logged-in account, and lets the UI
 * bind to it. Instances are cached per ShopId. BeginInitialize moves stored stores into the
 * account, and EndInitialize (also run on AppContext.ShopChange) rebuilds SPDatas from
 * AppContext.AssociatedShops. Setting SPDatas also rebuilds ShopDatas, and UpEnableShop derives
 * EnableShop, which raises OnEnableShopChange. The bind, reauthorize, refresh, import and
 * enable-toggle paths get tokens from the shared LoginAPI, write through
 * IShopDAL.InsertOrUpdateShop, then patch SPDatas and recompute EnableShop. Most members read
 * SPDatas without a null check, so EndInitialize must run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Wish.API;
using JSON.GTA.Wish.DAL;
using JSON.GTA.Wish.IDAL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.API.Contract;
using System.Collections.ObjectModel;

namespace JSON.GTA.Wish.BLL
{
    public class ShopBLL : INotifyPropertyChanged, IShopAuth
    {
        /// <summary>
        /// One static LoginAPI serves every instance as well as the static Authorization and
        /// ShopBind methods.
        /// </summary>
        private static readonly LoginAPI _loginAPI = new LoginAPI();

        private readonly IShopDAL _shopDAL;

        /// <summary>
        /// Private, so CreateInstance is the only way to build one. The ShopChange subscription
        /// makes every cached instance rebuild its lists whenever the associated shops change.
        /// </summary>
        private ShopBLL(OnlineShop currentShop)
        {
            _currentShop = currentShop;
            _shopDAL = DALFactory.CreateShopDAL(currentShop);
            AppContext.ShopChange += new EventHandler(AppContext_ShopChange);
        }

        private void AppContext_ShopChange(object sender, EventArgs e)
        {
            // Rebuilds only from AppContext.AssociatedShops; the DAL is not read again here.
            EndInitialize(shopConverter());
        }

        #region 单实例

        /// <summary>
        /// Cache of instances keyed by the shop's ShopId widened to long.
        /// </summary>
        private static readonly Dictionary<long, ShopBLL> _instances = new Dictionary<long, ShopBLL>();

        public static ShopBLL CreateInstance(OnlineShop currentShop)
        {
            // The lock makes concurrent requests for the same ShopId share one instance. On a
            // cache hit the passed currentShop is ignored, so the first OnlineShop seen for an id
            // stays bound to that instance.
            lock (_instances)
            {
                ShopBLL instance;
                if (!_instances.TryGetValue((long)(currentShop.ShopId), out instance))
                {
                    instance = new ShopBLL(currentShop);
                    _instances[currentShop.ShopId] = instance;
                }
                return instance;
            }
        }

        #endregion

        #region 干净

        private OnlineShop _currentShop;
        /// <summary>
        /// Reads the stores the DAL holds for the account and registers each one with the shop
        /// client. A store is added to the account only when that returns a positive local id;
        /// others stay in the DAL untouched. The result comes from AssociatedShops, not from the
        /// rows read here.
        /// </summary>
        public WishShop[] BeginInitialize()
        {
            WishShop[] shops = _shopDAL.GetShop(AppContext.AccountId);

            if (shops.IsEmptyAndGreaterThanZero())
            {
                AccountBLL account = new AccountBLL();
                foreach (WishShop shop in shops)
                {
                    int localShopId = ApiClient.GetShopClient().AddWishShop(ShopType.Wish, shop.ShopMerchantId, shop.ShopName, shop.RefreshToken, shop.Currency);
                    if (localShopId > 0)
                    {
                        var oldId = account.AddWish(new OnlineShop(localShopId, ShopType.Wish, shop.ShopMerchantId)
                        {
                            Nickname = shop.ShopName,
                            WishLocalId = shop.ShopSeqID,
                            IsDisplay = shop.IsEnable,
                            RefreshToken = shop.RefreshToken,
                            AccessToken = shop.ShopToken,
                        });
                        // When AddWish reports true, the DAL row with that ShopSeqID is deleted,
                        // so the store then exists only through the account.
                        if (oldId)
                            _shopDAL.DeleteShop(shop.ShopSeqID);
                    }
                }
            }
            return shopConverter();
        }
        /// <summary>
        /// Maps associated shops of type Wish into WishShop objects and skips the entry whose
        /// ShopId equals WishLocalParentId. Example: a parent Wish shop 5, a Wish shop 7 and a shop
        /// 9 of another type give one WishShop, for 7.
        /// </summary>
        private static WishShop[] shopConverter()
        {
            List<WishShop> list = new List<WishShop>();
            foreach (var item in AppContext.AssociatedShops)
            {
                if (item.ShopType == ShopType.Wish && item.ShopId != AppContext.WishLocalParentId)
                {
                    list.Add(new WishShop()
                    {
                        Currency = item.Currency,
                        IsAuthorization = item.Authrized,
                        IsEnable = item.IsDisplay,
                        LoginMemberId = AppContext.AccountId,
                        RefreshToken = item.RefreshToken,
                        ShopToken = item.AccessToken,
                        ShopName = item.Nickname,
                        ShopMerchantId = item.ShopIdentity,
                        ShopSeqID = item.WishLocalId,
                        ShopId = item.ShopId
                    });
                }
            }
            return list.ToArray();
        }
        public void EndInitialize(WishShop[] datas)
        {
            if (datas != null)
            {
                // Assigning a new collection triggers the SPDatas setter, which also rebuilds
                // ShopDatas.
                SPDatas = new ObservableCollection<WishShop>(datas);
            }
            else
            {
                // A null input still gives an empty collection, so SPDatas is non-null after
                // EndInitialize.
                SPDatas = new ObservableCollection<WishShop>();
            }
            UpEnableShop();
        }

     

        /// <summary>
        /// 旧的平台入口（IntoPlatformCommand）登录店铺：店铺的 Token 仍有效且属于本店
        /// </summary>
        bool IShopAuth.Login(ONLINE_SHOP shop)
        {
            // A missing shop or a blank token returns false without calling the server.
            if (shop == null || string.IsNullOrWhiteSpace(shop.SHOP_AccessToken))
                return false;
            var wishShop = new WishShop { ShopToken = shop.SHOP_AccessToken };
            try
            {
                // The merchant id is read from wishShop after validation, so the token must both
                // be accepted and belong to the same SHOP_IDENTITY.
                return ValidationToken(wishShop) && wishShop.ShopMerchantId == shop.SHOP_IDENTITY;
            }
            catch (Exception)
            {
                // 服务器拒绝了 Token（失效或不认识）
                return false;
            }
        }

        public bool ValidationToken(WishShop shop)
        {
            return _loginAPI.ValidationToken(shop);
        }
        public bool GetShopToken(WishShop shop)
        {
            return _loginAPI.GetToken(shop);
        }

        /// <summary>
        /// Exchanges an authorization code for tokens. The merchant check runs before the GetToken
        /// result is looked at, so a mismatched or empty merchant id throws even when the exchange
        /// failed. On success it writes the tokens and currency into currentShop and into the
        /// matching store of the parent instance, then returns true.
        /// </summary>
        public static bool Authorization(OnlineShop currentShop, string authorizationCode)
        {
            var tmp = new WishShop() { Code = authorizationCode };
            var result = _loginAPI.GetToken(tmp);
            if (tmp.ShopMerchantId != currentShop.ShopIdentity)
            {
                throw new Exception("授权的店铺账号(" + tmp.ShopMerchantId + ")与当前店铺账号(" + currentShop.ShopIdentity + ")不一致");
            }
            if (result)
            {
                currentShop.AccessToken = tmp.ShopToken;
                currentShop.RefreshToken = tmp.RefreshToken;
                currentShop.Currency = tmp.Currency;
                // The parent instance is the one cached for the associated shop whose ShopId
                // equals WishLocalParentId. Its SPDatas entry is found by merchant id.
                var wishShop = ShopBLL.CreateInstance(AppContext.AssociatedShops.FirstOrDefaultForThread(s => s.ShopId == AppContext.WishLocalParentId));
                if(wishShop.SPDatas.IsEmptyAndGreaterThanZero())
                {
                    var shop = wishShop.SPDatas.FirstOrDefaultForThread(s => s.ShopMerchantId == currentShop.ShopIdentity);
                    if(shop!=null)
                    {
                        shop.RefreshToken = tmp.RefreshToken;
                        shop.ShopToken = tmp.ShopToken;
                    }
                }
                return true;
            }
            return false;
        }

        
        #endregion

        #region 属性
        private bool _isWaiting;

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged;
        /// Message below does the same.
        /// </summary>
        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                }
                OnPropertyChanged("IsWaiting");
            }
        }

        private string _message;

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                }
                OnPropertyChanged("Message");
            }
        }
        public event EventHandler OnEnableShopChange;
        private ObservableCollection<WishShop> _enableShop;

        /// <summary>
        /// The event fires only when a different collection reference is set. UpEnableShop always
        /// builds a new collection, so each call to it fires both notifications.
        /// </summary>
        public ObservableCollection<WishShop> EnableShop
        {
            get { return _enableShop; }
            set
            {
                if (_enableShop != value)
                {
                    _enableShop = value;
                    OnPropertyChanged("EnableShop");
                    if (OnEnableShopChange != null)
                            OnEnableShopChange(this, EventArgs.Empty);
                 }
            }
        }
        public void UpEnableShop()
        {
            // Example: three stores with IsEnable true, false and true leave two stores in
            // EnableShop.
            List<WishShop> shops = SPDatas.Where(d => d.IsEnable == true).ToList();
            EnableShop = new ObservableCollection<WishShop>(shops);
        }
        private ObservableCollection<WishShop> _datas;
        /// <summary>
        /// ShopDatas is rebuilt from WishShop.Copy of each item only when a new collection is
        /// assigned. Adding items to SPDatas later does not reach ShopDatas, which is why
        /// importShop adds to both lists. Assigning null would fail in the foreach.
        /// </summary>
        public ObservableCollection<WishShop> SPDatas
        {
            get { return _datas; }
            set
            {
                if (_datas != value)
                {
                    _datas = value;
                    OnPropertyChanged("SPDatas");
                    List<WishShop> shopList = new List<WishShop>();
                    foreach (var item in SPDatas)
                    {
                        shopList.Add(WishShop.Copy(item));
                    }
                    ShopDatas = new ObservableCollection<WishShop>(shopList);

                }
            }
        }

        private ObservableCollection<WishShop> _shopDatas;

        /// <summary>
        /// 返回绑定窗口相关店铺用
        /// </summary>
        public ObservableCollection<WishShop> ShopDatas
        {
            get
            {
                return _shopDatas;
            }
            set
            {
                if (_shopDatas != value)
                {
                    _shopDatas = value;
                }
                OnPropertyChanged("ShopDatas");
            }
        }
        /// <summary>
        /// importShop removes stores from this collection, so it must be assigned before ImportShop
        /// runs.
        /// </summary>
        private ObservableCollection<WishShop> _wishOldShopDatas;

        public ObservableCollection<WishShop> WishOldShopDatas
        {
            get
            {
                return _wishOldShopDatas;
            }
            set
            {
                if (_wishOldShopDatas != value)
                {
                    _wishOldShopDatas = value;
                    OnPropertyChanged("WishOldShopDatas");
                }
            }
        }
        #endregion

        /// <summary>
        /// Checks run in a fixed order: the entity's Error, a duplicate store name, token exchange,
        /// token validation, then a duplicate merchant id. The merchant id is only known after the
        /// token calls, so that check comes last. Failures are shown in a message box and not
        /// rethrown.
        /// </summary>
        public void InsertShop(WishShop shop)
        {
            try
            {
                IsWaiting = true;
                if (string.IsNullOrWhiteSpace(shop.Error))
                {
                    if (SPDatas.FirstOrDefault(i => i.ShopName == shop.ShopName) == null)
                    {
                        if (GetShopToken(shop))
                        {
                            if (ValidationToken(shop))
                            {
                                if (SPDatas.FirstOrDefault(i => i.ShopMerchantId == shop.ShopMerchantId) == null)
                                {
                                    // The new ShopSeqID is one more than the current maximum. For
                                    // example, ids 1, 2 and 4 give 5.
                                    shop.ShopSeqID = GetMaxShopSeqID();
                                    shop.LoginMemberId = AppContext.AccountId;
                                    _shopDAL.InsertOrUpdateShop(shop);
                                    SPDatas.AddForThread(shop);
                                    UpEnableShop();
                                }
                                else
                                {
                                    throw new Exception(WishLang.RepeatBinding);
                                }
                            }
                            else
                            {
                                throw new Exception(WishLang.AuthorizationInvalid);
                            }
                        }
                        else
                        {
                            throw new Exception(WishLang.AuthorizationFailure);
                        }
                    }
                    else
                    {
                        throw new Exception(WishLang.RepeatShopName);
                    }
                }
                else
                {
                    throw new Exception(shop.Error);
                }
                IsWaiting = false;
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex);
            }
            finally
            {
                // The finally block clears IsWaiting on both success and failure.
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Turns an authorization code into an unsaved OnlineShop with id 0 that carries the
        /// merchant id, tokens and currency. It throws AuthorizationFailure if the exchange fails
        /// and AuthorizationInvalid if validation fails.
        /// </summary>
        public static OnlineShop ShopBind(string authorizationCode)
        {
            WishShop wishShop = new WishShop();
            wishShop.Code = authorizationCode;
            if(_loginAPI.GetToken(wishShop))
            {
                if(_loginAPI.ValidationToken(wishShop))
                {
                    return new OnlineShop(0, ShopType.Wish, wishShop.ShopMerchantId)
                    {
                        RefreshToken = wishShop.RefreshToken,
                        AccessToken = wishShop.ShopToken,
                        Currency = wishShop.Currency
                    };
                }
                throw new Exception(WishLang.AuthorizationInvalid);
            }
            throw new Exception(WishLang.AuthorizationFailure);
        }

        /// <summary>
        /// Unlike InsertShop, exceptions reach the caller; only IsWaiting is reset. The new tokens
        /// are saved only if the stored store with the same ShopSeqID has the same merchant id, so
        /// a different merchant account cannot replace it.
        /// </summary>
        public void AgainAuthorization(WishShop shop)
        {
            try
            {
                IsWaiting = true;
                if (string.IsNullOrWhiteSpace(shop.Error))
                {
                    if (GetShopToken(shop))
                    {
                        if (ValidationToken(shop))
                        {
                            if (SPDatas.FirstOrDefault(s => s.ShopSeqID == shop.ShopSeqID).ShopMerchantId == shop.ShopMerchantId)
                            {
                                updateShop(shop);
                            }
                            else
                            {
                                throw new Exception(WishLang.ShopAuthorizationDisagreement);
                            }
                        }
                        else
                        {
                            throw new Exception(WishLang.AuthorizationInvalid);
                        }
                    }
                    else
                    {
                        throw new Exception(WishLang.AuthorizationFailure);
                    }
                }
                else
                {
                    throw new Exception(shop.Error);
                }
                IsWaiting = false;
            }
            finally
            {
                IsWaiting = false;
            }
        }

        /// <summary>
        /// Does nothing unless the DAL write succeeds. It replaces the SPDatas entry by ShopSeqID
        /// and copies the name and token onto the ShopDatas entry, which must exist because First
        /// throws otherwise. Products of this shop that point at the same ShopSeqID are then
        /// switched to the new object. With the event raised through UpEnableShop, listeners
        /// receive OnEnableShopChange twice.
        /// </summary>
        private void updateShop(WishShop shop)
        {
            if (_shopDAL.InsertOrUpdateShop(shop))
            {
                SPDatas.InsertOrReplaceForThread(shop, (x, y) => x.ShopSeqID == y.ShopSeqID);
                var sysShop = ShopDatas.First(s => s.ShopSeqID == shop.ShopSeqID);
                sysShop.ShopName = shop.ShopName;
                sysShop.ShopToken = shop.ShopToken;
                UpEnableShop();
                var product = ProductBLL.CreateInstances(_currentShop);
                if (product.Datas != null)
                {
                    foreach (var item in product.Datas)
                    {
                        if (item.Shop != null && item.Shop.ShopSeqID == shop.ShopSeqID)
                        {
                            item.Shop = shop;
                        }
                    }
                }
                if (OnEnableShopChange != null)
                        OnEnableShopChange(this, EventArgs.Empty);

            }
        }

        public bool GetVerify()
        {
            // Always true while no store is bound, so the first store never needs module
            // verification.
            return SPDatas.Count < 1 || JSON.GTA.BLL.VerifyHelper.Verify(JSON.GTA.API.Contract.Modules.Spoc, false, true);
        }

        public void ImportShop(WishShop[] shops)
        {
            try
            {

                // The loop stops at the first store that fails verification. Stores imported
                // before that stay imported.
                for (int i = 0; i < shops.Length; i++)
                {
                    if (!GetVerify())
                    {
                        break;
                    }
                    importShop(shops[i]);
                }
                // Orders and products are refreshed once, after the loop, even if it stopped
                // early.
                OrderBLL.CreateInstance(_currentShop).UpEnableDatas();
                ProductBLL.CreateInstances(_currentShop).UpdateEnableProducts(SPDatas.ToArray());
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Adds the same object to SPDatas and ShopDatas, not a copy, and only after the DAL write
        /// succeeds.
        /// </summary>
        private void importShop(WishShop shop)
        {
            shop.LoginMemberId = AppContext.AccountId;
            if (_shopDAL.InsertOrUpdateShop(shop))
            {
                SPDatas.AddForThread(shop);
                ShopDatas.AddForThread(shop);
                UpEnableShop();
                WishOldShopDatas.RemoveForThread(shop);
            }
        }

        public void RefreshShopToken(WishShop shop)
        {
            try
            {
                // The login API refreshes the tokens on shop, and updateShop then saves them and
                // updates the lists and products.
                _loginAPI.RefreshToken(shop);
                updateShop(shop);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void ModifyShops(WishShop[] modifyShops)
        {
            try
            {
                IsWaiting = true;
                foreach (WishShop item in modifyShops)
                {
                    ExecModifyShop(item);
                }
            }
            finally
            {
                IsWaiting = false;
            }
        }

        private void ExecModifyShop(WishShop modifyShop)
        {
            // Only a change of IsEnable is acted on; other edited fields of an entry whose enabled
            // state is unchanged are not saved. Each changed store triggers its own order and
            // product refresh.
            if (SPDatas.FirstOrDefault(i => i.ShopSeqID == modifyShop.ShopSeqID).IsEnable != modifyShop.IsEnable)
            {
                UpdateShop(modifyShop);
                OrderBLL.CreateInstance(_currentShop).UpEnableDatas();
                ProductBLL.CreateInstances(_currentShop).UpdateEnableProducts(SPDatas.ToArray());
            }
        }
        /// <summary>
        /// Unlike updateShop, this leaves ShopDatas and product references as they are.
        /// </summary>
        public void UpdateShop(WishShop shop)
        {
            if (_shopDAL.InsertOrUpdateShop(shop))
            {
                SPDatas.InsertOrReplaceForThread(shop, (x, y) => x.ShopSeqID == y.ShopSeqID);
                UpEnableShop();
            }
        }

        private int GetMaxShopSeqID()
        {
            // Returns 1 when there are no stores or SPDatas is not set yet.
            if (SPDatas != null && SPDatas.Count() > 0)
            {
                return SPDatas.Max(s => s.ShopSeqID) + 1;
            }
            return 1;
        }

        #region INotifyPropertyChanged 成员
        /// <summary>
        /// NonSerialized keeps the subscribed handlers out of serialization.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
