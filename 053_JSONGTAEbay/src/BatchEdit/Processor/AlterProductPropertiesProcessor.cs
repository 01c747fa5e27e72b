/*
 * Batch-edits one item property on eBay listings. The user picks a site, a category and an
 * attribute with some of its recommended values in a ProductAttributeArgument.
 * AlterProductPropertiesProcessor.Process then writes that attribute into each PropertiesInfo
 * whose category and site match. Setting SelectedCategoryId on the argument loads the category's
 * attribute recommendations through CategoryBLL, which fills AttributeList and so selects its
 * first entry. The argument also reports validation errors through IDataErrorInfo: site, category
 * and attribute must all be set for it to be valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.BatchEdit.Model;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.BatchEdit.Context;
using System.ComponentModel;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    /// <summary>
    /// Replaces or removes one named property in a listing's property list. Listings in other
    /// categories or sites are left untouched, and so are names the product already uses as
    /// variation specifics.
    /// </summary>
    class AlterProductPropertiesProcessor : ProcessorBase<PropertiesInfo, ProductAttributeArgument>
    {
        public AlterProductPropertiesProcessor(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop
        {
            get; private set;
        }

        public override string Title => lang.AlterProductPropertiesProcessorTitle;

        public override string DataTemplateKey => "AlterProductPropertiesProcessor";

        /// <summary>
        /// Each new argument is bound to the processor's shop, and the argument constructor throws
        /// ArgumentNullException if that shop is null.
        /// </summary>
        protected override ProductAttributeArgument GetArgumentDefault()
        {
            return new ProductAttributeArgument(CurrentShop);
        }

        /// <summary>
        /// Returns the same PropertiesInfo, with ProductProperties swapped for a new read-only list
        /// when the edit applies. Example: with properties [Brand, Color] and the selected
        /// attribute Color with Red and Blue ticked, the result is [Brand, Color(Red, Blue)]. With
        /// nothing ticked the result is [Brand], so an empty selection deletes the property.
        /// </summary>
        protected override PropertiesInfo Process(PropertiesInfo value, ProductAttributeArgument argument)
        {
            ProductAttributeArgument args = argument;
            // Only listings whose category id and site id both equal the chosen ones are edited;
            // anything else comes back unchanged.
            if (args != null && value.CategoryId == args.SelectedCategoryId && value.SiteID == args.SelectedSiteId)
            {
                // The new property carries only the recommended values marked IsSelect, in their
                // recommendation order.
                EbayItemAttr newProperties = new EbayItemAttr()
                {
                    Name = args.SelectedAttribute.Name,
                    Value = args.SelectedAttribute.ValueRecommendation.Where(v => v.IsSelect).Select(v => v.Value).ToArray(),
                    Product = value.Product,
                };
                // A name the product already uses as a variation specific is skipped, so the same
                // name is not written both as a variation and as an item property.
                if (value.Product.VariationSpecificsSet == null || value.Product.VariationSpecificsSet.Length == 0
                    || value.Product.VariationSpecificsSet.FirstOrDefault(v => v.Name == newProperties.Name) == null)
                {
                    // The list is rebuilt rather than edited in place because ProductProperties is
                    // replaced with a read-only collection. If the old list was null or empty, the
                    // result holds at most the new property.
                    List<EbayItemAttr> itemAttrs = new List<EbayItemAttr>();
                    if (value.ProductProperties != null && value.ProductProperties.Count > 0)
                    {
                        itemAttrs.AddRange(value.ProductProperties);
                        // Every entry with the same name is dropped first, so repeated runs
                        // replace the property instead of adding duplicates.
                        itemAttrs.RemoveAll(p => newProperties.Name == p.Name);
                    }
                    if (newProperties.Value != null && newProperties.Value.Length > 0)
                    {
                        itemAttrs.Add(newProperties);
                    }
                    value.ProductProperties = new System.Collections.ObjectModel.ReadOnlyCollection<EbayItemAttr>(itemAttrs);
                }
            }
            return value;
        }
    }

    /// <summary>
    /// Editable settings for the property edit. Raises PropertyChanged for bindings and validates
    /// its three fields through IDataErrorInfo.
    /// </summary>
    class ProductAttributeArgument : INotifyPropertyChanged, IDataErrorInfo
    {
        public ProductAttributeArgument(OnlineShop currentShop)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }
            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop
        {
            get;
            private set;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region 站点

        private int? _selectedSiteId;
        /// <summary>
        /// Changing the site does not reload attributes; only a category change does, and it uses
        /// whatever site is set at that moment, so the site is expected to be set before the
        /// category.
        /// </summary>
        public int? SelectedSiteId
        {
            get
            {
                return _selectedSiteId;
            }
            set
            {
                if (_selectedSiteId != value)
                {
                    _selectedSiteId = value;
                    OnPropertyChanged("SelectedSiteId");
                }
            }
        }
        #endregion

        #region 分类

        private string _selectedCategoryId;
        public string SelectedCategoryId
        {
            get
            {
                return _selectedCategoryId;
            }
            set
            {
                // The attribute list is reloaded only when the id actually changes; assigning the
                // same id again does nothing.
                if (_selectedCategoryId != value)
                {
                    _selectedCategoryId = value;
                    OnPropertyChanged("SelectedCategoryId");
                    BeginLoadAttribute();
                }
            }
        }
        #endregion

        #region 属性

        private EbayNameRecommendationType _selectedAttribute;
        /// <summary>
        /// 当前属性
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
        /// Custom属性列表
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<EbayNameRecommendationType> _attributeList;
        public System.Collections.ObjectModel.ReadOnlyCollection<EbayNameRecommendationType> AttributeList
        {
            get { return _attributeList; }
            private set
            {
                if (_attributeList != value)
                {
                    _attributeList = value;
                    OnPropertyChanged("AttributeList");
                    // Replacing the list also resets the selection: a new list selects its first
                    // attribute, and a null or empty list leaves SelectedAttribute null.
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
        /// 开始读取Attribute数据
        /// </summary>
        private void BeginLoadAttribute()
        {
            // Fetches the category's attribute recommendations from the shop's CategoryBLL,
            // refreshing its cached SpecificsData when it is missing or belongs to another
            // category. A blank category clears the list instead.
            if (!string.IsNullOrWhiteSpace(this.SelectedCategoryId))
            {
                var categoryBLL = CategoryBLL.EnsureInstances(this.CurrentShop);
                // Data is refreshed when nothing is cached yet.
                if (categoryBLL.SpecificsData == null)
                {
                    categoryBLL.RefreshData(this.SelectedCategoryId, this.SelectedSiteId.Value, false);
                }
                // The cache counts as stale when it holds no recommendations or its first one is
                // for a different category.
                if (categoryBLL.SpecificsData.Recommendations == null || categoryBLL.SpecificsData.Recommendations.Length == 0 || categoryBLL.SpecificsData.Recommendations[0].CategoryID != this.SelectedCategoryId)
                {
                    categoryBLL.RefreshData(this.SelectedCategoryId, this.SelectedSiteId.Value, false);
                }
                EbayRecommendationsType _eRecommendations = categoryBLL.SpecificsData.Recommendations.FirstOrDefault(s => s.CategoryID == this.SelectedCategoryId);
                if (_eRecommendations != null)
                {
                    this.AttributeList = new System.Collections.ObjectModel.ReadOnlyCollection<EbayNameRecommendationType>(_eRecommendations.NameRecommendation);
                }
                else
                {
                    // If the category is still not found, one more refresh is made with the final
                    // argument true. If that also fails, a message is shown and AttributeList
                    // keeps its previous value.
                    categoryBLL.RefreshData(this.SelectedCategoryId, this.SelectedSiteId.Value, true);
                    _eRecommendations = categoryBLL.SpecificsData.Recommendations.FirstOrDefault(s => s.CategoryID == this.SelectedCategoryId);
                    if (_eRecommendations != null)
                    {
                        AttributeList = new System.Collections.ObjectModel.ReadOnlyCollection<EbayNameRecommendationType>(_eRecommendations.NameRecommendation);
                    }
                    else
                    {
                        UserInterfaceFactory.Message.ShowMessage(lang.SiteOrClassificationError);
                    }
                }
            }
            else
            {
                // A blank category clears the attributes, which also clears SelectedAttribute
                // through the AttributeList setter.
                AttributeList = null;
            }
        }
        #endregion

        /// <summary>
        /// Turns each name recommendation into an EbayItemAttr holding its name, its selected
        /// values and the given product. Null or empty input yields an empty array, and an
        /// attribute with nothing selected yields an entry with an empty value array.
        /// </summary>
        public EbayItemAttr[] ValueRecommendationConversionItemAtrr(EbayNameRecommendationType[] lsNameRecommendation, EbayItemBusinessProduct product)
        {
            List<EbayItemAttr> itemList = new List<EbayItemAttr>();
            if (lsNameRecommendation != null && lsNameRecommendation.Length > 0)
            {
                for (int i = 0; i < lsNameRecommendation.Length; i++)
                {
                    EbayItemAttr itemAtt = new EbayItemAttr();
                    List<string> listValue = new List<string>();
                    EbayValueRecommendationType[] recommendationType = lsNameRecommendation[i].ValueRecommendation.Where(val => val.IsSelect).ToArray();
                    if (recommendationType != null)
                    {
                        foreach (EbayValueRecommendationType valueType in recommendationType)
                        {
                            listValue.Add(valueType.Value);
                        }
                    }
                    itemAtt.Value = listValue.ToArray();
                    itemAtt.Name = lsNameRecommendation[i].Name;
                    itemAtt.Product = product;
                    itemList.Add(itemAtt);
                }
            }
            return itemList.ToArray();
        }

        /// <summary>
        /// Shows the chosen attribute's name, so SelectedAttribute is expected to be set.
        /// </summary>
        public override string ToString()
        {
            return this.SelectedAttribute.Name;
        }

        /// <summary>
        /// Joins the non-blank messages for attribute, category and site with line breaks; an empty
        /// string means every field is filled.
        /// </summary>
        public string Error
        {
            get
            {
                List<string> errors = new List<string>();
                errors.Add(this["SelectedAttribute"]);
                errors.Add(this["SelectedCategoryId"]);
                errors.Add(this["SelectedSiteId"]);
                return String.Join(Environment.NewLine, errors.Where(str => string.IsNullOrWhiteSpace(str) == false));
            }
        }

        /// <summary>
        /// Returns the empty-value message for an unset SelectedAttribute, a blank
        /// SelectedCategoryId or a missing SelectedSiteId. Otherwise it returns an empty string,
        /// including for any other property name.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectedAttribute":
                        if (this.SelectedAttribute == null)
                        {
                            return JSON.GTA.Ebay.lang.EmptyValueMessage;
                        }
                        break;
                    case "SelectedCategoryId":
                        if (string.IsNullOrWhiteSpace(this.SelectedCategoryId))
                        {
                            return JSON.GTA.Ebay.lang.EmptyValueMessage;
                        }
                        break;
                    case "SelectedSiteId":
                        if (!this.SelectedSiteId.HasValue)
                        {
                            return JSON.GTA.Ebay.lang.EmptyValueMessage;
                        }
                        break;
                }
                return string.Empty;
            }
        }
    }
}
