/*
 * Restricts a WPF text box to integer or decimal input, depending on NumberType. Typed and pasted
 * text both go to ValidateAndInputText. It rebuilds the text from the part before the selection,
 * the new input and the part after the selection, and keeps the result only if it still forms a
 * valid number. The minus sign and the decimal point are handled separately and fill in
 * placeholder digits. OnLostFocus trims half-finished input, and OnTextChanged shows a
 * thousands-separated tooltip for large values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace JSON.GTA.Controls
{
    public class NumberTextBox: TextBox
    {
        /// <summary>
        /// The first digit must be 1 to 9, so "0" and leading zeros are refused. Together with the
        /// 10-character cap in ValidateAndInputText, "1234567890" is accepted but "-1234567890" is
        /// not.
        /// </summary>
        private const String IntRegix = @"^-?[1-9][0-9]{0,9}$";
        /// <summary>
        /// A decimal point must be followed by at least one digit, which is why a typed "." is
        /// handled on its own instead of being checked against this pattern.
        /// </summary>
        private const String DoubleRegix = @"^-?\d+(\.\d+)?$";

        public NumberTextBox()
        {
            // Pasting goes through the same validation as typing, so clipboard text cannot bypass
            // the number rules.
            DataObject.AddPastingHandler(this, TextBoxPastingEventHandler);
        }

        private static void TextBoxPastingEventHandler(object sender, DataObjectPastingEventArgs e)
        {
            // Cancelling the command stops the box from inserting the clipboard text itself; the
            // text is inserted only if ValidateAndInputText accepts it.
            e.CancelCommand();
            e.Handled = true;
            var txtBox = sender as NumberTextBox;
            var inputText = e.DataObject.GetData(typeof(string)) as string;
            txtBox.ValidateAndInputText(inputText);
        }


        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            ValidateAndInputText(e.Text);
            // Marking the event handled on every path keeps the base TextBox from inserting the
            // character, since ValidateAndInputText has already done any insertion.
            e.Handled = true;
        }

        /// <summary>
        /// The selected text is replaced. For Text "123" with the "2" selected and input "5",
        /// prefix is "1", subfix is "3" and the candidate is "153", with the caret after the 5.
        /// </summary>
        private void ValidateAndInputText(string inputText)
        {
            var numberType = NumberType;
            string prefix;
            if (SelectionStart > 0)
                prefix = Text.Substring(0, Math.Min(Text.Length, SelectionStart));
            else prefix = "";
            string subfix;
            int SubfixIndex = SelectionStart + SelectionLength;
            if (SubfixIndex < Text.Length)
                subfix = Text.Substring(SubfixIndex);
            else subfix = "";
            // A minus is accepted only at the very start of text that has no sign yet, and never
            // when IsPositive is set; in every other position it is dropped.
            if (inputText == "-")
            {
                if (IsPositive)
                    return;
                if (prefix == "")
                {
                    if (subfix == "")
                    {
                        // A lone "-" would fail both patterns, so a placeholder 1 is added and
                        // selected, and the next digit replaces it.
                        Text = "-1";
                        SelectionStart = 1;
                        SelectionLength = 1;
                        return;
                    }
                    else if (subfix[0] != '-')
                    {
                        Text = "-" + subfix;
                        SelectionStart = 1;
                        SelectionLength = 0;
                        return;
                    }
                }
            }
            else
            {
                // A point is accepted only in Double mode and only if the text before the caret
                // has none. A missing integer part becomes 0 and a missing fraction becomes a
                // selected 0, so "12" followed by "." gives "12.0" with the final 0 selected.
                if (inputText == ".")
                {
                    if (numberType == NumberType.Double)
                    {
                        if (prefix == "")
                        {
                            if (subfix == "")
                            {
                                Text = "0.0";
                                SelectionStart = 2;
                                SelectionLength = 1;
                                return;
                            }
                            else
                            {
                                Text = "0." + subfix;
                                SelectionStart = 2;
                                SelectionLength = 0;
                                return;
                            }

                        }
                        else if (prefix.IndexOf('.') == -1)
                        {
                            if (subfix == "")
                            {
                                Text = prefix + ".0";
                                SelectionStart = prefix.Length + 1;
                                SelectionLength = 1;
                                return;
                            }
                            else
                            {
                                Text = prefix + "." + subfix;
                                SelectionStart = prefix.Length + 1;
                                SelectionLength = 0;
                                return;
                            }

                        }
                    }
                }
                else
                {
                    var content = prefix + inputText + subfix;
                    if (numberType == NumberType.Int)
                    {
                        if (content.Length <= 10 && Regex.IsMatch(content, IntRegix))
                        {
                            Text = content;
                            SelectionStart = prefix.Length + inputText.Length;
                        }
                        else
                        {
                            // A refused input still deletes the selected text, joining prefix and
                            // subfix with the caret between them.
                            Text = prefix + subfix;
                            SelectionStart = prefix.Length;
                        }
                        SelectionLength = 0;
                        return;
                    }
                    else
                    {
                        // Decimal candidates are capped at 15 characters, counting the sign and
                        // the point.
                        if (content.Length <= 15 && Regex.IsMatch(content, DoubleRegix))
                        {
                            Text = content;
                            SelectionStart = prefix.Length + inputText.Length;
                        }
                        else
                        {
                            Text = prefix + subfix;
                            SelectionStart = prefix.Length;
                        }
                        SelectionLength = 0;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Defaults to Double; digits are checked against the integer rules only when this is Int.
        /// </summary>
        public static readonly DependencyProperty NumberTypeProperty = DependencyProperty.Register("NumberType", typeof(NumberType), typeof(NumberTextBox), new UIPropertyMetadata(NumberType.Double));

        public NumberType NumberType
        {
            get
            {
                return (NumberType)GetValue(NumberTypeProperty);
            }
            set
            {
                SetValue(NumberTypeProperty, value);
            }
        }

        /// <summary>
        /// With IsPositive a minus is never taken.
        /// </summary>
        public static readonly DependencyProperty IsPositiveProperty = DependencyProperty.Register("IsPositive", typeof(bool), typeof(NumberTextBox), new UIPropertyMetadata(false));

        public bool IsPositive
        {
            get { return (bool)GetValue(IsPositiveProperty); }
            set { SetValue(IsPositiveProperty, value); }
        }

        /// <summary>
        /// While on, an amount of 10,000 or more shows itself with thousands separators as the tip,
        /// so its size can be read at a glance.
        /// </summary>
        public static readonly DependencyProperty BigAmountTipEnableProperty = DependencyProperty.Register("BigAmountTipEnable", typeof(bool), typeof(NumberTextBox), new UIPropertyMetadata(true));

        public bool BigAmountTipEnable
        {
            get { return (bool)GetValue(BigAmountTipEnableProperty); }
            set { SetValue(BigAmountTipEnableProperty, value); }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            decimal amount;
            // Parsing uses NumberStyles.Number with the invariant culture. A magnitude of at least
            // 10,000, such as 1234567.5, gets the tip "1,234,567.5".
            if (BigAmountTipEnable && decimal.TryParse(Text, System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out amount) && Math.Abs(amount) >= 10000)
            {
                _bigAmountTip = amount.ToString("#,0.##########", System.Globalization.CultureInfo.InvariantCulture);
                ToolTip = _bigAmountTip;
            }
            else if (_bigAmountTip != null && Equals(ToolTip, _bigAmountTip))
            {
                _bigAmountTip = null;
                ClearValue(ToolTipProperty);
            }
        }

        /// <summary>
        /// Holds the last tip string set by OnTextChanged so it can tell its own tooltip apart from
        /// one set elsewhere.
        /// </summary>
        private string _bigAmountTip;

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            // Deleting characters does not go through the text-input validation, so text such as
            // "-" or "12." can remain; losing focus removes a lone minus or a trailing point.
            if (Text == "-")
                Text = "";
            else if (Text.Length > 0 && Text[Text.Length - 1] == '.')
                Text = Text.Remove(Text.Length - 1);
        }
    }
}
