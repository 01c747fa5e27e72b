/*
 * Drives a form that maps a category and its attributes from a source shop to a target shop.
 * Assigning SourceShop or TargetShop starts a category query through ThreadProxy, and its callback
 * fills SourceCategorys or TargetCategorys. Selecting a category then queries that category's
 * attributes in the same way. Each attribute callback calls CombinationAttribute, which gives the
 * source attributes the target list as choices and preselects targets from a mapping already
 * stored on the server. JudgementCondition validates the selection, and SaveData turns it into a
 * CategoryMap for the server. IsWaiting and WaitMessage are shared by every query: each start sets
 * them and each callback clears them.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.ControlLibrary
{
    public class CategoryMapFormViewModels : INotifyPropertyChanged
    {
        #region Pronary

        /// <summary>
        /// Set to true when a category or attribute query starts and reset by that query's
        /// callback, whether the query failed or not.
        /// </summary>
        private bool _isWaiting = false;
        public bool IsWaiting
        {
            get
            {
                return _isWaiting;
            }
            set
            {
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage = string.Empty;
        public string WaitMessage
        {
            get
            {
                return _waitMessage;
            }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when no handler is
        /// subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A plain auto-property with no change notification, so replacing the array after binding
        /// does not reach the view.
        /// </summary>
        public OnlineShop[] ShopTypes { get; set; }

        private OnlineShop _sourceShop;
        public OnlineShop SourceShop
        {
            get
            {
                return _sourceShop;
            }
            set
            {
                if (_sourceShop != value)
                {
                    _sourceShop = value;
                    OnPropertyChanged("SourceShop");
                    // A different shop starts a category query at once, even when the new value is
                    // null, and SeleteCategory dereferences the shop. The old SourceCategorys list
                    // stays in place until the callback replaces it.
                    AsynchronousSeleteCategory(SourceShop, CallbackResultSourceCategorys);
                }
            }
        }

        private OnlineShop _targetShop;
        public OnlineShop TargetShop
        {
            get
            {
                return _targetShop;
            }
            set
            {
                if (_targetShop != value)
                {
                    _targetShop = value;
                    OnPropertyChanged("TargetShop");
                    AsynchronousSeleteCategory(TargetShop, CallbackResultTargetCategorys);
                }
            }
        }

        private List<CategoryMapClass> _sourceCategorys;
        public List<CategoryMapClass> SourceCategorys
        {
            get
            {
                return _sourceCategorys;
            }
            set
            {
                if (_sourceCategorys != value)
                {
                    _sourceCategorys = value;
                    OnPropertyChanged("SourceCategorys");
                }
            }
        }

        private List<CategoryMapClass> _targetCategorys;
        public List<CategoryMapClass> TargetCategorys
        {
            get
            {
                return _targetCategorys;
            }
            set
            {
                if (_targetCategorys != value)
                {
                    _targetCategorys = value;
                    OnPropertyChanged("TargetCategorys");
                }
            }
        }

        private CategoryMapClass _sourceCategory;
        public CategoryMapClass SourceCategory
        {
            get
            {
                return _sourceCategory;
            }
            set
            {
                if (_sourceCategory != value)
                {
                    _sourceCategory = value;
                    OnPropertyChanged("SourceCategory");
                    // Clearing the selection starts no attribute query, and SourceAttributes keeps
                    // its previous list.
                    if (SourceCategory != null)
                    {
                        // Uses the SourceShop current at this moment together with the new
                        // category's CategoryID.
                        AsynchronousAttributes(SourceShop, SourceCategory.CategoryID, CallbackResultSourceAttributes);
                    }
                }
            }
        }

        private CategoryMapClass _targetCategory;
        public CategoryMapClass TargetCategory
        {
            get
            {
                return _targetCategory;
            }
            set
            {
                if (_targetCategory != value)
                {
                    _targetCategory = value;
                    OnPropertyChanged("TargetCategory");
                    if (TargetCategory != null)
                    {
                        AsynchronousAttributes(TargetShop, TargetCategory.CategoryID, CallbackResultTargetAttributes);
                    }
                }
            }
        }


        private List<Attributes> _sourceAttributes;
        public List<Attributes> SourceAttributes
        {
            get
            {
                return _sourceAttributes;
            }
            set
            {
                if (_sourceAttributes != value)
                {
                    _sourceAttributes = value;
                    OnPropertyChanged("SourceAttributes");
                }
            }
        }

        private List<Attributes> _targetAttributes;
        public List<Attributes> TargetAttributes
        {
            get
            {
                return _targetAttributes;
            }
            set
            {
                if (_targetAttributes != value)
                {
                    _targetAttributes = value;
                    OnPropertyChanged("TargetAttributes");
                }
            }
        }

        #endregion

        #region Methon

        /// <summary>
        /// Checks run in this order: a missing or empty attribute list on either side (a message is
        /// shown and true is returned), the same platform on both sides, then target attributes
        /// picked more than once. It returns false after showing a message.
        /// </summary>
        public bool JudgementCondition()
        {
            if (SourceAttributes == null || TargetAttributes == null || SourceAttributes.Count() == 0 || TargetAttributes.Count() == 0)
            {
                MessageBoxHelper.ShowMessage("源店铺和目标店铺都需选择属性");
                return true;
            }

            // All three fields must match to reject. For example, the same ShopType and ShopSite
            // with different category ShopSites passes. Both shops and both categories must be
            // non-null here.
            if (SourceShop.ShopType == TargetShop.ShopType && SourceShop.ShopSite == TargetShop.ShopSite && SourceCategory.ShopSites == TargetCategory.ShopSites)
            {
                MessageBoxHelper.ShowMessage("源店铺和目标店铺的平台类型不能一样");
                return false;
            }

            // Only source attributes that have a chosen target take part. Where never returns
            // null, so the array is always built.
            Attributes[] SourceAttr = SourceAttributes.Where(o => o.TargetAttributesy != null)?.ToArray();

            if (SourceAttr != null && SourceAttr != null && SourceAttr.Length > 0)
            {
                List<string> message = new List<string>();
                List<Attributes> AttributesTmp = new List<Attributes>();
                foreach (var item in SourceAttr)
                {
                    // Each chosen target is compared with == against the targets collected so far.
                    // If A and B both point to X, A records X and B adds one message.
                    if (AttributesTmp.FirstOrDefault(o => o == item.TargetAttributesy) != null)
                    {
                        // Both objects are formatted through their string form.
                        message.Add(string.Format("{0}：{1}属性选择项重复", item, item.TargetAttributesy));
                    }
                    else
                    {
                        AttributesTmp.Add(item.TargetAttributesy);
                    }
                }

                if (message.Count() > 0)
                {
                    // Every duplicate is reported in one box, joined by CRLF.
                    MessageBoxHelper.ShowMessage(string.Join("\r\n", message));
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public void SaveData()
        {
            // Expects both shops and categories to be set, which JudgementCondition assumes as
            // well. The key fields are filled the same way as in CombinationAttribute, so a saved
            // map can be found there again.
            CategoryMap CategoryMap = new CategoryMap();
            CategoryMap.SourceShopType = SourceShop.ShopType;
            CategoryMap.SourceOnlineShopSite = SourceShop.ShopSite;
            // For this shop type, the site is taken from the selected category's ShopSites instead
            // of from the shop.
            if (SourceShop.ShopType == ShopType.Temu)
            {
                CategoryMap.SourceOnlineShopSite = SourceCategory.ShopSites;
            }
            CategoryMap.SourceCategory = SourceCategory.CategoryName;
            CategoryMap.SourceCategoryID = SourceCategory.CategoryID;
            CategoryMap.TargetShopType = TargetShop.ShopType;
            CategoryMap.TargetOnlineShopSite = TargetShop.ShopSite;
            if (TargetShop.ShopType == ShopType.Temu)
            {
                CategoryMap.TargetOnlineShopSite = TargetCategory.ShopSites;
            }
            CategoryMap.TargetCategoryID = TargetCategory.CategoryID;
            CategoryMap.TargetCategory = TargetCategory.CategoryName;

            // Unmapped source attributes are dropped. When none are mapped, an empty Attrs array
            // is still saved.
            Attributes[] SourceAttr = SourceAttributes.Where(o => o.TargetAttributesy != null)?.ToArray();

            List<AttrMap> AttrMaps = new List<AttrMap>();

            if (SourceAttr != null && SourceAttr != null && SourceAttr.Length > 0)
            {
                foreach (var item in SourceAttr)
                {
                    AttrMap AttrMap = new AttrMap();
                    AttrMap.SourceAttrName = item.AttributesyName;
                    AttrMap.IsSku = item.IsSku;
                    // Only the target's name is stored, so CombinationAttribute matches it back by
                    // AttributesyName.
                    AttrMap.TargetAttrName = item.TargetAttributesy.AttributesyName;
                    AttrMaps.Add(AttrMap);
                }
            }

            CategoryMap.Attrs = AttrMaps.ToArray();

            // The save call runs on whatever thread calls SaveData.
            ApiClient.GetPmsProductClient().SaveCategoryMap(CategoryMap);
        }

        /// <summary>
        /// 异步查询类目
        /// </summary>
        /// <param name="onlineShop"></param>
        /// <param name="action"></param>
        public void AsynchronousSeleteCategory(OnlineShop onlineShop, Action<ThreadProxyCallbackResult> action)
        {
            // The wait state is set before handing off the work, so the view shows busy straight
            // away.
            IsWaiting = true;
            WaitMessage = "正在查询类目数据,请稍等.....";

            // ThreadProxy.Execute receives SeleteCategory, the shop and the callback. The callback
            // gets a ThreadProxyCallbackResult carrying HasError/Error or Result.
            ThreadProxy.Execute(SeleteCategory, onlineShop, action);
        }

        /// <summary>
        /// 查询类目
        /// </summary>
        /// <param name="onlineShop"></param>
        /// <returns></returns>
        public List<CategoryMapClass> SeleteCategory(OnlineShop onlineShop)
        {
            // Delegates to the shop's own Contrller, so each shop object decides how its
            // categories are fetched.
            return onlineShop.Contrller.GetCategory(onlineShop);
        }

        /// <summary>
        /// 查询类目-回调
        /// </summary>
        /// <param name="obj"></param>
        private void CallbackResultSourceCategorys(ThreadProxyCallbackResult obj)
        {
            // The wait state is cleared before the error check, so it resets after a failure as
            // well.
            IsWaiting = false;
            WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }

            // Result is cast through object to List<CategoryMapClass>, and a different type would
            // throw here. The list is then sorted by CategoryDisplayName.
            SourceCategorys = ((List<CategoryMapClass>)(object)obj.Result).OrderBy(o => o.CategoryDisplayName)?.ToList();
        }

        /// <summary>
        /// 查询类目-回调
        /// </summary>
        /// <param name="obj"></param>
        private void CallbackResultTargetCategorys(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }

            TargetCategorys = ((List<CategoryMapClass>)(object)obj.Result).OrderBy(o => o.CategoryDisplayName)?
                .ToList();
        }

        /// <summary>
        /// 查询属性-回调
        /// </summary>
        /// <param name="obj"></param>
        private void CallbackResultTargetAttributes(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }

            // Assigned before CombinationAttribute because that method reads the properties, not
            // the result.
            TargetAttributes = (List<Attributes>)(object)obj.Result;

            CombinationAttribute();
        }

        /// <summary>
        /// 查询属性-回调
        /// </summary>
        /// <param name="obj"></param>
        private void CallbackResultSourceAttributes(ThreadProxyCallbackResult obj)
        {
            IsWaiting = false;
            WaitMessage = "";
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }

            SourceAttributes = (List<Attributes>)(object)obj.Result;

            CombinationAttribute();
        }

        /// <summary>
        /// 组合属性
        /// </summary>
        public void CombinationAttribute()
        {
            // Runs only when both attribute lists are non-empty and both categories are selected.
            // Of the two attribute callbacks, the earlier one therefore does nothing and the later
            // one does the work. SourceShop and TargetShop are dereferenced without a check.
            if (SourceAttributes?.Count > 0 && SourceAttributes != null && TargetAttributes?.Count() > 0 && TargetAttributes != null && TargetCategory != null && SourceCategory != null)
            {
                CategoryMap CategoryMap = new CategoryMap();
                CategoryMap.SourceShopType = SourceShop.ShopType;
                CategoryMap.SourceOnlineShopSite = SourceShop.ShopSite;
                if (SourceShop.ShopType == ShopType.Temu)
                {
                    CategoryMap.SourceOnlineShopSite = SourceCategory.ShopSites;
                }
                CategoryMap.SourceCategory = SourceCategory.CategoryName;
                CategoryMap.SourceCategoryID = SourceCategory.CategoryID;
                CategoryMap.TargetShopType = TargetShop.ShopType;
                CategoryMap.TargetOnlineShopSite = TargetShop.ShopSite;
                if (TargetShop.ShopType == ShopType.Temu)
                {
                    CategoryMap.TargetOnlineShopSite = TargetCategory.ShopSites;
                }
                CategoryMap.TargetCategoryID = TargetCategory.CategoryID;
                CategoryMap.TargetCategory = TargetCategory.CategoryName;

                // Looks up a stored map by the key built above. A null result skips preselection,
                // but each source attribute still gets the target list.
                CategoryMap SelectAttrMap = ApiClient.GetPmsProductClient().SelectAttrMap(CategoryMap);

                foreach (var item in SourceAttributes)
                {
                    // Every source attribute gets the same TargetAttributes instance as its list
                    // of options.
                    item.AttributeLists = TargetAttributes;
                    if (SelectAttrMap != null)
                    {
                        // Takes the first stored AttrMap with the same source name and assumes
                        // Attrs is non-null.
                        AttrMap Attr = SelectAttrMap.Attrs.FirstOrDefault(o => o.SourceAttrName == item.AttributesyName);
                        if (Attr != null)
                        {
                            Attributes TargetAttr = TargetAttributes.FirstOrDefault(o => o.AttributesyName == Attr.TargetAttrName);

                            // If the stored target name no longer exists, the attribute keeps
                            // whatever TargetAttributesy it already had.
                            if (TargetAttr != null)
                            {
                                item.TargetAttributesy = TargetAttr;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 异步查询属性
        /// </summary>
        /// <param name="onlineShop"></param>
        /// <param name="action"></param>
        public void AsynchronousAttributes(OnlineShop onlineShop, string categoryId, Action<ThreadProxyCallbackResult> action)
        {
            IsWaiting = true;
            WaitMessage = "正在查询系统属性数据,请稍等.....";

            // Passes the Attributes method group, the shop, the category id and the callback to
            // ThreadProxy.Execute.
            ThreadProxy.Execute(Attributes, onlineShop, categoryId, action);
        }

        /// <summary>
        /// 查询属性
        /// </summary>
        /// <param name="onlineShop"></param>
        /// <param name="categoryId"></param>
        /// <returns></returns>
        public List<Attributes> Attributes(OnlineShop onlineShop, string categoryId)
        {
            // Contrller takes the category id first and the shop second.
            return onlineShop.Contrller.GetAttributes(categoryId, onlineShop);
        }

        #endregion
    }
}
