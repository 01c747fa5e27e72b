// Stand-in for Prism 4 (Microsoft.Practices.Prism), which no registry serves: marks a module class
// so that the module manager finds it through MEF.
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Modularity;

namespace Microsoft.Practices.Prism.MefExtensions.Modularity
{
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ModuleExportAttribute : ExportAttribute
    {
        public ModuleExportAttribute(Type moduleType)
            : base(typeof(IModule))
        {
            ModuleType = moduleType;
            ModuleName = moduleType.Name;
        }

        public Type ModuleType { get; private set; }

        public string ModuleName { get; set; }
    }
}
