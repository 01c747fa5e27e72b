/*
 * Dialog that binds to the given WishProduct; on confirm it asks the embedded selectedAttrs
 * control's view model to generate variants and closes with true, and cancel closes with false.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// AddVariant.xaml 的交互逻辑
    /// </summary>
    public partial class AddVariant : BaseWindow
    {
        public AddVariant(WishProduct product)
        {
            InitializeComponent();
            this.DataContext = product;
        }

        private void BtnYew_Click(object sender, RoutedEventArgs e)
        {
            selectedAttrs.ViewModel.GenerateVariants();
            this.DialogResult = true;
        }

        private void BtnNO_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }



    }
}
