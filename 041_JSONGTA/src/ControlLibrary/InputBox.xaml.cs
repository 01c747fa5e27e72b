/*
 * Edits a list of string tags held in the Datas dependency property. Text typed into the box is
 * split on ASCII or full-width commas and line breaks and committed on comma or Enter, or right
 * after a Ctrl+V paste through the IsKeyV flag read in TextChanged; each piece goes through Add,
 * which rejects exact duplicates with a message. Deleted tags go into DeleteDatas, an undo list
 * that Return_Click takes back one at a time while _stackPanel is visible and _deleteText shows a
 * count set by DeleteDatasCount.
 */
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// InputBox.xaml 的交互逻辑
    /// </summary>
    public partial class InputBox : UserControl
    {
        /// <summary>
        /// Assigning a DelegatedEvents object stores this control's AddNewchanged action in its
        /// Property, so whoever holds it can commit the current text.
        /// </summary>
        public static readonly DependencyProperty AddNewProperty = DependencyProperty.Register("AddNew", typeof(DelegatedEvents), typeof(InputBox), new PropertyMetadata(null, AddNewChanged));

        public static readonly DependencyProperty DatasProperty = DependencyProperty.Register("Datas", typeof(IEnumerable<string>), typeof(InputBox));

        /// <summary>
        /// Undo list of removed tags, newest last, kept free of duplicates.
        /// </summary>
        List<string> DeleteDatas;
        public InputBox()
        {
            InitializeComponent();
            DeleteDatas = new List<string>();
        }

        public DelegatedEvents AddNew
        {
            get
            {
                return (DelegatedEvents)GetValue(AddNewProperty);
            }
            set
            {
                SetValue(AddNewProperty, value);
            }
        }

        private static void AddNewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DelegatedEvents)e.NewValue).Property = new Action(((InputBox)d).AddNewchanged);
        }

        public IEnumerable<string> Datas
        {
            get
            {
                return (IEnumerable<string>)GetValue(DatasProperty);
            }
            set
            {
                SetValue(DatasProperty, value);
            }
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            var result = Datas.ToList();
            // The tag comes from the clicked button's DataContext; Remove takes out its first
            // occurrence.
            string item = (sender as Button).DataContext.ToString();
            result.Remove(item);
            if (DeleteDatas.FirstOrDefault(o => o == item) == null)
                DeleteDatas.Add(item);
            // Assigning a new array, rather than changing the old one, is what makes the property
            // report a change.
            Datas = result.ToArray();
            _stackPanel.Visibility = System.Windows.Visibility.Visible;
            DeleteDatasCount();
        }

        /// <summary>
        /// textbox 键盘输出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            System.Windows.Controls.TextBox tbBox = sender as System.Windows.Controls.TextBox;
            // ImeProcessedKey catches a comma typed while an input method is active. The box is
            // cleared even when nothing was added, so whitespace-only text is thrown away.
            if (e.ImeProcessedKey == Key.OemComma || e.Key == Key.OemComma || e.Key == Key.Return)
            {
                string text = tbBox.Text.Trim();
                if (!string.IsNullOrWhiteSpace(text))
                {
                    // RemoveEmptyEntries drops the gaps from doubled separators: "a,,b，c" yields
                    // a, b and c.
                    string[] array = text.Split(new string[] { ",", "，", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    if (array.IsEmptyAndGreaterThanZero())
                    {
                        foreach (string s in array)
                        {
                            Add(s.Trim());
                        }
                    }
                }
                tbBox.Text = "";
            }
            // Ctrl+V only sets a flag; the pasted text arrives later in TextChanged, which does
            // the splitting.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.V)
            {
                IsKeyV = true;
            }
        }

        /// <summary>
        /// 绑定事件
        /// </summary>
        public void AddNewchanged()
        {

            // Unlike typed input, the whole text becomes one tag, untrimmed and unsplit, and the
            // box is not cleared.
            if (!string.IsNullOrWhiteSpace(_textbox.Text))
            {
                Add(_textbox.Text);
            }
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="textBoxText"></param>
        public void Add(string textBoxText)
        {
            var list = Datas;
            // The duplicate test is exact and case-sensitive: "Tag" and "tag" are both accepted.
            if (list == null || list.FirstOrDefault(o => o == textBoxText) == null)
            {
                List<string> result = Datas?.ToList();
                if (!result.IsEmptyAndGreaterThanZero())
                    result = new List<string>();
                result.Add(textBoxText);
                SetValue(DatasProperty, result.ToArray());
            }
            else
            {
                MessageBoxHelper.ShowMessage(" " + textBoxText + " 标签重复");
            }
        }

        private bool IsKeyV;

        private void Return_Click(object sender, RoutedEventArgs e)
        {
            if (DeleteDatas.Count > 0)
            {
                // Restores the most recently deleted tag first; if it was entered again meanwhile,
                // Add reports a duplicate and the item still leaves the undo list.
                var item = DeleteDatas[DeleteDatas.Count - 1];
                DeleteDatas.RemoveAt(DeleteDatas.Count - 1);
                Add(item);
                if (DeleteDatas.Count == 0)
                {
                    _stackPanel.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            if (Datas.IsEmptyAndGreaterThanZero())
            {
                // Joined with ASCII commas, so pasting the result back splits into the same tags.
                ClipboardUtility.SetText(string.Join(",", Datas));
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (Datas.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in Datas)
                {
                    // Tags already in the undo list aren't added twice; all current tags are then
                    // cleared at once.
                    if (DeleteDatas.FirstOrDefault(o => o == item) == null)
                        DeleteDatas.Add(item);
                }
                Datas = new string[0];
            }
            if (DeleteDatas.IsEmptyAndGreaterThanZero())
            {
                _stackPanel.Visibility = System.Windows.Visibility.Visible;
            }
            DeleteDatasCount();
        }

        public void DeleteDatasCount()
        {
            _deleteText.Text = DeleteDatas.Count().ToString();
        }

        /// <summary>
        /// textBox控件文本改变方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            System.Windows.Controls.TextBox tbBox = sender as System.Windows.Controls.TextBox;
            if (string.IsNullOrWhiteSpace(tbBox.Text))
            {
                // Whitespace-only text is wiped so it never becomes a tag.
                tbBox.Text = "";
            }
            else if (IsKeyV)
            {

                string text = tbBox.Text.Trim();
                if (!string.IsNullOrWhiteSpace(text))
                {
                    string[] array = text.Split(new string[] { ",", "，", "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    if (array.IsEmptyAndGreaterThanZero())
                    {
                        foreach (string s in array)
                        {
                            Add(s.Trim());
                        }
                    }
                }
                // After a paste is handled the flag is cleared, so later typing waits for comma or
                // Enter before being split.
                IsKeyV = false;
                tbBox.Text = "";
            }
        }

    }

}
