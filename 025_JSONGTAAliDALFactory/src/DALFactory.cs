/*
 * Loads a data-access assembly named in configuration and hands out data-access objects created
 * from it. The private constructor calls GetDal, which reads the "DAL" app setting from the
 * configuration of JSON.GTA.Ali.dll beside the executing assembly, loads the assembly that setting
 * names and runs MEF composition so DALList is filled from an IDALList export in that assembly.
 * Each Create method then instantiates, from that same assembly, the type whose name IDALList
 * gives for its area and casts it to the matching interface. The shop-taking methods also set
 * CurrentShop. EnsureInstance returns one shared factory, so the assembly and the type list are
 * resolved once.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Configuration;
using System.IO;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using JSON.GTA.Ali.IDAL;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DALFactory
{
    public class DALFactory
    {
        /// <summary>
        /// The Import attribute lets container.ComposeParts(this) in ComposeParts set this property
        /// from an IDALList export found in the loaded DAL assembly.
        /// </summary>
        [Import(typeof(IDALList))]
        public IDALList DALList
        {
            get { return dalList; }
            set { dalList = value; }
        }

        #region 单一实例
        private static DALFactory instance = null;
        private DALFactory()
        {
            GetDal();
        }
        /// <summary>
        /// The first call builds the factory, whose constructor has already loaded the assembly;
        /// later calls return that same object.
        /// </summary>
        public static DALFactory EnsureInstance()
        {
            if (instance == null)
            {
                instance = new DALFactory();
            }
            return instance;
        }
        #endregion

        #region 动态加载DAL
        private string dal;
        public string Dal
        {
            get { return GetDal(); }
        }
        /// <summary>
        /// Work is done only while dal is empty; later calls, including the Dal getter, return the
        /// cached full path without reloading or recomposing.
        /// </summary>
        public string GetDal()
        {
            if (string.IsNullOrEmpty(dal))
            {
                string FolderPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string configPath = Path.Combine(FolderPath, "JSON.GTA.Ali.dll");
                // Given a file path, OpenExeConfiguration opens the .config file that belongs to
                // that file, here the one for JSON.GTA.Ali.dll.
                Configuration config = ConfigurationManager.OpenExeConfiguration(configPath);

                // The setting holds a file name relative to FolderPath, e.g. a value "X.dll" gives
                // FolderPath\X.dll. If the key is absent, the indexer returns null and reading
                // Value throws.
                dal = Path.Combine(FolderPath, config.AppSettings.Settings["DAL"].Value);

                // dalAssembly must be set before ComposeParts, because GetCatalogs builds its
                // catalog from it.
                dalAssembly = Assembly.LoadFrom(dal);
                ComposeParts();
            }
            return dal;
        }
        #endregion

        // see also http://msdn.microsoft.com/zh-cn/library/bb384179(v=vs.100).aspx
        #region MEF

        private IDALList dalList;

        /// <summary>
        /// Each Create method instantiates its type by name from this assembly.
        /// </summary>
        private Assembly dalAssembly;

        private AggregateCatalog InitCatalogs()
        {
            AggregateCatalog catalog = new AggregateCatalog();

            IList<ComposablePartCatalog> catalogs = GetCatalogs();
            if (catalogs != null)
            {
                foreach (ComposablePartCatalog catalogItem in catalogs)
                {
                    catalog.Catalogs.Add(catalogItem);
                }
            }
            return catalog;
        }

        /// <summary>
        /// Returns a single catalog built from the DAL assembly, so only exports in that assembly
        /// can satisfy the import.
        /// </summary>
        private IList<ComposablePartCatalog> GetCatalogs()
        {
            IList<ComposablePartCatalog> catalogs = new List<ComposablePartCatalog>();

            AssemblyCatalog dalCatalog = new AssemblyCatalog(this.dalAssembly);
            catalogs.Add(dalCatalog);

            return catalogs;
        }


        private void ComposeParts()
        {
            AggregateCatalog catalog = InitCatalogs();
            using (CompositionContainer container = new CompositionContainer(catalog))//如果不加using，则在object使用完后将一直存在在这里
            {
                try
                {
                    // If composition fails, dalList stays unset, and the Create methods then throw
                    // when they read its type names.
                    container.ComposeParts(this);
                }
                catch
                {
                }

            }
        }


        #region 创建数据库DAL对象实例
        public IDB CreateDBDAL()
        {
            // CreateInstance looks the full type name up in dalAssembly and calls its
            // parameterless constructor. It returns null when the name is not found, and the cast
            // lets that null through.
            IDB result = (IDB)this.dalAssembly.CreateInstance(this.dalList.DBClass);
            return result;
        }
        #endregion

        #region 产品/信息组管理
        /// <summary>
        /// Same steps as CreateDBDAL, plus binding the new object to the given shop before
        /// returning it. An unknown class name fails here with a null reference. The Create methods
        /// below repeat this pattern, each with its own class name from dalList.
        /// </summary>
        public IProductGroupDAL CreateProductGroupDAL(ONLINE_SHOP shop)
        {
            IProductGroupDAL result = (IProductGroupDAL)this.dalAssembly.CreateInstance(this.dalList.ProductGroupClass);
            result.CurrentShop = shop;
            return result;
        }
        #endregion

        #region 产品/信息类别管理
        public IProductCategory CreateProductCategoryDAL(ONLINE_SHOP shop)
        {
            IProductCategory result = (IProductCategory)this.dalAssembly.CreateInstance(this.dalList.ProductCategoryClass);
            result.CurrentShop = shop;
            return result;
        }
        #endregion

        #region 图片银行
        public IImageBankDAL CreateImageBankDAL(ONLINE_SHOP shop)
        {
            IImageBankDAL result = (IImageBankDAL)this.dalAssembly.CreateInstance(this.dalList.ImageBankClass);
            result.CurrentShop = shop;
            return result;
        }
        #endregion

        #region 运费模板
        public IFreightTemplateDAL CreateFreightTemplateDAL(ONLINE_SHOP shop)
        {
            IFreightTemplateDAL result = (IFreightTemplateDAL)this.dalAssembly.CreateInstance(this.dalList.FreightTemplateClass);
            result.CurrentShop = shop;
            return result;
        }
        #endregion

        #region 国家
        public ICountryDAL CreateCountryDAL(ONLINE_SHOP shop)
        {
            ICountryDAL result = (ICountryDAL)this.dalAssembly.CreateInstance(this.dalList.CountryClass);
            result.CurrentShop = shop;
            return result;
        }
        #endregion

        #region 产品
        public IProductDAL CreateProductDAL(ONLINE_SHOP shop)
        {
            IProductDAL result = (IProductDAL)this.dalAssembly.CreateInstance(this.dalList.ProductClass);
            result.CurrentShop = shop;
            return result;
        }
        #endregion

        #region 订单
        public IOrderDAL CreateOrderDAL(ONLINE_SHOP shop)
        {
            IOrderDAL result = (IOrderDAL)this.dalAssembly.CreateInstance(this.dalList.OrderClass);
            result.CurrentShop = shop;
            return result;
        }
        #endregion

        #region 物流
        public ILogisticsDAL CreateLogisticsDAL(ONLINE_SHOP CurrentShop)
        {
            ILogisticsDAL result = (ILogisticsDAL)this.dalAssembly.CreateInstance(this.dalList.LogisticsClass);
            result.CurrentShop = CurrentShop;
            return result;
        }
        #endregion

        #region 产品详细模块
        public IProductDetailModuleDAL CreateProductDetailModuleDAL(ONLINE_SHOP CurrentShop)
        {
            IProductDetailModuleDAL result = (IProductDetailModuleDAL)this.dalAssembly.CreateInstance(this.dalList.ProductDetailModuleClass);
            result.CurrentShop = CurrentShop;
            return result;
        }
        #endregion

        #region 承诺模板
        public IPromiseTemplateDAL CreatePromiseTemplateDAL(ONLINE_SHOP CurrentShop)
        {
            IPromiseTemplateDAL result = (IPromiseTemplateDAL)this.dalAssembly.CreateInstance(this.dalList.PromiseTemplateClass);
            result.CurrentShop = CurrentShop;
            return result;
        }
        #endregion



        #endregion 创建不同类型对象实例 
    }
}
