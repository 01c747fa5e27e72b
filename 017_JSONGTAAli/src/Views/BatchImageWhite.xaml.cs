/*
 * Dialog where the user chooses which images get a white background: main images (all or the
 * first, from a combo) and/or marketing image types (a list box whose choices are combined as
 * flags). The handlers keep SelectImg and SelectType in step with the controls. Ok_Click validates
 * the choices and sets DialogResult to true, after which the caller reads the two properties.
 */
using JSON.GTA.ControlLibrary;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// BatchImageWhite.xaml 的交互逻辑
    /// </summary>
    public partial class BatchImageWhite : BaseWindow
    {
        public BatchImageWhite()
        {
            this.InitializeComponent();
            // The options are localized strings, and SelectImg stores the chosen text, so callers
            // compare it against these lang values.
            this.cmbSelectImg.ItemsSource = new string[] { lang.AllMainImg, lang.FirstMainImg };
            this.listBox.ItemsSource = new MarketImageType[] { MarketImageType.WhiteImage, MarketImageType.MarketImage };
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 营销图类型
        /// </summary>
        public MarketImageType? SelectType { get; private set; }

        /// <summary>
        /// 主图
        /// </summary>
        public string SelectImg { get; private set; }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (this.chkMainImg.IsChecked != true && this.chkMarketImg.IsChecked != true)
            {
                MessageBoxHelper.ShowMessage("请至少选择一项需要白底的图片");
                return;
            }
            // The main-image checkbox also needs a combo choice; checking the box preselects
            // "all", so this fires only after the combo has been cleared.
            if (this.chkMainImg.IsChecked == true && string.IsNullOrWhiteSpace(this.SelectImg))
            {
                MessageBoxHelper.ShowMessage("请选择要白底的主图");
                return;
            }
            if (this.chkMarketImg.IsChecked == true)
            {
                // SelectType can be None rather than null here, since an empty list selection
                // yields None.
                if (this.SelectType == null)
                {
                    MessageBoxHelper.ShowMessage("请选择要白底的营销图");
                    return;
                }
            }

            this.DialogResult = true;
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Starts from None and ORs in each selected item; selecting both gives WhiteImage |
            // MarketImage.
            MarketImageType type = MarketImageType.None;
            foreach (MarketImageType item in this.listBox.SelectedItems)
            {
                type |= item;
            }
            this.SelectType = type;
        }

        private void chkMainImg_Click(object sender, RoutedEventArgs e)
        {
            if (this.chkMainImg.IsChecked != true)
            {
                this.SelectImg = null;
                this.cmbSelectImg.SelectedItem = null;
            }
            else
            {
                // Setting the combo raises cmbSelectImg_SelectionChanged, which fills SelectImg.
                this.cmbSelectImg.SelectedItem = lang.AllMainImg;
            }
        }

        private void chkMarketImg_Click(object sender, RoutedEventArgs e)
        {
            if (this.chkMarketImg.IsChecked != true)
            {
                // If items were selected, UnselectAll raises listBox_SelectionChanged, which then
                // sets SelectType to None.
                this.SelectType = null;
                this.listBox.UnselectAll();
            }
            else
            {
                // Selecting index 0 (WhiteImage) raises SelectionChanged, so SelectType becomes
                // WhiteImage.
                this.listBox.SelectedIndex = 0;
            }
        }

        private void cmbSelectImg_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Becomes null when the combo is cleared.
            this.SelectImg = this.cmbSelectImg.SelectedItem?.ToString();
        }
    }
}
