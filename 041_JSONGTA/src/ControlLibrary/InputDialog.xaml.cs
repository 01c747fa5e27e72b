/*
 * Shows a modal text box that returns a line or several lines of text, an integer or a decimal.
 * Every public ShowInputDialog overload leads into the private one. That one builds the window,
 * copies the starting text into Value, and copies it back only when the dialog closes with true.
 * Validation runs through IDataErrorInfo on Value, and OK closes the dialog only when Error is
 * empty, so callers that read back an int or double can parse the text without a failure.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 输入框：输入一行（或多行）文字、整数或小数
    /// </summary>
    public partial class InputDialog : BaseWindow, IDataErrorInfo
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(InputDialog), new PropertyMetadata(null));

        private enum ValueType
        {
            String,
            Int,
            Double
        }

        /// <summary>
        /// Set once in the constructor; it decides which parse check the indexer applies to Value.
        /// </summary>
        private ValueType _type;

        private InputDialog(ValueType type)
        {
            InitializeComponent();
            _type = type;
        }

        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Error
        {
            // Error is only the Value check, so it is empty exactly when the indexer accepts
            // Value.
            get { return this["Value"]; }
        }

        /// <summary>
        /// An empty value is refused for every type; Int and Double must also parse.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "Value")
                {
                    if (string.IsNullOrWhiteSpace(Value))
                    {
                        return lang.EmptyValueMessage;
                    }
                    // String has no case here, so any non-blank text passes.
                    switch (_type)
                    {
                        case ValueType.Int:
                            int intResult;
                            // int.TryParse uses the current culture; "12" passes, while "12.5" or
                            // "abc" returns the message.
                            if (!int.TryParse(Value, out intResult))
                                return lang.NoIntMessage;
                            break;
                        case ValueType.Double:
                            double doubleResult;
                            if (!double.TryParse(Value, out doubleResult))
                                return lang.NoIntMessage;
                            break;
                    }
                }
                return string.Empty;
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Re-checks on the click, so an invalid value keeps the window open and shows the
            // message instead of closing.
            string errorMessage = Error;
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(errorMessage);
            }
        }

        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            // Focusing and selecting the starting text lets typing replace it at once.
            key.Focus();
            key.SelectAll();
        }

        private static bool ShowInputDialog(string title, ValueType type, bool isMultiLine, ref string value)
        {
            var inputDialog = new InputDialog(type);
            inputDialog.Title = title;
            // With the active window as owner, the dialog stays above that window.
            inputDialog.Owner = ApplicationExpand.GetActiveWindow(Application.Current);
            // Multi-line layout is a resizable 500 by 400 window where Enter inserts a new line
            // and long text wraps with a scroll bar. Single-line input sizes its height to the
            // content.
            if (isMultiLine)
            {
                inputDialog.key.VerticalAlignment = VerticalAlignment.Stretch;
                inputDialog.Height = 400;
                inputDialog.Width = 500;
                inputDialog.ResizeMode = ResizeMode.CanResizeWithGrip;
                inputDialog.key.AcceptsReturn = true;
                inputDialog.key.TextWrapping = TextWrapping.Wrap;
                inputDialog.key.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            else
            {
                inputDialog.SizeToContent = SizeToContent.Height;
            }
            inputDialog.Value = value;
            // ShowDialog returns a nullable bool; closing any other way gives false or null, both
            // treated as cancel, and value keeps what was passed in.
            if (inputDialog.ShowDialog() == true)
            {
                value = inputDialog.Value;
                return true;
            }
            return false;
        }

        public static bool ShowInputDialog(string title, ref string value)
        {
            return ShowInputDialog(title, false, ref value);
        }

        /// <summary>
        /// 多行输入时窗体可调大小，回车换行
        /// </summary>
        public static bool ShowInputDialog(string title, bool isMultiLine, ref string value)
        {
            return ShowInputDialog(title, ValueType.String, isMultiLine, ref value);
        }

        public static bool ShowInputDialog(string title, ref int value)
        {
            // The current number becomes the starting text, e.g. 42 shows "42".
            string val = value.ToString();
            if (ShowInputDialog(title, ValueType.Int, false, ref val))
            {
                // Parse cannot fail here because OK only closes the dialog after int.TryParse
                // accepted the same text.
                value = int.Parse(val);
                return true;
            }
            return false;
        }

        public static bool ShowInputDialog(string title, ref double value)
        {
            string val = value.ToString();
            if (ShowInputDialog(title, ValueType.Double, false, ref val))
            {
                // As with the int overload, the dialog already checked this text with
                // double.TryParse before closing with true.
                value = double.Parse(val);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Callers that take the answer as an out argument (text, int or double) start from an
        /// empty box.
        /// </summary>
        public static bool ShowInputDialog<T>(string title, out T value)
        {
            return ShowInputDialog(title, false, out value);
        }

        public static bool ShowInputDialog<T>(string title, bool isMultiLine, out T value)
        {
            // Only int and double get a numeric check; any other T is checked as plain text.
            ValueType type = typeof(T) == typeof(int) ? ValueType.Int : typeof(T) == typeof(double) ? ValueType.Double : ValueType.String;
            string val = string.Empty;
            if (ShowInputDialog(title, type, isMultiLine, ref val))
            {
                // ChangeType turns the accepted text into T, e.g. "7" into 7 for int.
                value = (T)Convert.ChangeType(val, typeof(T));
                return true;
            }
            // On cancel the out value is T's default, e.g. 0 for int or null for string.
            value = default(T);
            return false;
        }
    }
}
