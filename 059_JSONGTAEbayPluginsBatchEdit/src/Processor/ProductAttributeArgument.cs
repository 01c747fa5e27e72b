/*
 * Argument model for the attribute-editing step. It tracks a site, a category, the category's
 * recommended attributes and the one chosen. Assigning a new category id immediately loads that
 * category's attribute recommendations through CategoryBLL. This fills AttributeList, which in
 * turn preselects its first entry, so each change cascades through PropertyChanged notifications
 * to the bound form. IDataErrorInfo reports a missing site, category or attribute, and a helper
 * converts recommendation selections into item attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using System.Collections.ObjectModel;
using JSON.GTA;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    /// <summary>
    /// 指示 在产品批量变更页中 产品修改属性  界面功能模块的参数类
    /// </summary>
    internal class ProductAttributeArgument : INotifyPropertyChanged, IDataErrorInfo
    {
        public ProductAttributeArgument(ONLINE_SHOP currentShop)
        {
            // A shop is required because attribute loading resolves the CategoryBLL instance from
            // it.
            if (currentShop == null) throw new ArgumentNullException("currentShop");
            CurrentShop = currentShop;
        }

        public ONLINE_SHOP CurrentShop { get; private set; }

        #region Implements of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler first means a subscriber removed between the check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) 
				handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        /// <summary>
        /// 选择的站点
        /// </summary>
        public int? SelectedSiteId
        {
            get { return _selectedSiteId; }
            set
            {
                if (_selectedSiteId != value)
                {
                    _selectedSiteId = value;
                    OnPropertyChanged("SelectedSiteId");
                }
            }
        }

        /// <summary>
        /// 选择的类目Id
        /// </summary>
        public string SelectedCategoryId
        {
            get { return _selectedCategoryId; }
            // Order matters: SelectedSiteId must already hold a value before a non-blank category
            // is assigned, because loading reads SelectedSiteId.Value. Loading runs synchronously
            // inside this setter, and only when the id actually changes.
            set
            {
                if (_selectedCategoryId != value)
                {
                    _selectedCategoryId = value;
                    OnPropertyChanged("SelectedCategoryId");
                    BeginLoadAttribute();
                }
            }
        }
        /// <summary>
        /// 选择的属性
        /// </summary>
        public EbayNameRecommendationType SelectedAttribute
        {
            get { return _selectedAttribute; }
            set
            {
                if (_selectedAttribute != value)
                {
                    _selectedAttribute = value;
                    OnPropertyChanged("SelectedAttribute");
                }
            }
        }
        /// <summary>
        /// 类型所有属性集合
        /// </summary>
        public ReadOnlyCollection<EbayNameRecommendationType> AttributeList
        {
            get { return _attributeList; }
            // Replacing the list resets the selection. It becomes the first attribute of the new
            // list, or null when the list is cleared or empty.
            private set
            {
                if (_attributeList != value)
                {
                    _attributeList = value;
                    OnPropertyChanged("AttributeList");
                    if (value != null)
                    {
                        SelectedAttribute = value.FirstOrDefault();
                    }
                    else
                    {
                        SelectedAttribute = null;
                    }
                }
            }
        }

        /// <summary>
        /// 加载类型目录属性集合
        /// </summary>
        private void BeginLoadAttribute()
        {
            // A blank category clears the attribute list and, through that list's setter, the
            // selected attribute.
            if (!string.IsNullOrWhiteSpace(SelectedCategoryId))
            {
                var best = CategoryBLL.EnsureInstances((JSON.GTA.Entity.OnlineShop)CurrentShop);
                // The cached specifics data is reloaded when it is absent or empty. It is also
                // reloaded when it describes another category, judged by the category of its first
                // recommendation.
                if (best.SpecificsData == null) best.RefreshData(SelectedCategoryId, SelectedSiteId.Value, false);
                if (best.SpecificsData.Recommendations == null || best.SpecificsData.Recommendations.Length <= 0
                    || best.SpecificsData.Recommendations[0].CategoryID != SelectedCategoryId)
                    best.RefreshData(SelectedCategoryId, SelectedSiteId.Value, false);

                var cate =
                    best.SpecificsData.Recommendations.FirstOrDefault(
                        s => s.CategoryID == SelectedCategoryId);

                // If the cache still has no entry for the category, a second refresh is made with
                // the third argument true and the lookup is retried. If that also fails, the user
                // sees the site-or-category error and AttributeList keeps its previous value.
                if (cate != null)
                {
                    AttributeList =  new ReadOnlyCollection<EbayNameRecommendationType>(cate.NameRecommendation);
                }
                else
                {
                    best.RefreshData(SelectedCategoryId, SelectedSiteId.Value, true);
                    cate =
                        best.SpecificsData.Recommendations.FirstOrDefault(
                            s => s.CategoryID == SelectedCategoryId);
                    if (cate != null)
                        AttributeList = new ReadOnlyCollection<EbayNameRecommendationType>(cate.NameRecommendation);
                    else UserInterfaceFactory.Factory.Message.ShowMessage(lang.SiteOrClassificationError);
                }
            }
            else
            {
                AttributeList = null;
            }
        }
        private int? _selectedSiteId;
        private string _selectedCategoryId;
        private EbayNameRecommendationType _selectedAttribute;
        private ReadOnlyCollection<EbayNameRecommendationType> _attributeList;

        /// <summary>
        /// 推荐属性的默认值
        /// </summary>
        public EbayItemAttr[] ValueRecommendationConversionItemAtrr(EbayNameRecommendationType[] lsNameRecommendation, EbayItemBusinessProduct product)
        {
            // Builds one attribute per recommendation, copying only its ticked values in order.
            // For example, Size with S, M and L, of which M and L are ticked, becomes Size = {M,
            // L}. A recommendation with nothing ticked still yields an attribute, with an empty
            // value array. A null or empty input returns an empty array.
            List<EbayItemAttr> its = new List<EbayItemAttr>();
            if (lsNameRecommendation != null && lsNameRecommendation.Length > 0)
            {
                foreach (var item in lsNameRecommendation)
                {
                    EbayItemAttr obj = new EbayItemAttr();
                    List<string> str = new List<string>();

                    var valuerecommendation = item.ValueRecommendation.Where(val => val.IsSelect).ToArray();
                    if (valuerecommendation != null)
                    {
                        foreach (var itemValueRecommendation in valuerecommendation)
                        {
                            var tem = itemValueRecommendation;
                            str.Add(tem.Value);
                        }
                    }

                    obj.Value = str.ToArray();
                    obj.Name = item.Name;
                    obj.Product = product;

                    its.Add(obj);
                }
            }
            return its.ToArray();
        }



        #region Overrides of Object

        /// <summary>
        /// Shows the selected attribute's name, or an empty string when none is selected.
        /// </summary>
        public override string ToString()
        {
            if (SelectedAttribute != null) return SelectedAttribute.Name;
            else return string.Empty;
        }

        #endregion

        #region Implements of IDataErrorInfo


        /// <summary>
        /// Checks attribute, category and site in that order and joins the non-blank messages with
        /// the platform newline; an empty result means the argument is valid.
        /// </summary>
        public string Error
        {
            get
            {
                List<string> list = new List<string>();
                list.Add(this["SelectedAttribute"]);
                list.Add(this["SelectedCategoryId"]);
                list.Add(this["SelectedSiteId"]);
                return string.Join(Environment.NewLine, list.Where(str => !string.IsNullOrWhiteSpace(str)));
            }
        }

        /// <summary>
        /// All three selections are required, and unknown column names report no error. Any
        /// non-null site id passes here, including a negative one.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectedAttribute":
                        if (SelectedAttribute == null) return lang.EmptyValueMessage;
                        break;
                    case "SelectedCategoryId":
                        if (string.IsNullOrWhiteSpace(SelectedCategoryId)) return lang.EmptyValueMessage;
                        break;
                    case "SelectedSiteId":
                        if (SelectedSiteId == null) return lang.EmptyValueMessage;
                        break;
                }
                return string.Empty;
            }
        }

        #endregion
    }
}
