using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.ServiceLocation;

namespace JSON.GTA.Infrastructure.ViewModels
{
    /// <summary>
    /// The platforms the loaded modules have registered, and the shop entries, for the main window.
    /// </summary>
    public class PlatformViewModel : ViewModelBase
    {
        private static PlatformViewModel instance;

        private PlatformViewModel()
        {
            Platforms = new ObservableCollection<Platform>();
            Shops = new ObservableCollection<Platform>();
        }

        public static PlatformViewModel EnsureInstance()
        {
            if (instance == null)
                instance = new PlatformViewModel();
            return instance;
        }

        /// <summary>
        /// In Order; platforms of equal Order in the order their modules loaded.
        /// </summary>
        public ObservableCollection<Platform> Platforms { get; private set; }

        public ObservableCollection<Platform> Shops { get; private set; }

        /// <summary>
        /// Called once a module has loaded: lists the platforms registered in the container that
        /// are not listed yet.
        /// </summary>
        public void GetAddedPlatForm(ModuleInfo moduleInfo)
        {
            foreach (Platform platform in ServiceLocator.Current.GetAllInstances<Platform>().Where(p => !Platforms.Contains(p)).OrderBy(p => p.Order))
            {
                int index = 0;
                while (index < Platforms.Count && Platforms[index].Order <= platform.Order)
                    index++;
                Platforms.Insert(index, platform);
            }
        }
    }
}
