/*
 * User control around a template selector that passes its actions to the host. Add, Save As and
 * Use are dependency properties holding handler delegates. Assigning a non-null delegate makes the
 * matching button visible through EventChanged, and each button click calls whichever delegate is
 * stored at that moment. Edit and Delete are ordinary events raised from routed command handlers.
 * Use first calls TemplateSettingConfig.ShowDialog with a template type picked from the handler's
 * method name, and invokes the handler only when that call returns true. Property-changed
 * callbacks copy the template list and the selected name into private fields.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using _DependencyProperty = System.Windows.DependencyProperty;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// ComboBoxTemplateControl.xaml 的交互逻辑
    /// </summary>
    public partial class ComboBoxTemplateControl : UserControl
    {
        public ComboBoxTemplateControl()
        {
            InitializeComponent();
            // Save As stays hidden until a non-null SaveAsTemplate is assigned; the markup decides
            // how the Add and Use buttons look before that.
            butSave.Visibility = Visibility.Hidden;
        }

        public object TemplateItems
        {
            get {return GetValue(ItemsProperty) ;}
            set { SetValue(ItemsProperty, value); }
        }
        /// <summary>
        /// The CLR property is typed object, but the registration uses List&lt;string&gt;. The
        /// callback copies the new value into _templateItems only when it is a List&lt;string&gt;,
        /// so any other value, null included, keeps the previous list.
        /// </summary>
        public static System.Windows.DependencyProperty ItemsProperty = _DependencyProperty.Register("TemplateItems", typeof(List<string>), typeof(ComboBoxTemplateControl), new PropertyMetadata(null, new System.Windows.PropertyChangedCallback(ItemsChanged)));
        private static void ItemsChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((ComboBoxTemplateControl)o).ItemsChanged(e.NewValue);
        }
        protected void ItemsChanged(object newValue)
        {
            if (newValue is List<string>)
            {
                _templateItems = (List<string>)newValue;
            }
        }
        private List<string> _templateItems;

        public object SelectedTemplate
        {
            get { return GetValue(SelectedTemplateProperty); }
            set { SetValue(SelectedTemplateProperty, value); }
        }
        /// <summary>
        /// Non-string values, null included, leave _selectedTemplate at its previous value.
        /// </summary>
        public static System.Windows.DependencyProperty SelectedTemplateProperty = _DependencyProperty.Register("SelectedTemplate", typeof(string), typeof(ComboBoxTemplateControl), new PropertyMetadata(null, new System.Windows.PropertyChangedCallback(SelectedTemplateChanged)));

        private static void SelectedTemplateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((ComboBoxTemplateControl)o).SelectedTemplateChanged(e.NewValue);
        }
        protected void SelectedTemplateChanged(object newValue)
        {
            if (newValue is string)
            {
                _selectedTemplate = (string)newValue;
            }
        }
        private string _selectedTemplate;

        //添加编辑关联的事件
        public event EventHandler<ExecutedRoutedEventArgs> EditTemplate = null;
        /// <summary>
        /// These are plain events rather than dependency properties, so they never change button
        /// visibility; the command handlers below raise them.
        /// </summary>
        public event EventHandler<ExecutedRoutedEventArgs> DelTemplate = null;

        public GridLength SaveAsColumnWidth
        {
            get
            {
                return (GridLength)GetValue(SaveAsColumnWidthProperty);
            }
            set
            {
                SetValue(SaveAsColumnWidthProperty, value);
            }
        }
        /// <summary>
        /// Defaults to GridLength.Auto when not set.
        /// </summary>
        public static readonly DependencyProperty SaveAsColumnWidthProperty =  _DependencyProperty .Register("SaveAsColumnWidth", typeof(GridLength), typeof(ComboBoxTemplateControl), new PropertyMetadata(GridLength.Auto));

        public EventHandler<RoutedEventArgs> SaveAsTemplate
        {
            get { return (EventHandler<RoutedEventArgs>)GetValue(SaveAsTemplateProperty); }
            set { SetValue(SaveAsTemplateProperty, value); }
        }
        /// <summary>
        /// Holds a handler rather than an event so it can be assigned like any dependency property.
        /// The three handler properties all share EventChanged.
        /// </summary>
        public static readonly DependencyProperty SaveAsTemplateProperty = _DependencyProperty.Register("SaveAsTemplate", typeof(EventHandler<RoutedEventArgs>), typeof(ComboBoxTemplateControl), new PropertyMetadata(null, new PropertyChangedCallback(EventChanged)));

        public EventHandler<RoutedEventArgs> AddTemplate
        {
            get { return (EventHandler<RoutedEventArgs>)GetValue(AddTemplateProperty); }
            set { SetValue(AddTemplateProperty, value); }
        }
        public static readonly DependencyProperty AddTemplateProperty = _DependencyProperty.Register("AddTemplate", typeof(EventHandler<RoutedEventArgs>), typeof(ComboBoxTemplateControl), new PropertyMetadata(null, new PropertyChangedCallback(EventChanged)));

        public EventHandler<RoutedEventArgs> UseTemplate
        {
            get { return (EventHandler<RoutedEventArgs>)GetValue(UseTemplateProperty); }
            set { SetValue(UseTemplateProperty, value); }
        }
        public static readonly DependencyProperty UseTemplateProperty = _DependencyProperty.Register("UseTemplate", typeof(EventHandler<RoutedEventArgs>), typeof(ComboBoxTemplateControl), new PropertyMetadata(null, new PropertyChangedCallback(EventChanged)));


        private static void EventChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ComboBoxTemplateControl)d).EventChanged(e.NewValue, e.Property.Name);
        }

        /// <summary>
        /// Switches on e.Property.Name, which is the name passed to Register, so these strings must
        /// stay identical to the registrations. A null value leaves visibility untouched, so once
        /// shown a button stays visible.
        /// </summary>
        private void EventChanged(object newValue, string name)
        {
            if (newValue != null)
            {
                switch (name)
                {
                    case "SaveAsTemplate":
                       butSave.Visibility = Visibility.Visible;
                        break;
                    case "AddTemplate":
                        butAdd.Visibility = Visibility.Visible;
                        break;
                    case "UseTemplate":
                        butApplay.Visibility = Visibility.Visible;
                        break;
                }
            }
        }

        /// <summary>
        /// 添加模板
        /// </summary>
        void AddTemplate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The handler is read through GetValue on each click, so replacing the property later
            // changes which code runs.
            if (AddTemplate != null)
                AddTemplate(sender, e);
        }

        /// <summary>
        /// 另存为模板
        /// </summary>
        void SaveAsTemplate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (SaveAsTemplate != null)
                SaveAsTemplate(sender, e);
        }

        /// <summary>
        /// 编辑模板 与编辑按钮关联
        /// </summary>
        void TemplateEdit_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (EditTemplate != null)
                EditTemplate(sender, e);
        }

        /// <summary>
        /// 删除模板 与删除按钮关联
        /// </summary>
        void TemplateDel_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            if (DelTemplate != null)
                DelTemplate(sender, e);
        }

        /// <summary>
        /// 使用模板
        /// </summary>
        void UseTemplate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (UseTemplate != null)
            {
                // The choice depends on the handler's own method name: a handler named
                // UseTemplate_Click selects ProductTemplate, and any other name selects
                // SystemAttrTemplate. Renaming the host's handler therefore switches the template
                // type.
                if (TemplateSettingConfig.ShowDialog(UseTemplate.Method.Name == "UseTemplate_Click" ? TemplateType.ProductTemplate : TemplateType.SystemAttrTemplate))
                    UseTemplate(sender, e);
            }
        }
    }
}
