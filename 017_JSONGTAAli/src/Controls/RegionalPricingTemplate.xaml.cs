/*
 * Exposes a chosen template name and a list of template names as WPF dependency properties. Static
 * change callbacks copy each new value into a private field. A delete-template command is
 * forwarded to subscribers of the DelTemplate event.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// RegionalPricingTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class RegionalPricingTemplate : UserControl
    {
        private string _selectedTemplate;       // 已选中的模板名称
        private List<string> _templateItems;    // 所有模板集合

        #region 可依赖属性

        /// <summary>
        /// Registered with type string and default null, so SetValue rejects values that are not
        /// strings. Each change goes through the static callback to the instance
        /// SelectedTemplateChanged.
        /// </summary>
        public static DependencyProperty SelectedTemplateProperty = DependencyProperty.Register("SelectedTemplate", typeof(string), typeof(RegionalPricingTemplate), new PropertyMetadata(null, new PropertyChangedCallback(SelectedTemplateChanged)));
        /// <summary>
        /// Registered under the name "TemplateItems", not the field's name, so XAML bindings use
        /// TemplateItems; the registered type is List&lt;string&gt;.
        /// </summary>
        public static DependencyProperty ItemsProperty = DependencyProperty.Register("TemplateItems", typeof(List<string>), typeof(RegionalPricingTemplate), new PropertyMetadata(null, new PropertyChangedCallback(ItemsChanged)));

        #endregion

        public RegionalPricingTemplate()
        {
            InitializeComponent();
        }

        #region 事件

        public event EventHandler<ExecutedRoutedEventArgs> DelTemplate;
        // 可根据开发者业务需求删除路由事件参数
        private void TemplateDel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // With no subscribers the command is ignored; sender and the routed args are passed on
            // unchanged.
            if (this.DelTemplate != null) DelTemplate(sender, e);
        }

        #endregion

        #region 属性

        /// <summary>
        /// Typed object for callers, yet the getter casts to string; the registered type keeps the
        /// stored value a string or null.
        /// </summary>
        public object SelectedTemplate
        {
            get { return (string)GetValue(SelectedTemplateProperty); }
            set { SetValue(SelectedTemplateProperty, value); }
        }
        private static void SelectedTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            (o as RegionalPricingTemplate).SelectedTemplateChanged(e.NewValue);
        }
        /// <summary>
        /// A null or non-string value leaves _selectedTemplate holding its previous value.
        /// </summary>
        public void SelectedTemplateChanged(object newValue)
        {
            if (newValue is string)
            {
                this._selectedTemplate = (string)newValue;
            }
        }

        public object TemplateItems
        {
            get { return (List<string>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }
        private static void ItemsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            (o as RegionalPricingTemplate).ItemsChanged(e.NewValue);
        }
        /// <summary>
        /// Only a List&lt;string&gt; replaces _templateItems. Setting the property to null keeps
        /// the old list in the field while GetValue returns null.
        /// </summary>
        protected void ItemsChanged(object newValue)
        {
            if (newValue is List<string>)
            {
                this._templateItems = (List<string>)newValue;
            }
        }

        #endregion

    }
}
