/*
 * Modal text-input dialog. ShowInputDialog sizes the window for single-line or multi-line input,
 * seeds Value and writes the edited text back to the caller only when the dialog is confirmed.
 * Validation goes through IDataErrorInfo: OK closes the window only when Value is not blank, and
 * otherwise shows the error message.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// InputMobileText.xaml 的交互逻辑
    /// </summary>
    public partial class InputMobileText : BaseWindow,IDataErrorInfo
    {
        public InputMobileText()
        {
            InitializeComponent();
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Registered with a null default; ShowInputDialog assigns it before the window is shown.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(InputMobileText), new PropertyMetadata(null));
        
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Error defers to the indexer for "Value", so empty or whitespace-only text is
            // rejected with Lang.EmptyValueErrorMessage.
            var message = this.Error;
            if (string.IsNullOrWhiteSpace(message))
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(message);
            }
        }

        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #region IDataErrorInfo Members

        public string Error
        {
            get { return this["Value"]; }
        }

        public string this[string columnName]
        {
            get
            {
                // Only "Value" is validated; any other column name always returns an empty string,
                // meaning no error.
                if (columnName == "Value" && string.IsNullOrWhiteSpace(Value))
                {
                    return Lang.EmptyValueErrorMessage;
                }
                return String.Empty;
            }
        }

        #endregion
        public static bool ShowInputDialog(string title, bool isMultiLine, ref string value)
        {
            var win = new InputMobileText();
            win.Title = title;
            // Multi-line mode gives a resizable 600x500 window whose box accepts Enter and
            // scrolls. Single-line mode is 100 tall with Enter and scrolling disabled.
            if (isMultiLine)
            {
                win.key.Margin = new Thickness(5);
                win.key.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                win.Height = 500;
                win.Width = 600;
                win.ResizeMode = System.Windows.ResizeMode.CanResizeWithGrip;
                win.key.AcceptsReturn = true;
                win.key.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            else
            {
                win.key.Height = 21;
                win.Height = 100;
                win.key.AcceptsReturn = false;
                win.key.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
            win.Value = value;
            // A null DialogResult, as when the window is closed without OK or Cancel, counts as
            // false, and the ref value stays unchanged.
            bool result = win.ShowDialog() == true;
            if (result)
            {
                value = win.Value;
            }
            win = null;
            return result;
        }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            // Focusing and selecting all text lets the user overwrite the seeded value by simply
            // typing.
            this.key.Focus();
            this.key.SelectAll();
        }
    }
}
