/*
 * Defines a user control that shows a text and a price text, with an editor the user opens by
 * double-clicking. Each public property is a dependency property, so XAML can bind and style it.
 * IsEdit allows editing, IsDisplayEdit shows the editor, and EditWidth and EditHeight give its
 * size. A double-click turns IsDisplayEdit on only when IsEdit is true, and focus arriving at root
 * turns it off again.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary.MarketingModuleNew
{
    /// <summary>
    /// Interaction logic for TextBlockModule.xaml
    /// </summary>
    public partial class TextBlockModule : UserControl
    {
        /// <summary>
        /// Text, PriceText, Properties and the two row counts are registered without metadata, so
        /// they start as null or 0.
        /// </summary>
        public static readonly DependencyProperty
        TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlockModule));

        public static readonly DependencyProperty
          PriceTextProperty = DependencyProperty.Register("PriceText", typeof(string), typeof(TextBlockModule));

        public static readonly DependencyProperty
          PropertiesProperty = DependencyProperty.Register("Properties", typeof(TextBlockProperties), typeof(TextBlockModule));

        public static readonly DependencyProperty
         RowShowNumberProperty = DependencyProperty.Register("RowShowNumber", typeof(int), typeof(TextBlockModule));

        public static readonly DependencyProperty
         DefaultRowShowNumberProperty = DependencyProperty.Register("DefaultRowShowNumber", typeof(int), typeof(TextBlockModule));

        /// <summary>
        /// Both display flags default to true, so the text and the price show unless they are
        /// turned off.
        /// </summary>
        public static readonly DependencyProperty
        IsDisplayProperty = DependencyProperty.Register("IsDisplay", typeof(bool), typeof(TextBlockModule), new PropertyMetadata(true));

        public static readonly DependencyProperty
        IsDisplayPriceProperty = DependencyProperty.Register("IsDisplayPrice", typeof(bool), typeof(TextBlockModule), new PropertyMetadata(true));

        /// <summary>
        /// Editing is off by default and the editor starts hidden.
        /// </summary>
        public static readonly DependencyProperty
        IsEditProperty = DependencyProperty.Register("IsEdit", typeof(bool), typeof(TextBlockModule), new PropertyMetadata(false));

        public static readonly DependencyProperty
        IsDisplayEditProperty = DependencyProperty.Register("IsDisplayEdit", typeof(bool), typeof(TextBlockModule), new PropertyMetadata(false));

        /// <summary>
        /// The defaults are int literals because the registered type is int; a default of another
        /// type, such as 150.0, would make registration fail.
        /// </summary>
        public static readonly DependencyProperty
        EditWidthProperty = DependencyProperty.Register("EditWidth", typeof(int), typeof(TextBlockModule), new PropertyMetadata(150));

        public static readonly DependencyProperty
        EditHeightProperty = DependencyProperty.Register("EditHeight", typeof(int), typeof(TextBlockModule), new PropertyMetadata(20));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public string PriceText
        {
            get { return (string)GetValue(PriceTextProperty); }
            set { SetValue(PriceTextProperty, value); }
        }
        public TextBlockProperties Properties
        {
            get { return (TextBlockProperties)GetValue(PropertiesProperty); }
            set { SetValue(PropertiesProperty, value); }
        }

        public int RowShowNumber
        {
            get { return (int)GetValue(RowShowNumberProperty); }
            set { SetValue(RowShowNumberProperty, value); }
        }
        public int DefaultRowShowNumber
        {
            get { return (int)GetValue(DefaultRowShowNumberProperty); }
            set { SetValue(DefaultRowShowNumberProperty, value); }
        }
        public bool IsDisplay
        {
            get { return (bool)GetValue(IsDisplayProperty); }
            set { SetValue(IsDisplayProperty, value); }
        }
        public bool IsDisplayPrice
        {
            get { return (bool)GetValue(IsDisplayPriceProperty); }
            set { SetValue(IsDisplayPriceProperty, value); }
        }

        public bool IsEdit
        {
            get { return (bool)GetValue(IsEditProperty); }
            set { SetValue(IsEditProperty, value); }
        }

        public bool IsDisplayEdit
        {
            get { return (bool)GetValue(IsDisplayEditProperty); }
            set { SetValue(IsDisplayEditProperty, value); }
        }

        public int EditWidth
        {
            get { return (int)GetValue(EditWidthProperty); }
            set { SetValue(EditWidthProperty, value); }
        }
        public int EditHeight
        {
            get { return (int)GetValue(EditHeightProperty); }
            set { SetValue(EditHeightProperty, value); }
        }

        public TextBlockModule()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens the editor only when editing is allowed; otherwise a double-click does nothing
        /// here.
        /// </summary>
        private void root_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (IsEdit)
            {
                IsDisplayEdit = true;
            }
        }

        /// <summary>
        /// GotFocus is a bubbling routed event, so focus landing on an element inside root also
        /// raises it and hides the editor.
        /// </summary>
        private void root_GotFocus(object sender, RoutedEventArgs e)
        {
            IsDisplayEdit = false;
        }
    }
}
