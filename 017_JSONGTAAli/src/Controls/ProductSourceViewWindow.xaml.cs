/*
 * Shows a list of product sources in a modal window. The static ShowDialog creates the window,
 * sets its owner and items, and returns true only when OK closed it.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System.Windows;
using System.Windows.Input;

namespace JSON.GTA.Ali.Controls
{
    public partial class ProductSourceViewWindow : BaseWindow
    {
        public ProductSourceViewWindow()
        {
            InitializeComponent();
        }

        public static bool ShowDialog(Entity.AliProductSource[] source, Window owner)
        {
            ProductSourceViewWindow window = new ProductSourceViewWindow();
            window.Owner = owner;
            window.itemsControl.ItemsSource = source;
            // Cancel or closing the window leaves a false or null result, and both are reported as
            // false.
            return window.ShowDialog() == true;
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
