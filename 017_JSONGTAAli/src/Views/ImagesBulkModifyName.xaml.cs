/*
 * Renames the submitted items of a PicModel in bulk, using a name pattern and a starting number.
 * The last padding choice, pattern and number are kept in a three-line PicNameFormat.inf under the
 * Ali platform's Config folder: the constructor reads it and OK writes it. A pattern holding one
 * {0} after its first character numbers the items consecutively, and a pattern without {0} gives
 * every item the same name. Key and text handlers keep the number box numeric.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ImagesBulkModifyName.xaml 的交互逻辑
    /// </summary>
    public partial class ImagesBulkModifyName : BaseWindow
    {
        private PicModel _picModel;
        /// <summary>
        /// The next number to assign, incremented once per renamed item.
        /// </summary>
        private int initialCount = 0;
        public ImagesBulkModifyName(PicModel picModel)
        {
            _picModel = picModel;
            InitializeComponent();
            // Index 0 is no padding and index 1 is zero-padding; the saved file stores this index.
            CmbMyStyle.ItemsSource = new List<string> { "不填充", "填充" };
            CmbMyStyle.SelectedIndex = 0;
            string file = System.IO.Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ali), "Config", "PicNameFormat.inf");
            if (File.Exists(file))
            {
                var PicNameFormat = File.ReadAllLines(file);
                // The file is applied only when it has exactly three lines: padding index, pattern
                // and start number. An unparsable index falls back to no padding.
                if (PicNameFormat != null && PicNameFormat.Length == 3)
                {
                    try
                    {
                        CmbMyStyle.SelectedIndex = Int32.Parse(PicNameFormat[0]);
                    }
                    catch
                    {
                        CmbMyStyle.SelectedIndex = 0;
                    }
                    txtName.Text = PicNameFormat[1];
                    txtCount.Text = PicNameFormat[2];
                }
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            string name = txtName.Text;
            if (String.IsNullOrWhiteSpace(name))
            {
                MessageBoxHelper.ShowMessage("格式不能为空！");
                return;
            }
            if (String.IsNullOrWhiteSpace(txtCount.Text))
            {
                MessageBoxHelper.ShowMessage("编号不能为空！");
                return;
            }
            // The settings are written before the pattern is validated or confirmed, so a rejected
            // pattern or a cancelled rename is still remembered.
            using (var writer = new StreamWriter(System.IO.Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ali), "Config", "PicNameFormat.inf")))
            {
                if (CmbMyStyle.SelectedValue.ToString() == "不填充")
                {
                    writer.WriteLine("0");
                }
                else
                {
                    writer.WriteLine("1");
                }
                writer.WriteLine(name);
                writer.WriteLine(txtCount.Text);
            }
            if (name.Contains("{0}"))
            {
                // {0} must occur exactly once and not at position 0. "abc{0}" passes, while
                // "{0}abc" and "a{0}b{0}" get the format message.
                if (name.IndexOf("{0}") > 0 && name.IndexOf("{0}") == name.LastIndexOf("{0}"))
                {
                    if (MessageBoxHelper.Confirm("提示", "是否确定批量修改图片名称？"))
                    {
                        if (String.IsNullOrWhiteSpace(txtCount.Text))
                        {
                            MessageBoxHelper.ShowMessage("编号不能为空！");
                            return;
                        }
                        initialCount = int.Parse(txtCount.Text);
                        // Only items with IsSubmitted set are renamed, in the order of Items.
                        var selectedItems = _picModel.Items.Where(s => s.IsSubmitted).ToArray();
                        foreach (var item in selectedItems)
                        {
                            // Padding widens the number to 8 digits. With pattern "pic{0}" and
                            // start 7, the names are "pic00000007", then "pic00000008"; without
                            // padding they are "pic7", "pic8".
                            if (CmbMyStyle.SelectedItem.ToString() == "填充")
                            {
                                string paddingString = initialCount.ToString().PadLeft(8, '0');
                                item.Name = String.Format(name, paddingString);
                                initialCount++;
                            }
                            else
                            {
                                item.Name = String.Format(name, initialCount);
                                initialCount++;
                            }
                        }
                        this.Close();
                        return;
                    }
                }
                else
                    MessageBoxHelper.ShowMessage("图片名称格式不正确\r\n请输入正确的格式 如 xxx{0}xxx \r\n注：\"{0}\"位置可以随意放，但不能含有多个");
                return;
            }
            else
            {
                // Without {0}, each submitted item gets the pattern text unchanged as its name.
                if (MessageBoxHelper.Confirm("提示", "是否统一修改图片名称为" + name + "？"))
                {
                    initialCount = int.Parse(txtCount.Text);
                    var selectedItems = _picModel.Items.Where(s => s.IsSubmitted).ToArray();
                    foreach (var item in selectedItems)
                    {
                        item.Name = name;
                    }
                    this.Close();
                }
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Lets through only digit keys, from the number pad or the top row without Shift; every
        /// other key is marked handled and swallowed.
        /// </summary>
        private void TextBlock_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                if (txt.Text.Contains(".") && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                    return;
                }
                if (txt.Text.Length == 0 && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                    return;
                }
                e.Handled = false;
                return;
            }
            if ((e.Key >= Key.D0 && e.Key <= Key.D9) && e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
            {
                if (txt.Text.Contains(".") && e.Key == Key.OemPeriod)
                {
                    e.Handled = true;
                    return;
                }
                if (txt.Text.Length == 0 && e.Key == Key.Decimal)
                {
                    e.Handled = true;
                    return;
                }
                e.Handled = false;
                return;
            }
            e.Handled = true;
        }

        private void txtCount_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox text = sender as TextBox;
            // Undoes an insertion when the whole text then fails to parse as a double. The added
            // characters are removed at the first change's offset and the caret is placed there,
            // so typing "a" after "12" restores "12".
            var textChanges = new TextChange[e.Changes.Count];
            e.Changes.CopyTo(textChanges, 0);
            int start = textChanges[0].Offset;
            if (textChanges[0].AddedLength > 0)
            {
                double num = 0;
                if (!Double.TryParse(text.Text, out num))
                {
                    text.Text = text.Text.Remove(start, textChanges[0].AddedLength);
                    text.Select(start, 0);
                }
            }
        }
    }
}
