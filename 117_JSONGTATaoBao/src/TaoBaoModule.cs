/*
 * Prism module, exported through MEF, that registers the TaoBao platform entry at start-up.
 * Initialize builds one task-button view model and wraps it, with the numeric shop type, in a
 * Platform. It registers that Platform as a named Unity instance under "TaoBao" and points its
 * IntoPlatform at the view model's navigation command, so code that resolves the Platform can
 * trigger the shop view switch.
 */
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;
using Microsoft.Practices.ServiceLocation;
using System.ComponentModel.Composition;
using JSON.GTA.TaoBao.ViewModels;
using JSON.GTA.Infrastructure;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using JSON.GTA.TaoBao.Views;


namespace JSON.GTA.TaoBao
{
    /// <summary>
    /// 第一个模块定义
    /// </summary>
    [ModuleExport(typeof(TaoBaoModule))]
    public class TaoBaoModule:global::Microsoft.Practices.Prism.Modularity.IModule
    {
        private readonly IRegionViewRegistry regionViewRegistry;
      
        private readonly global::Microsoft.Practices.ServiceLocation.IServiceLocator serviceLocator;
        private readonly IRegionManager regionManager;

        /// <summary>
        /// MEF supplies the three services when it builds the module; Initialize uses only the
        /// service locator.
        /// </summary>
        [ImportingConstructor]
        public TaoBaoModule(IRegionViewRegistry registry,
            IRegionManager regionManager,
            global::Microsoft.Practices.ServiceLocation.IServiceLocator serviceLocator)
        {
            this.serviceLocator = serviceLocator;
            this.regionManager = regionManager;
            this.regionViewRegistry = registry;

        }
        public void Initialize()
        {
            #region 初始化Platform对象

            // The same view model instance is handed to Platform and supplies IntoPlatform, so
            // both share one command and one IsChecked state.
            var viewmodel = new ModuleATaskButtonViewModel();
            var container = this.serviceLocator.GetInstance<IUnityContainer>();
            // The ShopType enum value is narrowed to a byte for the Platform constructor.
            var platform = new Platform(viewmodel,(byte)CommonData.TheShopType);
            container.RegisterInstance<Platform>(CommonData.PlatformName
                    , platform);
            platform.IntoPlatform = viewmodel.ShowModuleAView;

            #endregion
        }
        
    }
}
