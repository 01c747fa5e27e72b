/*
 * Singleton controller for Ali shops that stores an authorization code, checks it through
 * IDataErrorInfo, and uses it to bind a new shop or log an existing shop in through SdkAliLogin.
 * Both shop templates clear the code, so Add and Login throw until Authorize stores a fresh one.
 * The class also builds the pages behind each navigation menu. It also builds the product,
 * category-tree and attribute lists from the Ali DAL, BLL and API classes, keeping all per-shop
 * data in those classes rather than in the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Commands;
using JSON.GTA.Entity;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Threading.Tasks;
using JSON.GTA.LoginCore;
using Menus = JSON.GTA.API.Contract.NavigationMenus;

namespace JSON.GTA.Ali
{
    public class AliShopContrller : IShopContrller, IDataErrorInfo, INotifyPropertyChanged
    {
        /// <summary>
        /// The attribute goes on the compiler-generated delegate field, so serializing the
        /// controller does not try to serialize the event's subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The only instance, created once when the type is initialized; callers reach it through
        /// Current because the constructor is private.
        /// </summary>
        private static readonly IShopContrller _current = new AliShopContrller();

        public static IShopContrller Current
        {
            get { return _current; }
        }
        private readonly AliLogin _aliLogin = new AliLogin();
        /// <summary>
        /// 防止外部实例化
        /// </summary>
        private AliShopContrller() { }
        /// <summary>
        /// Clears the authorization code, so a newly opened add dialog starts with Error set until
        /// Authorize supplies a new code.
        /// </summary>
        public object CreateAddShopDataTemplate()
        {
            authorizationCode = string.Empty;
            var returnValue = Application.LoadComponent(new Uri("/JSON.GTA.Ali;component/AddShopDataTemplate.xaml", UriKind.Relative)) as System.Windows.DataTemplate;
            return returnValue;
        }

        /// <summary>
        /// Clears the code for the same reason, so a login cannot reuse a code from an earlier
        /// authorization.
        /// </summary>
        public object CreateLoginDataTemplate(RequireLoginEventArgs requireLoginEventArgs)
        {
            authorizationCode = string.Empty;

            var returnValue = Application.LoadComponent(new Uri("/JSON.GTA.Ali;component/LoginShopDataTemplate.xaml", UriKind.Relative)) as System.Windows.DataTemplate;
            return returnValue;
        }

        private string authorizationCode;
        public string AuthorizationCode
        {
            get
            {
                return this.authorizationCode;
            }
            set
            {
                // Raises PropertyChanged only when the value actually changes, so bindings do not
                // refresh on repeated identical assignments.
                if (this.authorizationCode != value)
                {
                    this.authorizationCode = value;
                    OnPropertyChanged("AuthorizationCode");
                }
            }
        }

        public string GetTitle(OnlineShop shop)
        {
            return string.Format(lang.AliLoginTitle, shop.Nickname, shop.ShopIdentity);
        }

        /// <summary>
        /// Takes the first pair from GetShopAuthrize: its key becomes the authorization code, and
        /// its value comes back as the message of a thrown exception, so this method never returns
        /// normally. In the message, AeCallback gains a type parameter whose ? and = are
        /// percent-encoded twice (%253F, %253D).
        /// </summary>
        public void Authorize()
        {
            var ConfigKeyValuePair = SdkAliLogin.GetShopAuthrize();
            AuthorizationCode = ConfigKeyValuePair.FirstOrDefault().Key;
            throw new System.Exception(ConfigKeyValuePair.FirstOrDefault().Value.Replace("AeCallback", "AeCallback%253Ftype%253DGTA"));
        }

        public bool Login(RequireLoginEventArgs loginEventArgs)
        {
            // Error is non-empty whenever AuthorizationCode is empty, so Authorize must have run
            // first.
            if (!string.IsNullOrEmpty(this.Error))
            {
                throw new ArgumentException(Error);
            }

            var account = SdkAliLogin.QueryAuthrizeStatus(AuthorizationCode);

            // The seller profile's quotation currency is the default, and the product-country
            // currency replaces it whenever that lookup returns non-null.
            if (!string.IsNullOrEmpty(account.Identity) && account.Identity == loginEventArgs.Shop.ShopIdentity)
            {
                var currency = SdkAliLogin.GetSellerProfile(account.Identity)?.QuotationCurrency;
                var quotationCurrency = SdkAliLogin.GetProductCountryCurrency(account.Identity, loginEventArgs.Shop);
                if (quotationCurrency != null)
                {
                    currency = quotationCurrency;
                }

                loginEventArgs.Shop.Authrized = true;
                loginEventArgs.Shop.Currency = currency;
                loginEventArgs.Result = true;
                return true;
            }
            // Reached when the identity is empty or differs from the shop's. It throws unless both
            // are equal, so false is returned only when the identity and ShopIdentity are the same
            // empty value, for example both null.
            if (account.Identity != loginEventArgs.Shop.ShopIdentity)
            {
                throw new Exception("授权账号" + account.Identity + "与当前绑定店铺" + loginEventArgs.Shop.ShopIdentity + "不一致，请重新授权！");
            }
            loginEventArgs.Result = false;
            return false;
        }

        public GtaNotice[] GetLogisticsGetannouncement(OnlineShop currentShop)
        {

            return LogisticsQmApi.Current.GetLogisticsGetannouncement(currentShop);
        }

        public OnlineShop Add()
        {
            if (!string.IsNullOrEmpty(this.Error))
            {
                throw new ArgumentException(Error);
            }

            var account = SdkAliLogin.QueryAuthrizeStatus(AuthorizationCode);

            // An empty identity means the authorization has not finished, and the caller gets null
            // instead of a shop.
            if (string.IsNullOrEmpty(account.Identity)) return null;

            var shop = new OnlineShop(0, ShopType.Ali, account.Identity);
            shop.AccessToken = account.AccessToken;
            shop.RefreshToken = account.RefreshToken;
            shop.Nickname = account.Identity;

            var shops = SdkAliLogin.GetShops(account.AccessToken, account.Identity);
            // When the account already lists shops, each one gets the account's refresh token and
            // the first is returned. The currency steps below are then skipped.
            if (shops.IsEmptyAndGreaterThanZero())
            {
                foreach (var t in shops)
                {
                    t.RefreshToken = account.RefreshToken;
                }
                return shops.FirstOrDefault();
            }

            var currency = SdkAliLogin.GetSellerProfile(account.Identity).QuotationCurrency;
            var quotationCurrency = SdkAliLogin.GetProductCountryCurrency(account.Identity, shop);
            if (quotationCurrency != null)
            {
                currency = quotationCurrency;
            }
            // When neither lookup yields a currency, a modal picker runs on the UI thread.
            // Dispatcher.Invoke waits for it to close, and if it is cancelled the currency stays
            // blank.
            if (string.IsNullOrWhiteSpace(currency))
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SmtShopCurrencySelect select = new SmtShopCurrencySelect();
                    var result = select.ShowDialog();
                    if (result == true)
                    {
                        currency = select.SelectCurrency.ToString();
                    }
                }));
            }
            shop.Currency = currency;


            shop.Authrized = true;
            return shop;
        }

        public IShopSetting CreateDefaultShopSetting()
        {
            return new AliShopSetting();
        }

        /// <summary>
        /// Only these six menus have pages; any other value, including Logistics and OrderManage
        /// from the menu list, returns null.
        /// </summary>
        public Page CreateNewPage(OnlineShop currentShop, NavigationMenus navigationMenu)
        {
            switch (navigationMenu)
            {
                case Menus.MonitorManage:
                    return new ProductsManage(currentShop);
                case Menus.MsOrderManage:
                    return new MSOrderManage(currentShop);
                case Menus.MarketingManage:
                    return new MarketingManage(currentShop);
                case Menus.IssueManage:
                    return new IssueManage();
                case Menus.TradeManage:
                    return new TradeManage(currentShop);
                case Menus.ImageManage:
                    return new ImageManage(currentShop, false);
                default:
                    return null;
            }
        }

        public bool Login(OnlineShop shop)
        {
            return AliShopBLL.Current.Login(shop);
        }

        public string Error
        {
            get
            {
                // The indexer ignores the column name, so this reports the authorization-code
                // check.
                return this["AuthorizationCode"];
            }
        }

        public NavigationMenus[] NavigationMenus
        {
            get
            {
                return _navigationMenus;
            }
        }

        private static readonly NavigationMenus[] _navigationMenus = new NavigationMenus[]
            {
                Menus.Logistics,
                Menus.MonitorManage,
                Menus.MsOrderManage,
                Menus.OrderManage,
                Menus.MarketingManage,
                Menus.IssueManage,
                Menus.TradeManage,
                Menus.ImageManage
            };

        private static readonly NavigationMenus[] _navigationMenusNoMsOrder = new NavigationMenus[]
            {
                Menus.Logistics,
                Menus.MonitorManage,
                Menus.PurchaseManage,
                Menus.OrderManage,
                Menus.MarketingManage,
                Menus.IssueManage,
                Menus.TradeManage,
                Menus.ImageManage
            };

        /// <summary>
        /// Runs for the Setting command and opens the option dialog modally for the shop passed as
        /// the command parameter.
        /// </summary>
        private static void Setting_Execute(OnlineShop shop)
        {
            var view = new ShopOption(shop, false);
            view.ShowDialog();
        }

        public Page CreateSelectProduct(OnlineShop currentShop, int[] productIds, bool IsSingle = false)
        {
            return new SelectProduct(currentShop, productIds, IsSingle);
        }

        public ICrossPlatform GetProductInfoBy(string productId, OnlineShop currentShop)
        {
            // Convert.ToInt64 throws FormatException when productId is not numeric, and returns 0
            // for null.
            return ProductQmApi.EnsureInstance(currentShop).GetProduct(Convert.ToInt64(productId));
        }

        /// <summary>
        /// Static, so every caller shares one command and the shop arrives as the command
        /// parameter.
        /// </summary>
        private static RelayCommand<OnlineShop> _setting = new RelayCommand<OnlineShop>(Setting_Execute);
        public ICommand Setting
        {
            get { return _setting; }
        }

        public bool CanSelectProduct
        {
            get { return true; }
        }

        /// <summary>
        /// 返回店铺授权ID
        /// </summary>
        public string AuthorizeIdentity
        {
            get { return this.AuthorizationCode; }
        }

        #region IDataErrorInfo 成员

        public string this[string columnName]
        {
            get
            {
                // The same message is returned for every column name, and only an empty or null
                // code counts as an error.
                if (string.IsNullOrEmpty(this.AuthorizationCode))
                {
                    return "授权失败，请按授权流程完成授权";
                }
                return string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// 获取已绑定（授权）店铺的产品
        /// </summary>
        /// <param name="shop"></param>
        /// <returns></returns>
        public IPlatformProduct[] GetProducts(OnlineShop shop)
        {
            // Returns null when the DAL returns null, before any product is enriched.
            var aliProducts = DAL.DALFactory.EnsureInstance.CreateProductDAL(shop).GetProductList(false, null, 0, MarkBLL.Instance.Items.ToArray())?.ToArray();

            var categoryData = ProductCategoryQmApi.CreaceInstance(shop);
            if (aliProducts == null) return null;

            // Products are enriched in place, so the returned array carries the filled fields.
            // Each iteration changes only its own product and creates its own ProductCategoryDAL,
            // while categoryData is shared by all iterations.
            Parallel.ForEach(aliProducts, p =>
            {
                p.ShopId = shop.ShopId;

                // The category name is the display name of the first leaf category matching the
                // product's CategoryId, or null if none matches.
                p.CategoryName = new ProductCategoryDAL(shop).GetLeafCategoryListByIds(new[] { p.CategoryId })?.FirstOrDefault()?.DisplayName;

                //属性
                var k = categoryData.GetChildAttributesResultByPostCateIdAndPath(p.CategoryId, null, false, true);
                if (p.PropertyList != null && p.PropertyList.Any())
                {
                    foreach (var j in p.PropertyList)
                    {
                        // Each property gets the attribute with the same AttrId, or null when
                        // there is none.
                        j.Attribute = k?.FirstOrDefault(t => t.Id == j.AttrId);
                    }
                }


                //SKU属性
                var attributeWithSkuList = BLL.ProductCategory2BLL.CreateInstance(shop).GetProductAttributes(p.CategoryId, false, true).OfType<AliProductAttribute2ForSku>().ToArray();
                if (p.SkuPropertyList != null && p.SkuPropertyList.Any())
                {
                    foreach (var j in p.SkuPropertyList)
                    {
                        j.Attr = attributeWithSkuList?.FirstOrDefault(t => t.Id == j.AttrId);
                    }
                }
            });

            return aliProducts;
        }

        public List<CategoryMapClass> GetCategory(OnlineShop shop)
        {
            // Builds the tree from root categories whose parent id is 0. An empty cache shows a
            // message box and returns null.
            var categoryData = new ProductCategoryDAL(shop).GetCategoryCacheList();
            if (categoryData.IsEmptyAndGreaterThanZero())
            {
                return FindChildCategoryList(categoryData, 0);
            }
            MessageBox.Show("类目为空..");
            return null;
        }

        /// <summary>
        /// Scans the whole list once for each level. For example, {1: parent 0, not leaf; 2: parent
        /// 1, leaf} gives one root 1 whose Categorys holds 2. Leaf nodes keep Categorys unset, and
        /// a category whose parent is missing never appears.
        /// </summary>
        private List<CategoryMapClass> FindChildCategoryList(List<AliProductCategory> source, long parentId)
        {
            var categorys = new List<CategoryMapClass>();
            foreach (var t in source)
            {
                if (t.ParentCategoryId == parentId)
                {
                    var category = new CategoryMapClass();
                    category.CategoryID = t.ID.ToString();
                    category.CategoryDisplayName = category.CategoryName = t.DisplayName;
                    if (!t.Isleaf)
                    {
                        category.Categorys = FindChildCategoryList(source, t.ID);
                    }
                    categorys.Add(category);
                }
            }
            return categorys;
        }

        public List<Attributes> GetAttributes(string categoryId, OnlineShop shop)
        {
            AliProductAttribute2[] ForSkus = ProductCategoryQmApi.CreaceInstance(shop).GetChildAttributesResultByPostCateIdAndPath(Convert.ToInt64(categoryId), null, false, true);
            var attributes = new List<Attributes>();

            foreach (var attribute in ForSkus)
            {

                // Attributes that are not the with-children type give null here and fall through
                // to the name-only entry below.
                var k = attribute as AliProductAttribute2WithChildren;
                if (k?.Values?.Count > 0)
                {
                    if (k?.Values!=null)
                    {
                        var attributee = new Attributes();
                        if (k.Values.IsEmptyAndGreaterThanZero())
                        {
                            // Values are converted to strings, and the "请选择" placeholder option is
                            // left out.
                            attributee.AttributesValue = k.Values?.Where(o => o.ToString() != "请选择")?.Select(o => new Values(o.ToString()))?.ToArray();
                        }
                        attributee.AttributesyName = attribute.DisplayName;
                        // IsSku is set only when the attribute, already cast to the with-children
                        // type, is also the SKU type.
                        if (k is AliProductAttribute2ForSku)
                        {
                            attributee.IsSku = true;
                        }
                        attributes.Add(attributee);
                        continue;
                    }
            
                }
                // Attributes without any values are still listed, with the name and SKU flag only.
                var attr2 = new Attributes();
                if (k is AliProductAttribute2ForSku)
                {
                    attr2.IsSku = true;
                }
                attr2.AttributesyName = attribute.DisplayName;
                attributes.Add(attr2);

            }

            return attributes;
        }
        
        /// <summary>
        /// Always throws, so callers must use Add to bind an Ali shop.
        /// </summary>
        public List<OnlineShop> AddV2()
        {
            throw new NotSupportedException();
        }
    }
}
