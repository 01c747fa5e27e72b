/*
 * View model for the DHgate order-management entry in the platform list. Entering reuses the base
 * ShowModuleAView command, and SettingCMD opens the shop settings window.
 */
using System.Windows.Input;
using JSON.GTA.DHGate.Views;
using JSON.GTA.Entity;
using JSON.GTA.Commands;

namespace JSON.GTA.DHGate.ViewModels
{
    /// <summary>
    /// 平台列表中“敦煌 - 订单管理”一项的视图模型（DHGateModule 登记）：进入店铺即打开它的订单页，
    /// 设置打开店铺设置窗口。
    /// </summary>
    public class MagentoPlatformViewModel : ModuleATaskButtonViewModel
    {
        public MagentoPlatformViewModel()
        {
            // The command parameter arrives as ONLINE_SHOP and is cast to OnlineShop for the
            // window.
            SettingCMD = new RelayCommand<ONLINE_SHOP>(shop => new ShopOption((OnlineShop)shop).ShowDialog());
        }

        public ICommand IntoPlatform
        {
            get { return ShowModuleAView; }
        }

        public ICommand SettingCMD { get; private set; }
    }
}
