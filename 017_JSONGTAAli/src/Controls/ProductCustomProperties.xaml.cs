/*
 * Code-behind for a WPF user control that edits a product's list of custom name/value properties
 * and manages named custom-property templates. The list lives in the CustomProperties dependency
 * property as an immutable ReadOnlyCollection, so every add, delete, clear or batch edit builds a
 * fresh list, wraps it in a new collection and writes it back with SetCurrentValue, adjusting
 * CustomPropertyCount alongside. Template actions go through the ProductViewModel captured when
 * the ViewModel property changes, so that property must be set before any template button is used.
 * After batch edits and each text change, RepeatValidation flags items whose names repeat.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GtaFunctions = JSON.GTA.Entity.GtaFunctions;
using TemplateType = JSON.GTA.Ali.Entity.TemplateType;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ProductCustomProperties.xaml 的交互逻辑
    /// </summary>
    public partial class ProductCustomProperties : UserControl
    {
        /// <summary>
        /// Typed copy of the ViewModel dependency property, used by the template handlers; it stays
        /// null until a ProductViewModel is assigned.
        /// </summary>
        private ProductViewModel _viewModel;
        private bool isdiolg;
        private bool ishide = false;
        #region 依赖属性
        #region ViewModel 绑定属性的ViewModel

        public static DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(object), typeof(ProductCustomProperties), new PropertyMetadata(null, ViewModelPropertyChanged));


        /// <summary>
        /// Static callback required by the dependency property system; it forwards the new value to
        /// the instance method.
        /// </summary>
        static void ViewModelPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((ProductCustomProperties)o).ViewModelPropertyChanged(e.NewValue);
        }
        /// <summary>
        /// Keeps _viewModel only when the new value is a ProductViewModel, so assigning null or
        /// another type leaves the previous view model in place.
        /// </summary>
        public void ViewModelPropertyChanged(object newValue)
        {
            if (newValue is ProductViewModel)
                _viewModel = newValue as ProductViewModel;
        }
        public object ViewModel
        {
            get { return (object)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        #endregion

        /// <summary>
        /// Write-only switch for dialog use: true hides the template panel and shows Save and
        /// Cancel; false only stores the flag and changes no visibility.
        /// </summary>
        public bool Isdiolg
        {
            set
            {
                if (value)
                {
                    attrTemplate.Visibility = Visibility.Collapsed;
                    SaveBut.Visibility = Visibility.Visible;
                    CancelBut.Visibility = Visibility.Visible;
                }
                isdiolg = value;
            }
        }
        /// <summary>
        /// Write-only switch: true hides the template panel and both dialog buttons; false only
        /// stores the flag.
        /// </summary>
        public bool Ishide
        {
            set
            {
                if (value)
                {
                    attrTemplate.Visibility = Visibility.Collapsed;
                    SaveBut.Visibility = Visibility.Collapsed;
                    CancelBut.Visibility = Visibility.Collapsed;
                }
                ishide = value;
            }
        }
        #region CustomPropertyCount 产品属性数量

        /// <summary>
        /// Row count kept beside CustomProperties; the handlers below adjust it each time they
        /// replace the collection.
        /// </summary>
        public int CustomPropertyCount
        {
            get { return (int)GetValue(CustomPropertyCountProperty); }
            set { SetValue(CustomPropertyCountProperty, value); }
        }

        public static readonly DependencyProperty CustomPropertyCountProperty =
            DependencyProperty.Register("CustomPropertyCount", typeof(int), typeof(ProductCustomProperties), new PropertyMetadata(0));

        #endregion

        #region CustomProperties

        /// <summary>
        /// Always replaced as a whole rather than mutated, because a ReadOnlyCollection cannot be
        /// changed and a new instance makes the property raise its change notification.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty> CustomProperties
        {
            get { return (System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty>)GetValue(CustomPropertiesProperty); }
            set { SetValue(CustomPropertiesProperty, value); }
        }

        public static readonly DependencyProperty CustomPropertiesProperty =
            DependencyProperty.Register("CustomProperties", typeof(System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty>), typeof(ProductCustomProperties), new PropertyMetadata(null));
        #endregion

        #endregion

        public ProductCustomProperties()
        {
            InitializeComponent();

        }

        /// <summary>
        /// The button's Tag carries the row's property object; List.Remove drops its first match
        /// from a copy, and SetCurrentValue updates both properties without discarding any binding
        /// on them.
        /// </summary>
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductCustomProperties_浏览器产品编辑_产品自定义属性_删除自定义属性);
            var delTran = (AliProductCustomProperty)((Button)sender).Tag;
            var collections = new List<AliProductCustomProperty>(this.CustomProperties);
            collections.Remove(delTran);
            this.SetCurrentValue(CustomPropertiesProperty, new System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty>(collections));
            this.SetCurrentValue(CustomPropertyCountProperty, this.CustomPropertyCount - 1);
        }

        /// <summary>
        /// Copies the current items when present, appends one blank property and raises the count
        /// by one, so a null collection becomes a one-item list.
        /// </summary>
        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductCustomProperties_浏览器产品编辑_产品自定义属性_添加自定义属性);
            var collections = new List<AliProductCustomProperty>();
            if (this.CustomProperties != null)
                collections.AddRange(this.CustomProperties);
            collections.Add(new AliProductCustomProperty());
            this.SetCurrentValue(CustomPropertiesProperty, new System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty>(collections));
            this.SetCurrentValue(CustomPropertyCountProperty, this.CustomPropertyCount + 1);
        }

        /// <summary>
        /// Does nothing, not even prompting, when the collection is null; otherwise asks for
        /// confirmation and then stores an empty collection and a count of zero.
        /// </summary>
        private void DelAllItem_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductCustomProperties_浏览器产品编辑_产品自定义属性_清空自定义属性);
            if (this.CustomProperties != null)
            {
                if (MessageBoxHelper.ConfirmYesNo("确定清空当前产品的全部自定义属性？"))
                {
                    var collecionts = new List<AliProductCustomProperty>(this.CustomProperties);
                    collecionts.Clear();
                    this.SetCurrentValue(CustomPropertiesProperty, new System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty>(collecionts));
                    this.SetCurrentValue(CustomPropertyCountProperty, 0);
                }
            }
        }

        /// <summary>
        /// Opens the template editor with no template name; the view model refreshes its
        /// custom-attribute templates only if the dialog returns true.
        /// </summary>
        private void AddCustomPropertiesTemplate_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductCustomProperties_浏览器产品编辑_产品自定义属性_新增自定义属性模板按钮);
            ProductCustomAttr productCustomAttr = new ProductCustomAttr(_viewModel, null, false);
            if (productCustomAttr.ShowDialog() == true)
            {
                _viewModel.Refresh(TemplateType.CustomAttr);
            }
        }

        /// <summary>
        /// The command parameter is the template name; deletion is delegated to the view model
        /// after the user confirms.
        /// </summary>
        private void AttrNameDel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductCustomProperties_浏览器产品编辑_产品自定义属性_删除自定义属性模板按钮);
            var name = (string)e.Parameter;
            if (MessageBoxHelper.ConfirmYesNo(string.Format("确认删除模版{0}", name)))
            {
                _viewModel.DeleteTemplate(name, TemplateType.CustomAttr);
            }

        }

        /// <summary>
        /// Same editor as for a new template, but given the existing name; a true dialog result
        /// refreshes the template list.
        /// </summary>
        private void AttrNameEdit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductCustomProperties_浏览器产品编辑_产品自定义属性_编辑自定义属性模板按钮);
            var name = (string)e.Parameter;
            ProductCustomAttr productCustomAttr = new ProductCustomAttr(_viewModel, name, false);
            if (productCustomAttr.ShowDialog() == true)
            {
                _viewModel.Refresh(TemplateType.CustomAttr);
            }
        }

        /// <summary>
        /// "请选择" is the placeholder entry of the template chooser, so it counts as no selection
        /// just like an empty name.
        /// </summary>
        private void AppliCustomTemplate_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductCustomProperties_浏览器产品编辑_产品自定义属性_应用属性模板_应用按钮);
            var templateName = _viewModel.SelectedCustomAttrTemplateName;
            if (!string.IsNullOrEmpty(templateName) && templateName != "请选择")
            {
                _viewModel.UpdateProperty(templateName, TemplateType.CustomAttr);

            }
            else
            {
                MessageBoxHelper.ShowMessage("未选择属性模板");
            }
        }

        /// <summary>
        /// Passes an empty name to the view model, which handles naming and saving the current
        /// properties as a template.
        /// </summary>
        private void SaveAsCustomPropertiesTemplate_Click(object sender, RoutedEventArgs e)
        {
            FunctionRecord.Current.Record(GtaFunctions.ProductCustomProperties_浏览器产品编辑_产品自定义属性_应用属性模板_另存为属性模板按钮);
            String name = "";
            _viewModel.SaveOrReplaceAttr(name, TemplateType.CustomAttr);
        }

        /// <summary>
        /// Raised when Cancel is clicked, so a hosting dialog can close itself; the original sender
        /// and arguments are passed through.
        /// </summary>
        public event EventHandler<RoutedEventArgs> CustomAttrCancel_Click;

        public event EventHandler<RoutedEventArgs> CustomAttrSave_Click;


        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CustomAttrCancel_Click != null)
            {
                CustomAttrCancel_Click.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Forwards Save to any subscriber; no data is changed here.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (CustomAttrSave_Click != null)
            {
                CustomAttrSave_Click.Invoke(sender, e);
            }
        }
        /// <summary>
        /// Opens a text editor prefilled with the current properties, one "name：value" line each,
        /// and on confirm rebuilds the whole list from the edited lines. The array is reversed and
        /// each line is prepended, which restores the original order: for [A:1, B:2], B gives
        /// "B：2\r\n", then A gives "A：1\r\nB：2\r\n". Items with both name and value blank are left
        /// out.
        /// </summary>
        private void BatchModifying_Click(object sender, RoutedEventArgs e)
        {
            string remarks = string.Empty;
            if (CustomProperties != null)
            {
                var reversed = CustomProperties.ToArray();
                Array.Reverse(reversed);
                foreach (var property in reversed)
                {
                    if (!string.IsNullOrWhiteSpace(property.Name) || !string.IsNullOrWhiteSpace(property.Value))
                    {
                        remarks = property.Name + "：" + property.Value + "\r\n" + remarks;
                    }
                }
            }
            var batchModifying = new BatchModifying(CustomProperties != null ? CustomProperties.Count : 0, remarks, false);
            if (batchModifying.ShowDialog() == true)
            {
                // Starts from an empty list, so the edited text replaces every existing property
                // rather than adding to them.
                List<AliProductCustomProperty> collections = new List<AliProductCustomProperty>();
                for (int i = 0; i < batchModifying.contentText.Length; i++)
                {
                    var stringlist = new List<string>();
                    var endpoint = 0;
                    var endpoint2 = 0;
                    // Split characters: full-width colon, semicolon and ASCII colon; only the
                    // first one found in a line splits it.
                    var access = new char[] { '：', ';', ':' };
                    // For "Color: Red" the first match is index 5, giving name "Color" and value
                    // "Red"; anything after further separators stays in the value.
                    endpoint = batchModifying.contentText[i].IndexOfAny(access, endpoint2);
                    if (endpoint >= 0)
                    {
                        stringlist.Add(batchModifying.contentText[i].Substring(endpoint2, endpoint - endpoint2).Trim());
                        endpoint2 = endpoint + 1;
                        stringlist.Add(batchModifying.contentText[i].Substring(endpoint2).Trim());
                    }
                    else
                    {
                        // With no separator the line is split with SplitExt on a space; "Size 10"
                        // yields name "Size" and value "10", and any further pieces are dropped.
                        var strings = batchModifying.contentText[i].SplitExt(" ");
                        if (strings.Count() > 1)
                        {
                            stringlist.Add(strings[0].Trim());
                            stringlist.Add(strings[1].Trim());
                        }
                        else
                        {
                            // A single piece is kept untrimmed and becomes a name with an empty
                            // value below.
                            stringlist.Add(batchModifying.contentText[i]);
                        }
                    }
                    var item = new AliProductCustomProperty();
                    // Two parts give a name/value item; the properties are rewritten after each
                    // accepted line, so the final state matches the full list.
                    if (stringlist.Count > 1)
                    {
                        item.Name = stringlist[0];
                        item.Value = stringlist[1];
                        collections.Add(item);
                        this.SetCurrentValue(CustomPropertiesProperty, new System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty>(collections));
                        this.SetCurrentValue(CustomPropertyCountProperty, collections.Count);
                    }
                    else if (!stringlist.Any(x => string.IsNullOrWhiteSpace(x)))
                    {
                        item.Name = stringlist[0];
                        item.Value = string.Empty;
                        collections.Add(item);
                        this.SetCurrentValue(CustomPropertiesProperty, new System.Collections.ObjectModel.ReadOnlyCollection<AliProductCustomProperty>(collections));
                        this.SetCurrentValue(CustomPropertyCountProperty, collections.Count);
                    }
                }
                // Marks duplicate names in the rebuilt list.
                RepeatValidation();
            }
        }

        /// <summary>
        /// Revalidates on every text edit so duplicate markers follow the user's typing.
        /// </summary>
        private void Textchanged_Click(object sender, TextChangedEventArgs e)
        {
            RepeatValidation();
        }
        /// <summary>
        /// Sets NameList as the per-item duplicate message. For each item whose name appears more
        /// than once, the name is added to keyList, and the message is set only once keyList
        /// already holds that name twice, so with names [A, A, B] the second A is marked; items
        /// with a unique name have the message cleared.
        /// </summary>
        public void RepeatValidation()
        {
            if (CustomProperties != null)
            {
                string _error = null;
                List<string> keyList = new List<string>();
                foreach (var item in CustomProperties)
                {

                    if (CustomProperties.Where(s => s.Name == item.Name)?.Count() > 1)
                    {
                        keyList.Add(item.Name);
                        if (keyList.Where(o => o == item.Name)?.Count() > 1)
                        {
                            item.NameList = "属性值重复，请重新输入！";
                        }
                    }
                    else
                    {
                        item.NameList = null;
                    }

                }
                _error = _error + string.Join(Environment.NewLine, CustomProperties?.Where(s => !string.IsNullOrWhiteSpace(s.Error))?.Select(o => o.Error));
            }
        }
    }
}
