/*
 * Dialog for editing a SKU build format string: it starts from the format passed in and lets the
 * user type, or insert placeholder tokens at the caret from labels or menu items. On OK it exposes
 * the final text through BuildFormat. Labels and menu items both route their Tag through setValue,
 * so they insert the same tokens.
 */
using JSON.GTA.ControlLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.CaptureData.Shopee
{
    /// <summary>
    /// GenerateSku.xaml 的交互逻辑
    /// </summary>
    public partial class GenerateSku : BaseWindow
    {
        public GenerateSku(string buildFormat)
        {
            InitializeComponent();
            txtSku.Text = buildFormat;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes ShowDialog return true, which
            // is when callers read BuildFormat.
            BuildFormat = txtSku.Text;
            this.DialogResult = true;
        }

        private void Canecl_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        public string BuildFormat { get; set; }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag is expected to be one of "1" to "5"; any other value reaches the default
            // branch and inserts nothing.
            string val = (sender as Label).Tag.ToString();
            setValue(val);
            BuildFormat = txtSku.Text;
        }
        void setValue(string val)
        {
            // Assigning SelectedText replaces the current selection, or inserts at the caret when
            // nothing is selected, so each token lands where the user is editing.
            switch (val)
            {
                case "1":
                   
                    txtSku.SelectedText = "[规格一]";
                    break;
                case "2":
                   
                    txtSku.SelectedText = "[规格二]";
                    break;
                case "3":
                    // Cases 3 and 4 differ only in the flag passed to IncreasingNumber; the token
                    // is inserted only when that dialog returns true.
                    IncreasingNumber increasing = new IncreasingNumber(false);
                    if (increasing.ShowDialog() == true)
                    {
                       
                        txtSku.SelectedText = increasing.BuildFormat;
                    }
                    break;
                case "4":
                    IncreasingNumber decrease = new IncreasingNumber(true);
                    if (decrease.ShowDialog() == true)
                    {
                      
                        txtSku.SelectedText = decrease.BuildFormat;
                    }
                    break;

                case "5":

                    txtSku.SelectedText = "[主商品规格货号]";
                    break;
                default:
                    break;
            }
        }

        private void Type_nos_Click(object sender, RoutedEventArgs e)
        {
            string val = (sender as MenuItem).Tag.ToString();
            setValue(val);
            BuildFormat = txtSku.Text;

        }
    }
}
