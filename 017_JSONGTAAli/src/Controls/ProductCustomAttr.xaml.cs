/*
 * A dialog window for creating, editing or renaming a product's custom-properties template and
 * saving it through ProductBasisInfoBLL. The window creates a nested CustomTemplateViewModel and
 * uses it as its DataContext. When editing, that view model preloads the name and property list
 * from the product's TemplateAll. Saving calls SaveOrReplaceAttr, which checks the name, the
 * property list and each property's errors, and rejects duplicate names among custom-property
 * templates. It then updates the template by OldName or inserts a new one, and the dialog closes
 * with DialogResult true only when that call returns true.
 */
using System;
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.Entity;
using System.Collections.ObjectModel;
using JSON.GTA.Verification;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.Ali.BLL;
using TemplateType = JSON.GTA.Ali.Entity.TemplateType;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductCustomAttr
    /// </summary>
    public partial class ProductCustomAttr : BaseWindow
    {
        #region 私有变量
        CustomTemplateViewModel _viewModel;
        #endregion
        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        public ProductCustomAttr(ProductViewModel viewModelProduct, string oldName = "",bool isNew = true)
        {
            InitializeComponent();
            // DataContext and _viewModel hold the same instance, so the bindings and SaveFinish
            // work on the same state.
            DataContext = _viewModel = new CustomTemplateViewModel(viewModelProduct,oldName,isNew);
        }

        /// <summary>
        /// 取消事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CancelFinish(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and gives the caller
            // false.
            DialogResult = false;
        }

        /// <summary>
        /// 保存事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveFinish(object sender, System.Windows.RoutedEventArgs e)
        {
            // On a false result the window stays open so the user can correct the input;
            // validation failures have already shown their own message.
            if (_viewModel.SaveOrReplaceAttr())
            {
                MessageBoxHelper.ShowMessage("保存成功!");
                DialogResult = true;
            }
        }
        #endregion
        /// <summary>
        /// The view model for this dialog; it derives from VerifyObject, which handles validation
        /// attributes such as the one on TemplateName.
        /// </summary>
        class CustomTemplateViewModel : VerifyObject<CustomTemplateViewModel>
        {
            #region 公共属性
            public ProductBasisInfoBLL productBasis { get; private set; }
            
            #endregion

            #region 构造函数
            public CustomTemplateViewModel(ProductViewModel viewModelProduct,string oldName,bool isNew)
            {
                productBasis = ProductBasisInfoBLL.CreateInstances();
                _viewModelProduct = viewModelProduct;
                Value = viewModelProduct.Value;
                OldName = oldName;
                // The template is loaded only when editing with a non-blank name; a new template
                // starts with a null property list and an empty name.
                if (!isNew && !string.IsNullOrWhiteSpace(OldName))
                {
                    TemplateName = oldName;
                    // A template with this name and the custom-properties type is expected to
                    // exist in TemplateAll, because the FirstOrDefault result is dereferenced
                    // directly.
                    CustomPropertyList = viewModelProduct.TemplateAll.Where(m => m.TemplateName == oldName
                        && m.TemplateType == (int)TemplateType.CustomProperties).FirstOrDefault().CustomProperties;
                }
            }
            #endregion
            #region 内部变量
            ProductViewModel _viewModelProduct;


            AliProduct _value;

            int _customPropertyCount;
            ReadOnlyCollection<AliProductCustomProperty> _customPropertyList;
            string _templateName;
            #endregion
            #region 公共属性
            public string OldName
            {
                get;
                set;
            }
            /// <summary>
            /// 值
            /// </summary>
            public AliProduct Value
            {
                get { return _value; }
                private set
                {
                    if (_value != value)
                    {
                        _value = value;
                    }
                }
            }

            /// <summary>
            /// 自定义属性数量
            /// </summary>
            public int CustomPropertyCount
            {
                // The count is derived from CustomPropertyList each time it is read, and is 0 when
                // the list is null.
                get
                {
                    if (CustomPropertyList != null)
                    {
                        return CustomPropertyList.Count();
                    }
                    return 0;
                }
                set
                {
                    if (_customPropertyCount != value)
                    {
                        _customPropertyCount = value;
                        OnPropertyChanged("CustomPropertyCount");
                    }
                }
            }

            /// <summary>
            /// 自定义属性
            /// </summary>
            public ReadOnlyCollection<AliProductCustomProperty> CustomPropertyList
            {
                get { return _customPropertyList; }
                set
                {
                    if (_customPropertyList != value)
                    {
                        _customPropertyList = value;
                        OnPropertyChanged("CustomPropertyList");
                        // CustomPropertyCount is raised as well because its getter is derived from
                        // this list.
                        OnPropertyChanged("CustomPropertyCount");
                    }
                }
            }
            /// <summary>
            /// 模板名称
            /// </summary>
            [StringValidationAttribute("模板名称", 1, 40)]
            public string TemplateName
            {
                get
                {
                    if (_templateName == null)
                    {
                        return string.Empty;
                    }
                    return _templateName;
                }
                set
                {
                    // The comparison uses the raw input, so setting "  abc  " when "abc" is stored
                    // still runs the cleaning and raises a change.
                    if (_templateName != value)
                    {
                        // Blank or whitespace input is stored as null, and the getter turns null
                        // into an empty string, so readers never see null.
                        if (string.IsNullOrWhiteSpace(value))
                        {
                            _templateName = null;
                        }
                        else
                        {
                            // Invalid characters are stripped first, then the result is trimmed;
                            // for example "  abc  " is stored as "abc".
                            _templateName = JSON.GTA.Utilities.StringUtility.RemoveInvalidCharForSingle(value).Trim();
                        }
                        OnPropertyChanged("TemplateName");
                    }
                }
            }
            #endregion

            #region 公共方法
            /// <summary>
            ///  保存或者替换属性模板
            /// </summary>
            /// <returns></returns>
            public bool SaveOrReplaceAttr()
            {
                if (string.IsNullOrWhiteSpace(TemplateName))
                {
                    MessageBoxHelper.ShowMessage("模板名称不能为空!");
                    return false;
                }
                if (CustomPropertyList == null || CustomPropertyList.Count == 0)
                {
                    MessageBoxHelper.ShowMessage("自定义模板属性不能为空!");
                    return false;
                }
                // Every property with a non-empty Error is collected, and all the messages are
                // shown together, one per line.
                var errorList = CustomPropertyList.Where(c => !string.IsNullOrEmpty(c.Error)).Select(c => c.Error);
                if (errorList.Count() > 0)
                {
                    MessageBoxHelper.ShowMessage(string.Join("\r\n", errorList));
                    return false;
                }
                var template = new CategoryProAttrTemplate();
                // Custom-property templates are saved with CategoryId 0 and the CustomProperties
                // type, which is also the type used by the duplicate checks below.
                template.CategoryId = 0;
                template.CustomProperties = CustomPropertyList;
                template.TemplateName = TemplateName;
                template.UpdateTime = System.DateTime.Now;
                template.TemplateType = (int)TemplateType.CustomProperties;
                // OldName alone decides between update and insert, so passing an oldName with
                // isNew true still takes the update path.
                if (!string.IsNullOrWhiteSpace(OldName))
                {
                    // The template being edited is excluded, so keeping its own name passes;
                    // renaming "A" to "B" fails if another custom-properties template named "B"
                    // exists.
                    if (_viewModelProduct.TemplateAll.Where(m => m.TemplateName != OldName && m.TemplateName == TemplateName && m.TemplateType == template.TemplateType).Count() > 0) 
                    {
                        MessageBoxHelper.ShowMessage("已存在模板名称!");
                        return false;
                    }
                    // The result of the BLL call is returned as is, and it decides whether the
                    // dialog closes.
                    return productBasis.UpdateTemplate(template, OldName);
                }
                else
                {
                    // Names are compared with ==, so the check is exact and case-sensitive.
                    if(_viewModelProduct.TemplateAll.Where(m => m.TemplateName == TemplateName && m.TemplateType == template.TemplateType).Count() > 0) 
                    {
                        MessageBoxHelper.ShowMessage("已存在模板名称!");
                        return false;
                    }
                    return productBasis.SaveAttrTemsData(template);
                }

            }

            #endregion
        }
    }
}
