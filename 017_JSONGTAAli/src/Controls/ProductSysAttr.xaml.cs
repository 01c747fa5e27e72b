/*
 * Creates or edits a named system-property template for the product's category. The window builds
 * a nested view model from the product view model. When editing, it locks the category picker and
 * loads the properties of the stored template with the given name. Save takes the create path when
 * no original name is held and the edit path otherwise. Both paths require a name, a non-empty
 * property list and a name not yet used in the category and template type, then persist through
 * ProductBasisInfoBLL and refresh the product view model's templates, and the dialog closes with
 * true only on success.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Verification;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using TemplateType = JSON.GTA.Ali.Entity.TemplateType;

namespace JSON.GTA.Ali.Controls
{
    public partial class ProductSysAttr : BaseWindow
    {
        sysAttrViewModel _viewModel;
        public ProductSysAttr(ProductViewModel productViewModel, bool isNew = true, string titile = "")
        {
            InitializeComponent();
            // When editing, both category controls are disabled, so the template keeps the
            // category it was stored under.
            if (!isNew)
            {
                this.ProductCategoryC.buttonSel.IsEnabled = false;
                this.ProductCategoryC.categoryList.IsEnabled = false;
            }
            this.DataContext = _viewModel = new sysAttrViewModel(productViewModel, isNew, titile);
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // OldName is set only when editing with a non-blank title, so an edit opened with a
            // blank title saves as a new template.
            if (string.IsNullOrWhiteSpace(_viewModel.OldName))
            {
                if (_viewModel.SaveTemplate())
                {
                    DialogResult = true;
                }
            }
            else
            {
                if (_viewModel.EditTemplate())
                {
                    DialogResult = true;
                }
            }
        }
        //模型
        class sysAttrViewModel : INotifyPropertyChanged
        {
            ProductViewModel _viewModelProduct;
            string _templateName;
            public ProductBasisInfoBLL productBasis { get; private set; }
            public sysAttrViewModel(ProductViewModel productViewModel, bool isNew, string titile)
            {
                productBasis = ProductBasisInfoBLL.CreateInstances();
                _viewModelProduct = productViewModel;
                // The product and its category id are read once here, so later changes to the
                // product's category do not update CategoryId.
                Value = _viewModelProduct.Value;
                CategoryId = Value.CategoryId;
                if (!isNew)
                {
                    if (!string.IsNullOrWhiteSpace(titile))
                    {
                        TemplateName = titile; OldName = titile;
                        // Takes the property list of the first stored template that matches the
                        // category, the given name and the system-property type.
                        PropertyList = _viewModelProduct.TemplateAll.Where(m => m.CategoryId == CategoryId && m.TemplateName == TemplateName && m.TemplateType == (int)TemplateType.SysPropertyTemplate).FirstOrDefault().CategoryAttribute;
                    }
                }
                else
                {
                    // New templates start with an empty list, which SaveTemplate rejects until
                    // properties are set.
                    PropertyList = new ReadOnlyCollection<AliProductProperty>(new List<AliProductProperty>());
                }
                // CurrentShop is read from the application context only at construction.
                this.CurrentShop = AppContext.CurrentShop;
            }
            /// <summary>
            /// 模板名称
            /// </summary>
            [Verification.StringValidation("模板名称", 1, 40)]
            public string TemplateName
            {
                // Never returns null: an unset name reads as an empty string.
                get { return _templateName == null ? string.Empty : _templateName; }
                set
                {
                    if (_templateName != value)
                    {
                        // Blank input clears the name. Other input has invalid characters removed
                        // and is trimmed, so the stored name can differ from what was typed.
                        if (string.IsNullOrWhiteSpace(value))
                        {
                            _templateName = null;
                        }
                        else
                        {
                            _templateName = Utilities.StringUtility.RemoveInvalidCharForSingle(value).Trim();
                        }
                        this.OnPropertyChanged("TemplateName");
                    }
                }
            }
            /// <summary>
            /// 当前绑定的模板账号
            /// </summary>
            public OnlineShop CurrentShop { get; private set; }
            /// <summary>
            /// 编辑前的模板名称
            /// </summary>
            public string OldName { get; set; }
            /// <summary>
            /// 系统属性
            /// </summary>
            public ReadOnlyCollection<AliProductProperty> PropertyList
            {
                get { return _propertyList; }
                set
                {
                    // Notification fires only for a new reference, not for changes inside the same
                    // collection.
                    if (!object.ReferenceEquals(_propertyList, value))
                    {
                        _propertyList = value;
                        this.OnPropertyChanged("PropertyList");
                    }
                }
            }
            ReadOnlyCollection<AliProductProperty> _propertyList;
            /// <summary>
            /// 所有已经模板属性
            /// </summary>
            public ObservableCollection<CategoryProAttrTemplate> TemplateAll
            {
                get { return _templateAll; }
                set
                {
                    if (!object.ReferenceEquals(_templateAll, value))
                    {
                        _templateAll = value;
                        this.OnPropertyChanged("TemplateAll");
                    }
                }
            }
            ObservableCollection<CategoryProAttrTemplate> _templateAll;
            public AliProduct Value
            {
                get { return _value; }
                // Value raises no change notification, so bindings only ever see the product set
                // by the constructor.
                private set
                {
                    if (!object.ReferenceEquals(this._value, value))
                    {
                        this._value = value;
                    }
                }
            }
            AliProduct _value;

            long _cagegoryId;
            public long CategoryId
            {
                get { return _cagegoryId; }
                set
                {
                    if (_cagegoryId != value)
                    {
                        _cagegoryId = value;
                        this.OnPropertyChanged("CategoryId");
                    }
                }
            }
            public string CategoryName { get; set; }
            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyChanged)
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyChanged));
            }
            /// <summary>
            /// 保持模板
            /// </summary>
            /// <returns></returns>
            public bool SaveTemplate()
            {
                // Each check shows a message and returns false before anything is saved.
                if (string.IsNullOrWhiteSpace(TemplateName))
                {
                    MessageBoxHelper.ShowMessage("模板名称不能为空!");
                    return false;
                }
                if (PropertyList == null || PropertyList.Count == 0)
                {
                    MessageBoxHelper.ShowMessage("系统属性不能为空!");
                    return false;
                }
                //判断是否已经存在模板名称
                if (_viewModelProduct.TemplateAll.Where(m => m.TemplateName == TemplateName && m.TemplateType == (int)TemplateType.SysPropertyTemplate && m.CategoryId == CategoryId).Count() > 0)
                {
                    // Reached when a system-property template of the same category already uses
                    // this name.
                    MessageBoxHelper.ShowMessage("已存在模板名称!");
                    return false;
                }
                // UpdateTime takes local time from DateTime.Now.
                CategoryProAttrTemplate template = new CategoryProAttrTemplate();
                template.CategoryAttribute = PropertyList;
                template.TemplateName = TemplateName;
                template.UpdateTime = DateTime.Now;
                template.CategoryId = CategoryId;
                template.TemplateType = (int)TemplateType.SysPropertyTemplate;
                bool result = productBasis.SaveAttrTemsData(template);
                // The template list is refreshed whether or not the save succeeded, and the save
                // result goes back to the window.
                _viewModelProduct.Refresh(TemplateType.SysPropertyTemplate);
                return result;
            }
            /// <summary>
            /// 编辑模板
            /// </summary>
            /// <returns></returns>
            public bool EditTemplate()
            {
                if (string.IsNullOrWhiteSpace(TemplateName))
                {
                    MessageBoxHelper.ShowMessage("模板名称不能为空!");
                    return false;
                }
                if (PropertyList == null || PropertyList.Count == 0)
                {
                    MessageBoxHelper.ShowMessage("系统属性不能为空!");
                    return false;
                }
                CategoryProAttrTemplate template = new CategoryProAttrTemplate();
                template.CategoryAttribute = PropertyList;
                template.TemplateName = TemplateName;
                template.UpdateTime = DateTime.Now;
                template.CategoryId = CategoryId;
                template.TemplateType = (int)TemplateType.SysPropertyTemplate;
                //判断是否已经存在模板名称
                if (_viewModelProduct.TemplateAll.Where(m => m.TemplateName != OldName && m.TemplateName == TemplateName && m.TemplateType == template.TemplateType && m.CategoryId == template.CategoryId).Count() > 0)
                {
                    // Reached when another template of the same category and type has this name.
                    // Templates still named OldName don't count, so keeping the name passes, but
                    // renaming A to B fails if a B already exists.
                    MessageBoxHelper.ShowMessage("已存在模板名称!");
                    return false;
                }
                // OldName is passed along with the rebuilt template, which carries the new name
                // and the current time.
                bool result = productBasis.UpdateTemplate(template, this.OldName);
                _viewModelProduct.Refresh(TemplateType.SysPropertyTemplate);
                return result;

            }
        }
    }
}
