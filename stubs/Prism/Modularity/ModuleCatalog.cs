// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: the module list, read
// from the application configuration's <modules> section.
using System.Collections.Generic;
using System.Configuration;

namespace Microsoft.Practices.Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    /// <summary>
    /// One module to load: its name, its type name and the assembly file that holds it.
    /// </summary>
    public class ModuleInfo
    {
        public ModuleInfo(string name, string type)
        {
            ModuleName = name;
            ModuleType = type;
        }

        public string ModuleName { get; set; }

        public string ModuleType { get; set; }

        /// <summary>
        /// The assembly file, relative to the program's folder.
        /// </summary>
        public string Ref { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void Initialize();
    }

    /// <summary>
    /// Modules in the order they were added.
    /// </summary>
    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();
        private bool isLoaded;

        public IEnumerable<ModuleInfo> Modules
        {
            get { return modules; }
        }

        public void AddModule(ModuleInfo moduleInfo)
        {
            modules.Add(moduleInfo);
        }

        public void Initialize()
        {
            if (isLoaded) return;
            InnerLoad();
            isLoaded = true;
        }

        protected virtual void InnerLoad()
        {
        }
    }

    /// <summary>
    /// Reads the modules listed in the application configuration:
    /// &lt;modules&gt;&lt;module assemblyFile="X.dll" moduleType="X.XModule, X" moduleName="XModule"/&gt;&lt;/modules&gt;,
    /// the section declared with type "Microsoft.Practices.Prism.Modularity.ModulesConfigurationSection, Microsoft.Practices.Prism".
    /// </summary>
    public class ConfigurationModuleCatalog : ModuleCatalog
    {
        protected override void InnerLoad()
        {
            var section = (ModulesConfigurationSection)ConfigurationManager.GetSection("modules");
            if (section == null) return;
            foreach (ModuleConfigurationElement element in section.Modules)
            {
                AddModule(new ModuleInfo(element.ModuleName, element.ModuleType) { Ref = element.AssemblyFile });
            }
        }
    }

    public class ModulesConfigurationSection : ConfigurationSection
    {
        [ConfigurationProperty("", IsDefaultCollection = true)]
        public ModuleConfigurationElementCollection Modules
        {
            get { return (ModuleConfigurationElementCollection)base[""]; }
        }
    }

    public class ModuleConfigurationElementCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get { return ConfigurationElementCollectionType.BasicMap; }
        }

        protected override string ElementName
        {
            get { return "module"; }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ModuleConfigurationElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ModuleConfigurationElement)element).ModuleName;
        }
    }

    public class ModuleConfigurationElement : ConfigurationElement
    {
        [ConfigurationProperty("assemblyFile", IsRequired = true)]
        public string AssemblyFile
        {
            get { return (string)base["assemblyFile"]; }
        }

        [ConfigurationProperty("moduleType", IsRequired = true)]
        public string ModuleType
        {
            get { return (string)base["moduleType"]; }
        }

        [ConfigurationProperty("moduleName", IsRequired = true)]
        public string ModuleName
        {
            get { return (string)base["moduleName"]; }
        }
    }
}
