/*
 * Moves an item to a new eBay category on a chosen site and marks as custom any item specifics
 * that the new category does not recommend. ProductCategoryArgument holds the site and the
 * EbayCategoryType chosen in the UI, together with their validation. Process copies the category
 * id and name onto items from that site and reloads category data through a CategoryBLL shared by
 * all instances. It then checks each item specific's name against the first recommendation set.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.BatchEdit.Model;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ebay.BatchEdit.Processor
{
    /// <summary>
    /// 属性类别处理器。
    /// </summary>
    class AlterProductCategoryProcessor : ProcessorBase<CategoryInfo, ProductCategoryArgument>
    {
        /// <summary>
        /// 实例化属性类别处理器。
        /// </summary>
        /// <param name="currentShop"></param>
        public AlterProductCategoryProcessor(OnlineShop currentShop)
        {
            this.CurrentShop = currentShop;
        }

        /// <summary>
        /// Static, so every processor instance shares it; Process reassigns it for each matching
        /// item before using it.
        /// </summary>
        private static CategoryBLL _categoryBLL;

        /// <summary>
        /// 获取当前平台。
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// Title属性。
        /// </summary>
        public override string Title
        {
            get { return lang.AlterProductCategoryProcessor; }
        }

        /// <summary>
        /// 当在派生类中重写时，获取模版的键值。
        /// </summary>
        public override string DataTemplateKey
        {
            get { return "AlterProductCategoryProcessor"; }
        }


        /// <summary>
        /// 获取属性类别提供器相关参数。
        /// </summary>
        /// <returns>属性类别提供器相关参数。</returns>
        protected override ProductCategoryArgument GetArgumentDefault()
        {
            return new ProductCategoryArgument(this.CurrentShop);
        }

        /// <summary>
        /// Delegates to the base check without adding rules.
        /// </summary>
        protected override string VerifyArgument(ProductCategoryArgument argument)
        {
            return base.VerifyArgument(argument);
        }


        /// <summary>
        /// 处理值。
        /// </summary>
        /// <param name="value">值。</param>
        /// <param name="argument">处理参数。</param>
        /// <returns>返回处理后的值。</returns>
        protected override CategoryInfo Process(CategoryInfo value, ProductCategoryArgument argument)
        {
            ProductCategoryArgument data = argument;
            // A null argument, or an item from another site, returns the item unchanged.
            if (data != null)
            {
                if (value.SiteId == data.SelectedSiteId)
                {
                    // The id has to be copied before RefreshData, because that call reads
                    // value.CategoryId and therefore loads data for the new category.
                    value.CategoryId = data.SelectEbayCategory.CategoryID;
                    value.CategoryName = data.SelectEbayCategory.CategoryName;
                    // Resolved from AppContext.CurrentShop, not from this processor's CurrentShop
                    // property.
                    _categoryBLL = CategoryBLL.EnsureInstances(AppContext.CurrentShop);
                    _categoryBLL.RefreshData(value.CategoryId, value.SiteId, false);

                    // Only the first recommendation entry is consulted. A specific with no
                    // matching name there is marked custom, while one that matches keeps its
                    // current flag, so nothing here sets IsCustom back to false.
                    foreach (var item in value.Product.ItemSpecifics)
                    {
                        if (!_categoryBLL.SpecificsData.Recommendations[0].NameRecommendation.Contains(i => i.Name == item.Name))
                        {
                            item.IsCustom = true;
                        }
                    }
                }
               
            }
            return value;
        }
    }

    /// <summary>
    /// 属性类别处理器参数类。
    /// </summary>
    class ProductCategoryArgument : INotifyPropertyChanged, IDataErrorInfo
    {
        private int? _selectedSiteId;
        private EbayCategoryType _selectEbayCategory;
        /// <summary>
        /// 实例化属性类别处理器参数类。
        /// </summary>
        /// <param name="currentShop">当前平台。</param>
        public ProductCategoryArgument(OnlineShop currentShop)
        {
            // Only stored, for use by the UI bound to this argument.
            this.CurrentShop = currentShop;
        }

        /// <summary>
        /// 获取当前平台。
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// 获取或设置选择的SiteId。
        /// </summary>
        public int? SelectedSiteId
        {
            get { return _selectedSiteId; }
            set
            {
                // Notifies only when the value actually changes.
                if (_selectedSiteId != value)
                {
                    _selectedSiteId = value;
                    this.OnPropertyChanged("SelectedSiteId");
                }
            }
        }

        /// <summary>
        /// 获取或设置选择的Ebay类别信息。
        /// </summary>
        public EbayCategoryType SelectEbayCategory
        {
            get { return _selectEbayCategory; }
            set
            {
                if (_selectEbayCategory != value)
                {
                    this._selectEbayCategory = value;
                }
                // Unlike SelectedSiteId, this raises the notification on every assignment, changed
                // or not.
                this.OnPropertyChanged("SelectEbayCategory");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString()
        {
            // Shows the category name, or an empty string until a category is chosen.
            if (this.SelectEbayCategory != null)
            {
                return this.SelectEbayCategory.CategoryName;
            }
            return string.Empty;
        }

        public string Error
        {
            get
            {
                // Joins the non-blank site and category messages with newlines; an empty string
                // means both are set.
                string[] properties = new string[]
            {
                this["SelectedSiteId"],
                this["SelectEbayCategory"]
            };

                return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrWhiteSpace(e)));
            }
        }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "SelectEbayCategory":
                        if (this.SelectEbayCategory == null)
                        {
                            return lang.EmptyValueMessage;
                        }
                        break;
                    case "SelectedSiteId":
                        // Null or negative ids fail, while 0 and any positive id pass.
                        if (this.SelectedSiteId == null || this.SelectedSiteId < 0)
                        {
                            return lang.EmptyValueMessage;
                        }
                        break;
                }

                return string.Empty;
            }
        }
    }
}
