/*
 * Modal multi-select list of strings. It shows sourceDatas, preselects selectDatas, and on OK
 * returns the chosen strings in SelectDatas and closes with true. It stays open while the
 * selection fails the emptiness check. Cancel closes without setting DialogResult, so ShowDialog
 * returns false.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace JSON.GTA.ControlLibrary.DetailsTemplate
{
    /// <summary>
    /// stringCheckbox.xaml 的交互逻辑
    /// </summary>
    public partial class stringCheckbox : BaseWindow
    {
        public stringCheckbox(string[] sourceDatas, string[] selectDatas, string title = null)
        {
            InitializeComponent();


            this.selectListBox.ItemsSource = sourceDatas;

            this.selectListBox.SelectedItems = selectDatas;
            // A null title keeps the title defined in the XAML.
            if (title != null)
            {
                this.Title = title;
            }
        }

        public string[] SelectDatas
        {
            set;
            get;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // OfType<string> drops any non-string entries, and the array is stored even when the
            // check below rejects it.
            this.SelectDatas = this.selectListBox.SelectedItems.OfType<string>().ToArray();

            if (this.SelectDatas.IsEmptyAndGreaterThanZero())
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("选择项不能为空");
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
