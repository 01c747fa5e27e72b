/*
 * Default view bound to the injected task-button view model; ViewSortHint "02" orders it among the
 * views in its region.
 */
using JSON.GTA.TaoBao.ViewModels;
using Microsoft.Practices.Prism.Regions;

namespace JSON.GTA.TaoBao.Views
{
    /// <summary>
    /// 默认视图界面
    /// </summary>
    [ViewSortHint("02")]
    public partial class UserControl2
    {
        public UserControl2(ModuleATaskButtonViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }
    }
}
