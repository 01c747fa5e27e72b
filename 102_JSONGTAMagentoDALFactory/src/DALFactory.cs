/*
 * Creates data-access objects from an assembly named by the "DAL" app setting in the configuration
 * of JSON.GTA.Magento.dll, found in the executing assembly's directory. The first GetDal call
 * loads that assembly and has MEF fill DALList from its exports. The factory methods then create
 * instances from the type names DALList holds, and the three shop-specific ones set CurrentShop
 * before returning. One instance is shared through EnsureInstance.
 */
using System.Collections.Generic;
using System.Configuration;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Reflection;
using JSON.GTA.Magento.IDAL;
using JSON.GTA.Entity;

namespace JSON.GTA.Magento.DAL
{
    public class DALFactory
    {
        /// <summary>
        /// An empty value means the assembly is not loaded yet, so GetDal loads and composes only
        /// once.
        /// </summary>
        private string dal = string.Empty;
        private Assembly dalAssembly = null;

        [Import(typeof(IDALList))]
        public IDALList DALList
        {
            get { return dalList; }
            set { dalList = value; }
        }
        IDALList dalList = null;

        #region constructor private
        /// <summary>
        /// Calling GetDal here ensures the assembly is loaded and DALList is composed before any
        /// Create method runs.
        /// </summary>
        private DALFactory()
        {
            GetDal();
        }

        public static DALFactory EnsureInstance()
        {
            if (instance == null)
            {
                instance = new DALFactory();
            }
            return instance;
        }
        private static DALFactory instance = null;
        #endregion

        public string Dal
        {
            get
            {
                return GetDal();
            }
        }

        public string GetDal()
        {
            if (string.IsNullOrEmpty(dal))
            {
                string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string configfile = Path.Combine(dir, @"JSON.GTA.Magento.dll");
                System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(configfile);
                // A setting such as "X.dll" is resolved against dir. If the key is absent, the
                // indexer yields null and reading .Value throws.
                dal =System.IO.Path.Combine(dir, config.AppSettings.Settings["DAL"].Value);
                this.dalAssembly = Assembly.LoadFrom(dal);
                ComposeParts();
            }
            return dal;
        }

        private AggregateCatalog InitCatalogs()
        {
            var aggregateCatalog = new AggregateCatalog();
            var catalogs = GetCatalogs();
            if (catalogs != null)
            {
                foreach (var composablePartCatalog in catalogs)
                {
                    aggregateCatalog.Catalogs.Add(composablePartCatalog);
                }
            }
            return aggregateCatalog;
        }

        private  IList<ComposablePartCatalog> GetCatalogs()
        {
            IList<ComposablePartCatalog> list = new List<ComposablePartCatalog>();
            // Only the loaded assembly's exports can satisfy the IDALList import.
            var catalog = new AssemblyCatalog(dalAssembly);
            list.Add(catalog);
            return list;
        }

        private void ComposeParts()
        {
            AggregateCatalog catalog = InitCatalogs();
            using (var container = new CompositionContainer(catalog))
            {
                // Composition errors are swallowed, so dalList stays null and the Create methods
                // would then throw.
                try
                {
                    container.ComposeParts(this);
                }
                catch
                {
                }
            }
        }

        public IDB CreateDBDAL()
        {
            // Assembly.CreateInstance returns null for a type name it cannot find, so the cast
            // also yields null.
            return (IDB)dalAssembly.CreateInstance(dalList.DBClass);
        }

        public IMgtProductDAL CreateProductDAL(ONLINE_SHOP shop)
        {
            IMgtProductDAL productDAL = (IMgtProductDAL)dalAssembly.CreateInstance(dalList.ProductClass);
            // A null productDAL from CreateInstance makes this assignment throw.
            productDAL.CurrentShop = shop;
            return productDAL;
        }

        public IMgtCategoryDAL CreateCategoryDAL(ONLINE_SHOP shop)
        {
            IMgtCategoryDAL categoryDAL = (IMgtCategoryDAL)dalAssembly.CreateInstance(dalList.CategoryClass);
            categoryDAL.CurrentShop = shop;
            return categoryDAL;
        }

        public IMgtWebsiteDAL CreateWebsiteDAL(ONLINE_SHOP shop)
        {
            IMgtWebsiteDAL websiteDAL = (IMgtWebsiteDAL)dalAssembly.CreateInstance(dalList.WebsiteClass);
            websiteDAL.CurrentShop = shop;
            return websiteDAL;
        }
    }
}
