/*
 * Finds third-party logistics providers at run time by loading ILogistics exports from assemblies
 * in the "Logistics" folder beside the executable, using MEF. The private constructor builds a
 * catalog of that folder and composes this object, which fills the Logistics list. EnsureInstance
 * keeps one shared instance, and the indexer looks up a provider by its LogisticsName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;

using JSON.GTA.Logistics;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 第3方物流服务集合
    /// </summary>
    public class ThirdPartLogisticsBLL
    {
        /// <summary>
        /// Filled by composition; it may stay null if composition fails.
        /// </summary>
        private List<ILogistics> logistics;
        /// <summary>
        /// 导入第3方物流构件
        /// </summary>
        [ImportMany(typeof(ILogistics))]
        public List<ILogistics> Logistics
        {
            get { return this.logistics; }
            set { this.logistics = value; }
        }

        /// <summary>
        /// catalogs
        /// </summary>
        protected IList<ComposablePartCatalog> GetCatalogs()
        {
            string path = Path.Combine(AppContext.ExecPath, "Logistics");
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                // Null means "nothing to load"; InitCatalogs then leaves the catalog empty.
                return null;
            }
            IList<ComposablePartCatalog> list = new List<ComposablePartCatalog>();
            // DirectoryCatalog picks up exports from the assemblies found in that folder.
            list.Add(new DirectoryCatalog(path));
            return list;
        }

        /// <summary>
        /// init catalogs
        /// </summary>
        protected AggregateCatalog InitCatalogs()
        {
            AggregateCatalog catalog = new AggregateCatalog();
            IList<ComposablePartCatalog> list = GetCatalogs();
            if (list != null)
            {
                foreach (var o in list)
                {
                    catalog.Catalogs.Add(o);
                }
            }
            return catalog;
        }

        /// <summary>
        /// 组装组件
        /// </summary>
        private void ComposeParts()
        {
            AggregateCatalog catalog = InitCatalogs();
            using (var container = new CompositionContainer(catalog))
            {
                // Any composition error is swallowed, so a faulty plug-in leaves the object
                // without providers instead of failing construction.
                try
                {
                    container.ComposeParts(this);
                }
                catch { }
            }
        }

        private ThirdPartLogisticsBLL()
        {
            ComposeParts();
        }

        private static ThirdPartLogisticsBLL instance;
        /// <summary>
        /// 初始化BLL单例对象
        /// </summary>
        public static ThirdPartLogisticsBLL EnsureInstance()
        {
            if (instance == null)
            {
                // Composition runs only here, so assemblies added to the folder later are not seen
                // by the existing instance.
                instance = new ThirdPartLogisticsBLL();
            }

            return instance;
        }

        /// <summary>
        /// 索引器
        /// </summary>
        public ILogistics this[string name]
        {
            get
            {
                // This guard covers the case where composition failed and the list was never set.
                if (logistics == null) return null;

                // The name match ignores case and uses the current culture, so "Ems" finds a
                // provider named "EMS". If several providers share a name, the first one in the
                // list wins; if none matches, the result is null.
                return logistics.FirstOrDefault(l => string.Compare(l.LogisticsName, name, true) == 0);
            }
        }
    }
}
