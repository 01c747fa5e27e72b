/*
 * A view ordered within its Prism region by the "02" sort hint, which takes its view model through
 * the constructor.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;
using JSON.GTA.Ebay.ViewModels;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// Interaction logic for UserControl2.xaml
    /// </summary>
    [ViewSortHint("02")]
    public partial class UserControl2 : UserControl
    {
        public UserControl2(ModuleATaskButtonViewModel viewModel)
        {
            this.InitializeComponent();
            // Bindings declared in the XAML resolve against this injected view model.
            this.DataContext = viewModel;
        }
    }
}
