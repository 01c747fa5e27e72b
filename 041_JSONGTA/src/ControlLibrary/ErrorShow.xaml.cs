/*
 * Window for browsing and editing error-help entries, whose data and service calls live in
 * ErrorShowViewModels; the view model gets this window so it can load the list once the window is
 * Loaded. The code-behind switches the Save, Update and Generate buttons between a new-entry mode
 * after Reset and an edit mode after a row's hyperlink is clicked.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Text.RegularExpressions;
namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ErrorShow.xaml 的交互逻辑
    /// </summary>
    public partial class ErrorShow : BaseWindow
    {

        public ErrorShowViewModels viewModel = null;
        public ErrorShow()
        {
            InitializeComponent();
            viewModel = new ErrorShowViewModels(this);
            this.DataContext = viewModel;
        }

        private void Record_Click(object sender, RoutedEventArgs e)
        {
            Hyperlink sendLink = (Hyperlink)sender; 
            // The hyperlink's Tag carries the row's ErrorHelp; because of the as cast, a Tag of
            // any other type sets ErrorHelpData to null.
            viewModel.ErrorHelpData = sendLink.Tag as ErrorHelp;
            Save.IsEnabled= false;
            Update.IsEnabled = true;
            Generate.IsEnabled = false;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            viewModel.SaveData(true);
        }

        private void Update_Click(object sender, RoutedEventArgs e)
        {
            viewModel.SaveData(false);
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            viewModel.ErrorHelpData = new ErrorHelp();
            viewModel.Code = "";
            Save.IsEnabled = true;
            Update.IsEnabled = false;
            Generate.IsEnabled = true;
        }

        private void Generate_Click(object sender, RoutedEventArgs e)
        {
            // Only a four-character code proceeds. The id is built by string concatenation:
            // platform enum number, menu enum number, then the parsed code. For example, values 2
            // and 3 with code "0105" give "2" + "3" + "105", which is 23105.
            if (viewModel.Code?.Length == 4)
            {
                int code = Convert.ToInt32(viewModel.Code);
                viewModel.Cread(Convert.ToInt64(((int)viewModel.ShopTypePlatform).ToString() + ((int)viewModel.NavigationMenu).ToString() + code.ToString()));
            }
        }

        private void rlimitnumber(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9]+");
            // Handled becomes true when the typed text holds any non-digit, which cancels that
            // input so only digits reach the box.
            e.Handled = re.IsMatch(e.Text);
        }
    }
}
