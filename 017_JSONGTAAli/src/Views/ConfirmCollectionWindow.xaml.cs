/*
 * A confirmation dialog that lists the items to act on and starts with all of them selected. It
 * can also show a message and an optional set of options with single or multiple selection. After
 * OK, the caller reads GetSelectedItems and GetSelectedOptions.
 */
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 确认要操作的项：列出给出的项（全部选中，可取消勾选），附带提示和可选的选项；
    /// 关闭后 GetSelectedItems 是仍选中的项
    /// </summary>
    public partial class ConfirmCollectionWindow : BaseWindow
    {
        public ConfirmCollectionWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 列表的列（页面资源里的 GridView）
        /// </summary>
        public void SetView(ViewBase view)
        {
            listView.View = view;
        }

        public void SetMessage(string message)
        {
            messageText.Text = message;
        }

        /// <summary>
        /// 随所选项一起提供的选项；null 时不显示选项区
        /// </summary>
        public void SetOptions(OptionCollection options)
        {
            // A null collection, null Options or empty Options hides the option area and clears
            // it.
            if (options == null || options.Options == null || options.Options.Length == 0)
            {
                optionList.ItemsSource = null;
                optionList.Visibility = Visibility.Collapsed;
                return;
            }
            // IsMulti switches between multiple and single selection.
            optionList.SelectionMode = options.IsMulti ? SelectionMode.Multiple : SelectionMode.Single;
            optionList.ItemsSource = options.Options;
            optionList.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 要确认的项，开始时全部选中
        /// </summary>
        public void SetCollectionSource(IEnumerable items)
        {
            listView.ItemsSource = items;
            // Items are selected as soon as they are set, so unless the user deselects, every item
            // counts.
            listView.SelectAll();
        }

        public IEnumerable GetSelectedItems()
        {
            // Copies the selection into an array, so later selection changes do not affect the
            // result.
            return listView.SelectedItems.Cast<object>().ToArray();
        }

        /// <summary>
        /// 选中的选项
        /// </summary>
        public Option[] GetSelectedOptions()
        {
            // OfType skips any selected item that is not an Option.
            return optionList.SelectedItems.OfType<Option>().ToArray();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            listView.SelectAll();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
