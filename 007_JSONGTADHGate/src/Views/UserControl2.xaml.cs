/*
 * Menu button view bound to the injected ModuleATaskButtonViewModel, reaching IsChecked and the
 * navigation command; ViewSortHint "02" orders it within its region.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.DHGate.ViewModels;
using Microsoft.Practices.Prism.Regions;

namespace JSON.GTA.DHGate.Views
{
    /// <summary>
    /// 此菜单视图是按钮
    /// </summary>
    [ViewSortHint("02")]
    public partial class UserControl2 : UserControl
    {
        public UserControl2(ModuleATaskButtonViewModel viewModel)
        {
            InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
