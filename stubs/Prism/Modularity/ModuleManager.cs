// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: loads the catalog's
// modules in order, finding each through MEF ([ModuleExport]) and building it in the container.
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;
using Microsoft.Practices.Prism.MefExtensions.Modularity;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModuleManager
    {
        void Run();

        event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;
    }

    public class LoadModuleCompletedEventArgs : EventArgs
    {
        public LoadModuleCompletedEventArgs(ModuleInfo moduleInfo)
        {
            ModuleInfo = moduleInfo;
        }

        public ModuleInfo ModuleInfo { get; private set; }
    }

    public class ModuleManager : IModuleManager
    {
        private readonly IModuleCatalog moduleCatalog;
        private readonly IServiceLocator serviceLocator;

        public ModuleManager(IModuleCatalog moduleCatalog, IServiceLocator serviceLocator)
        {
            this.moduleCatalog = moduleCatalog;
            this.serviceLocator = serviceLocator;
        }

        public event EventHandler<LoadModuleCompletedEventArgs> LoadModuleCompleted;

        /// <summary>
        /// Creates and initializes every module of the catalog, in the catalog's order, and reports
        /// each one once it is initialized.
        /// </summary>
        public void Run()
        {
            moduleCatalog.Initialize();
            foreach (ModuleInfo moduleInfo in moduleCatalog.Modules)
            {
                var module = (IModule)serviceLocator.GetInstance(FindModuleType(moduleInfo));
                module.Initialize();
                var handler = LoadModuleCompleted;
                if (handler != null)
                    handler(this, new LoadModuleCompletedEventArgs(moduleInfo));
            }
        }

        /// <summary>
        /// The [ModuleExport] class of the module's assembly whose type or module name is the one
        /// listed.
        /// </summary>
        private static Type FindModuleType(ModuleInfo moduleInfo)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, moduleInfo.Ref);
            string typeName = (moduleInfo.ModuleType ?? string.Empty).Split(',')[0].Trim();
            string contract = AttributedModelServices.GetContractName(typeof(IModule));
            using (var catalog = new AssemblyCatalog(Assembly.LoadFrom(path)))
            {
                foreach (var part in catalog.Parts)
                {
                    foreach (var export in part.ExportDefinitions)
                    {
                        if (export.ContractName != contract) continue;
                        var type = (Type)export.Metadata["ModuleType"];
                        if (type.FullName == typeName || (string)export.Metadata["ModuleName"] == moduleInfo.ModuleName)
                            return type;
                    }
                }
            }
            throw new InvalidOperationException(string.Format("Module {0} ({1}) is not exported by {2}.", moduleInfo.ModuleName, moduleInfo.ModuleType, path));
        }
    }
}
