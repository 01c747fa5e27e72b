/*
 * A dialog for batch-editing handle properties, whose fields bind to a HandlePropertyViewModel
 * created in the constructor and exposed as HandleData. The constructor flag shows or collapses
 * the row named _isEnabledUnit. Confirming first checks the view model's Error text, then copies
 * the enabled combo box choice into HandleData.Enabled and closes with a true DialogResult, so the
 * caller reads HandleData afterwards. Clearing a tagged text box resets the matching nullable
 * value to null.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Wish.ViewModels;

namespace JSON.GTA.Wish.CustomControls
{
    /// <summary>
    /// HandleVersion.xaml 的交互逻辑
    /// </summary>
    public partial class HandleVersion : BaseWindow
    {
        public HandlePropertyViewModel HandleData { get; set; }
        public HandleVersion(bool isEnabledUnit)
        {
            InitializeComponent();
            this.DataContext = HandleData = new HandlePropertyViewModel();
            // A zero height collapses the row while leaving its controls in the layout; true gives
            // a fixed 40-unit row.
            if (!isEnabledUnit)
            {
                _isEnabledUnit.Height = new GridLength(0);
            }
            else
            {
                _isEnabledUnit.Height = new GridLength(40);
            }
        }

        private void BatchSet_Click(object sender, RoutedEventArgs e)
        {
            // Any non-blank validation text blocks confirmation: the message is shown and the
            // dialog stays open with Enabled unchanged.
            if (string.IsNullOrWhiteSpace(this.HandleData.Error))
            {
                //batch_Set赋值
                switch (this.txtEnabled.SelectedIndex)
                {
                    // Index 0 maps to null, 1 to true and 2 to false; any other index leaves
                    // Enabled as it was.
                    case 0:
                        this.HandleData.Enabled = null;
                        break;
                    case 1:
                        this.HandleData.Enabled = true;
                        break;
                    case 2:
                        this.HandleData.Enabled = false;
                        break;
                }
                // Setting DialogResult on a window opened with ShowDialog closes it and makes
                // ShowDialog return true.
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(this.HandleData.Error);

            }
        }
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        //重置WishViewModel的Price和Inventory属性
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            // Only an emptied box resets a value; non-empty text is left for the bindings to
            // handle.
            if (string.IsNullOrWhiteSpace(txt.Text))
            {
                // Each text box wired to this handler must carry a Tag; tags other than "1", "2"
                // and "3" are ignored.
                switch (txt.Tag.ToString())
                {
                    //重置Price
                    case "1": this.HandleData.Price = null; break;
                    //重置Inventory
                    case "2": this.HandleData.Inventory = null; break;
                    //重置QuantityValue
                    case "3": this.HandleData.QuantityValue = null; break;
                }
            }
        }
    }
}
