/*
 * View model for choosing a shop to select products from. The platform view model is fetched
 * through EnsureInstance on every read and is not cached here. A change notification is raised
 * only when the selected shop actually changes.
 */
using JSON.GTA.Infrastructure;
using JSON.GTA.Infrastructure.ViewModels;

namespace JSON.GTA.ViewModel.CrossPlatform
{
    /// <summary>
    /// 跨平台选择产品窗口的视图模型：可选的店铺（模块登记的平台下的店铺）和当前选中的店铺
    /// </summary>
    public class SelectProductsViewModel : ViewModelBase
    {
        public PlatformViewModel PlatformViewModel
        {
            get { return PlatformViewModel.EnsureInstance(); }
        }

        private Platform _selectedShop;
        public Platform SelectedShop
        {
            get { return _selectedShop; }
            set
            {
                if (_selectedShop != value)
                {
                    _selectedShop = value;
                    RaisePropertyChangedEvent("SelectedShop");
                }
            }
        }
    }
}
