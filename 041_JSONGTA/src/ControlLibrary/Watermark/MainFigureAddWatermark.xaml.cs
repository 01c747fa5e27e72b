/*
 * A dialog that lists the given strings in newQuoteCountry and returns the selected ones in Datas
 * once at least one is chosen.
 */
using JSON.GTA.Utilities;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary.Watermark
{
    /// <summary>
    /// MainFigureAddWatermark.xaml 的交互逻辑
    /// </summary>
    public partial class MainFigureAddWatermark : BaseWindow
    {
        public MainFigureAddWatermark(string[] datas)
        {
            InitializeComponent();
            this.newQuoteCountry.ItemsSource = datas;
        }

        public string[] Datas { get; set; }

        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            // OfType<string> drops any selected item that is not a string; an empty result keeps
            // the dialog open and shows a message.
            if (newQuoteCountry.SelectedItems!=null&& newQuoteCountry.SelectedItems.OfType<string>().ToArray().IsEmptyAndGreaterThanZero())
            {
                // Only this branch sets Datas, so it stays null when the dialog is cancelled.
                Datas = newQuoteCountry.SelectedItems.OfType<string>().ToArray();
                this.DialogResult = true;
                return;
            }
            MessageBoxHelper.ShowMessage("需添加水印的图片为空");
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
