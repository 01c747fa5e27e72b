/*
 * Configures the Prism/Unity startup of the WPF application. It takes its module list from
 * configuration, adds a ListBox region adapter to the default mappings, and resolves the main
 * window as the shell before showing it. UnityBootstrapper calls these overrides during its run,
 * and InitializeShell runs after CreateShell. The module manager hooked in CreateShell reports
 * each loaded module to the shared PlatformViewModel. If shell creation fails, the error chain is
 * written to a text file and then rethrown.
 */
using JSON.GTA.Infrastructure.ViewModels;
using JSON.GTA.View.Utility;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Unity;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Resources;
using Microsoft.Practices.Prism.Modularity;
using Microsoft.Practices.Prism.UnityExtensions;
using Microsoft.Practices.Prism.Regions;
using System.Windows.Controls;

namespace JSON.GTA.View
{
    public class Bootstrapper: UnityBootstrapper
    {
        
        ///// <summary>
        ///// configure module catalog
        ///// </summary>
        ///// <returns></returns>
        protected override IModuleCatalog CreateModuleCatalog()
        {
            // ConfigurationModuleCatalog reads its module entries from the application
            // configuration file instead of registering them in code.
            ModuleCatalog catalog = new ConfigurationModuleCatalog();
            return catalog;
        }

        ///// <summary>
        ///// config region adapter mapping
        ///// </summary>
        ///// <returns></returns>
        protected override RegionAdapterMappings ConfigureRegionAdapterMappings()
        {
            RegionAdapterMappings mappings = base.ConfigureRegionAdapterMappings();
            // If the base returns no mappings, null is passed on and no ListBox mapping is added.
            if (mappings == null) return null;
            // The adapter is resolved through the service locator so that Unity supplies its
            // IRegionBehaviorFactory argument. This single instance then serves every ListBox
            // region.
            var adapter = ServiceLocator.Current.GetInstance<ListBoxRegionAdapter>();
            // Prism's mapping lookup tries the exact control type before its base types. Because
            // of this, ListBox targets get this adapter rather than the general Selector one.
            mappings.RegisterMapping(typeof(System.Windows.Controls.ListBox), adapter);
            return mappings;
        }

        protected override DependencyObject CreateShell()
        {
                try
                {
                    // The handler must be attached before modules load, because Prism initializes
                    // modules after the shell is created.
                    IModuleManager moduleManager = UnityContainerHelper.TryResolve<IModuleManager>(Container);
                    moduleManager.LoadModuleCompleted += moduleManager_LoadModuleCompleted;
                    var result= ServiceLocator.Current.GetInstance<MainWindow>();
                    // The window gets the same module manager instance that carries the
                    // LoadModuleCompleted handler.
                    result.ModuleManager = moduleManager;
                    return result;
                }
                catch (Exception ex)
                {
                    // Builds the message, source and stack trace of the exception, then of each
                    // inner exception in turn, with two blank lines between them.
                    StringBuilder sbException = new StringBuilder();
                    sbException.AppendLine(ex.Message);
                    sbException.AppendLine(ex.Source);
                    sbException.AppendLine(ex.StackTrace);
                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                        sbException.AppendLine();
                        sbException.AppendLine();
                        sbException.AppendLine(ex.Message);
                        sbException.AppendLine(ex.Source);
                        sbException.AppendLine(ex.StackTrace);
                    }
                    File.WriteAllText("c:\\log.txt", sbException.ToString());
                    // By this point ex refers to the innermost exception, so that one is what
                    // propagates.
                    throw ex;
                }
        }

        void moduleManager_LoadModuleCompleted(object sender, LoadModuleCompletedEventArgs e)
        {
            // Every completed module load passes its ModuleInfo to the single shared
            // PlatformViewModel.
            PlatformViewModel vm = PlatformViewModel.EnsureInstance();
            vm.GetAddedPlatForm(e.ModuleInfo);
        }

        protected override void InitializeShell()
        {
            base.InitializeShell();
            // Shell holds the object that CreateShell returned.
            Application.Current.MainWindow = (Window)this.Shell;
            Application.Current.MainWindow.Show();

        }
    }
}
