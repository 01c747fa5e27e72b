/*
 * Dialog that finds and replaces text in the Chinese or the English trade name of each DataInfo
 * item in a caller-supplied list, changing the items in place. The constructor stores the list and
 * a code ("CN" or "EN"), and that code picks both the window title and the field that gets edited.
 * The find button passes the stored code to ReplaceContentItems. Validation through IDataErrorInfo
 * requires non-blank search text. When at least one item matched, the dialog closes with
 * DialogResult true; otherwise it shows a message and stays open.
 */
using JSON.GTA.Ali.Controls;
using static JSON.GTA.Ali.Views.ProductCustomInfo;
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// FindAndReplaceContent.xaml 的交互逻辑
    /// </summary>
    public partial class FindAndReplaceContent : BaseWindow, IDataErrorInfo
    {
        public List<DataInfo> ListDataInfo { get; set; }

        public FindAndReplaceContent(List<DataInfo> list, string code)
        {
            InitializeComponent();
            ListDataInfo = list;
            CodeName = code;
            // Any code other than "CN" or "EN" leaves the title as set by the XAML.
            if (code == "CN")
            {
                Title = "查找替换中文品名";
            }
            else if (code == "EN")
            {
                Title = "查找替换英文品名";
            }
        }

        public string SelectName
        {
            get { return (string)GetValue(SelectNameProperty); }
            set { SetValue(SelectNameProperty, value); }
        }

        public static readonly DependencyProperty SelectNameProperty =
            DependencyProperty.Register("SelectName", typeof(string), typeof(FindAndReplaceContent), new PropertyMetadata(null));

        public string Replace
        {
            get { return (string)GetValue(ReplaceProperty); }
            set { SetValue(ReplaceProperty, value); }
        }

        public static readonly DependencyProperty ReplaceProperty =
            DependencyProperty.Register("Replace", typeof(string), typeof(FindAndReplaceContent), new PropertyMetadata(null));

        /// <summary>
        /// Only SelectName is validated: blank or whitespace text returns the
        /// lang.SelectContentName message, and every other column returns an empty string, which
        /// means valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "SelectName")
                {
                    if (string.IsNullOrWhiteSpace(this.SelectName))
                    {
                        return lang.SelectContentName;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Error reuses the SelectName check, so an empty Error is what ReplaceContentItems takes
        /// as valid input.
        /// </summary>
        public string Error
        {
            get
            {
                return this["SelectName"];
            }
        }

        public string CodeName { get; set; }

        private void Colse_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public void ReplaceContentItems(string code)
        {
            // Counts items skipped because their name lacks the search text; comparing it with the
            // list size later tells whether anything matched.
            var IsContainItems = 0;
            var isCN = string.Empty;
            if (string.IsNullOrWhiteSpace(Error))
            {
                foreach (var f in ListDataInfo)
                {
                    if (code == "CN")
                    {
                        isCN = "中文";
                        if (IgnoreCase.IsChecked == true)
                        {
                            // With ignore case ticked, an ordinal case-insensitive IndexOf tests
                            // for the text, then VB Strings.Replace with CompareMethod.Text
                            // replaces every occurrence (start 1, count -1) regardless of case.
                            if (f.Info.TradeNameCN.IndexOf(this.SelectName, StringComparison.OrdinalIgnoreCase) < 0)
                            {
                                IsContainItems++;
                                continue;
                            }
                            f.Info.TradeNameCN = Microsoft.VisualBasic.Strings.Replace(f.Info.TradeNameCN, this.SelectName, this.Replace, 1, -1, Microsoft.VisualBasic.CompareMethod.Text);
                            continue;
                        }
                        // Without ignore case, string.Contains and string.Replace match case
                        // exactly.
                        if (!f.Info.TradeNameCN.Contains(this.SelectName))
                        {
                            IsContainItems++;
                            continue;
                        }
                        f.Info.TradeNameCN = f.Info.TradeNameCN.Replace(this.SelectName, this.Replace);
                    }
                    else if (code == "EN")
                    {
                        isCN = "英文";
                        if (IgnoreCase.IsChecked == true)
                        {
                            if (f.Info.TradeName.IndexOf(this.SelectName, StringComparison.OrdinalIgnoreCase) < 0)
                            {
                                IsContainItems++;
                                continue;
                            }
                            f.Info.TradeName = Microsoft.VisualBasic.Strings.Replace(f.Info.TradeName, this.SelectName, this.Replace, 1, -1, Microsoft.VisualBasic.CompareMethod.Text);
                            continue;
                        }
                        if (!f.Info.TradeName.Contains(this.SelectName))
                        {
                            IsContainItems++;
                            continue;
                        }
                        f.Info.TradeName = f.Info.TradeName.Replace(this.SelectName, this.Replace);
                    }
                }
                // Example: three items, one of which contains the text, gives a count of 2; since
                // 2 ≠ 3 the dialog closes with true. With no matches the count is 3 = 3, so a
                // message shows instead. An empty list gives 0 = 0, which also shows the message.
                if (IsContainItems != ListDataInfo.Count())
                {
                    this.DialogResult = true;
                    return;
                }
                // When matching was already case-insensitive, the message only asks for new input;
                // otherwise it suggests ticking ignore case.
                if (IgnoreCase.IsChecked == true)
                {
                    MessageBoxHelper.ShowMessage("提示", string.Format("'{1}品名'中没有查找到含'{0}'的项,请重新输入!", this.SelectName, isCN), false);
                    return;
                }
                MessageBoxHelper.ShowMessage("提示", string.Format("'{1}品名'中没有查找到含'{0}'的项可以勾选'忽略大小写'或者'重新输入'", this.SelectName, isCN), false);
                return;
            }
            // Reached only when the search text is blank.
            MessageBoxHelper.ShowMessage(lang.SelectContentName);
        }
        private void FindReplace_Click(object sender, RoutedEventArgs e)
        {
            // With no code set, clicking does nothing.
            if (!string.IsNullOrEmpty(CodeName))
            {
                ReplaceContentItems(CodeName);
            }
        }
    }
}
