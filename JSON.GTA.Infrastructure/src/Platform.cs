using System;
using System.Windows.Input;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Security;

namespace JSON.GTA.Infrastructure
{
    /// <summary>
    /// A platform entry of the main window. Each module registers its platform in the container
    /// under the platform's name; an entry with a Shop stands for that shop.
    /// </summary>
    public class Platform
    {
        public Platform(object viewModel, byte shopType)
            : this(viewModel, shopType, null)
        {
        }

        public Platform(object viewModel, byte shopType, string name)
        {
            ViewModel = viewModel;
            ShopType = (ShopType)shopType;
            Name = name;
        }

        /// <summary>
        /// The module's view model behind the entry (its IsChecked state and commands).
        /// </summary>
        public object ViewModel { get; private set; }

        public ShopType ShopType { get; private set; }

        public string Name { get; private set; }

        public ILoginController LoginController { get; set; }

        /// <summary>
        /// Whether shops of this platform can be added.
        /// </summary>
        public bool CanUse { get; set; }

        /// <summary>
        /// Opens a shop (the parameter) in this platform's views.
        /// </summary>
        public ICommand IntoPlatform { get; set; }

        /// <summary>
        /// Opens a shop's (the parameter's) settings.
        /// </summary>
        public ICommand SettingCMD { get; set; }

        /// <summary>
        /// The entry's place in the list, lowest first.
        /// </summary>
        public uint Order { get; set; }

        /// <summary>
        /// Fills the defaults of a shop of this platform.
        /// </summary>
        public Action<ONLINE_SHOP> InitShop { get; set; }

        public ONLINE_SHOP Shop { get; set; }
    }
}
