/*
 * Creates Aliexpress API objects by loading an implementation assembly whose path is read from
 * configuration, and hands them back as the interfaces shared with callers. GetDal resolves that
 * path once from the "API" app setting next to the executing assembly, and caches it in a static
 * field. Every factory method reads Dal, loads the assembly from that path and instantiates a
 * fixed type name. All factories except CreateShopAPI and CreateCountryAPI then set CurrentShop to
 * the given shop before returning the object.
 */
using System.Reflection;
using JSON.GTA.Ali.IAli;
using System.Configuration;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;

namespace JSON.GTA.Ali.AliFactory
{
    public class APIFactory
    {

        #region "Property"


        /// <summary>
        /// Cached full path of the implementation assembly; stays null until GetDal first runs,
        /// then is reused for the life of the process.
        /// </summary>
        private static string dal;
        public static string Dal
        {
            // Goes through GetDal, so each read can throw if the file is missing.
            get { return GetDal(); }
        }


        #endregion

        #region "Method"

        public static string GetDal()
        {
            if ((string.IsNullOrEmpty(APIFactory.dal)))
            {
                // Uses the folder this factory assembly was loaded from, not the process working
                // directory.
                string cd = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string exe_json = Path.Combine(cd,"JSON.GTA.Ali.dll");
                // Opens the config file that belongs to JSON.GTA.Ali.dll in that folder, so the
                // "API" setting must live there rather than in the host application's config.
                Configuration config = ConfigurationManager.OpenExeConfiguration(exe_json);
                
                // The setting is joined to the folder: a value of "Impl.dll" becomes the folder
                // path plus "Impl.dll", while an absolute value is kept unchanged by Path.Combine.
                dal = Path.Combine(cd, config.AppSettings.Settings["API"].Value);
            }
            // The existence check runs on every call, even after the path is cached, so deleting
            // the file later makes subsequent calls fail.
            if (File.Exists(dal))
                return APIFactory.dal;
            else
            {
                // The cached path is not cleared here, so later calls throw again without
                // rereading the configuration.
                throw new NotSuportThePlatformException("Aliexpress", APIFactory.dal);
            }
            
        }

       
        #endregion



        #region "Factory"

        public static IShop CreateShopAPI()
        {

            // Assembly.LoadFrom is called again on each factory call with the same resolved path.
            System.Reflection.Assembly assem = System.Reflection.Assembly.LoadFrom(Dal);
            // CreateInstance returns null when the type name is not found in the loaded assembly,
            // and the cast then passes that null to the caller.
            return (IShop)assem.CreateInstance("JSON.GTA.Ali.AliAPI.Shop");

        }


        public static IProductGroup CreateProductGroupAPI(ONLINE_SHOP shop)
        {

            System.Reflection.Assembly assem = System.Reflection.Assembly.LoadFrom(Dal);
            IProductGroup product = (IProductGroup)assem.CreateInstance("JSON.GTA.Ali.AliAPI.ProductGroup");
            // Setting CurrentShop throws NullReferenceException if the type was not found, because
            // product is then null.
            product.CurrentShop = shop;
            return (IProductGroup)product;

        }

        public static IProductCategoryAPI CreateProductCategoryAPI(ONLINE_SHOP shop)
        {

            System.Reflection.Assembly assem = System.Reflection.Assembly.LoadFrom(Dal);
            IProductCategoryAPI product = (IProductCategoryAPI)assem.CreateInstance("JSON.GTA.Ali.AliAPI.ProductCategory");
            product.CurrentShop = shop;
            return (IProductCategoryAPI)product;

        }
        public static IUnit CreateUnitAPI(ONLINE_SHOP shop)
        {

            System.Reflection.Assembly assem = System.Reflection.Assembly.LoadFrom(Dal);
            IUnit product = (IUnit)assem.CreateInstance("JSON.GTA.Ali.AliAPI.Unit");
            product.CurrentShop = shop;
            return (IUnit)product;

        }

        public static IImageBankAPI CreateImageBankAPI(ONLINE_SHOP shop)
        {

            System.Reflection.Assembly assem = System.Reflection.Assembly.LoadFrom(Dal);
            IImageBankAPI product = (IImageBankAPI)assem.CreateInstance("JSON.GTA.Ali.AliAPI.ImageBank");
            product.CurrentShop = shop;
            return (IImageBankAPI)product;

        }

        public static IFreightTemplateAPI CreateFreightTemplateAPI(ONLINE_SHOP shop)
        {

            System.Reflection.Assembly assem = System.Reflection.Assembly.LoadFrom(Dal);
            IFreightTemplateAPI logistics = (IFreightTemplateAPI)assem.CreateInstance("JSON.GTA.Ali.AliAPI.FreightTemplate");
            logistics.CurrentShop = shop;
            return (IFreightTemplateAPI)logistics;

        }
        /// <summary>
        /// Like CreateShopAPI, this returns the instance without assigning a shop.
        /// </summary>
        public static ICountryAPI CreateCountryAPI()
        {

            System.Reflection.Assembly assem = System.Reflection.Assembly.LoadFrom(Dal);
            ICountryAPI logistics = (ICountryAPI)assem.CreateInstance("JSON.GTA.Ali.AliAPI.Country");
            return (ICountryAPI)logistics;

        }

        public static IProductAPI CreateProductAPI(ONLINE_SHOP shop)
        {
            System.Reflection.Assembly assem = System.Reflection.Assembly.LoadFrom(Dal);
            IProductAPI product = (IProductAPI)assem.CreateInstance("JSON.GTA.Ali.AliAPI.Product");
            product.CurrentShop = shop;
            return (IProductAPI)product;
        }

        public static IOrderAPI CreateOrderAPI(ONLINE_SHOP shop)
        {

            System.Reflection.Assembly assem = System.Reflection.Assembly.LoadFrom(Dal);
            IOrderAPI order = (IOrderAPI)assem.CreateInstance("JSON.GTA.Ali.AliAPI.Order");
            order.CurrentShop = shop;
            return (IOrderAPI)order;

        }

        public static IProductDetailModuleAPI CreateProductDetailModuleAPI(ONLINE_SHOP shop)
        {

            System.Reflection.Assembly assem = System.Reflection.Assembly.LoadFrom(Dal);
            IProductDetailModuleAPI productDetailModule = (IProductDetailModuleAPI)assem.CreateInstance("JSON.GTA.Ali.AliAPI.ProductDetailModule");
            productDetailModule.CurrentShop = shop;
            return (IProductDetailModuleAPI)productDetailModule;

        }

        public static ILogistics CreateLogisticsAPI(ONLINE_SHOP shop)
        {

            System.Reflection.Assembly assem = System.Reflection.Assembly.LoadFrom(Dal);
            ILogistics logistics = (ILogistics)assem.CreateInstance("JSON.GTA.Ali.AliAPI.Logistics");
            logistics.CurrentShop = shop;
            return (ILogistics)logistics;

        }

        public static IPromiseTemplateAPI CreatePromiseTemplateAPI(ONLINE_SHOP shop)
        {

            System.Reflection.Assembly assem = System.Reflection.Assembly.LoadFrom(Dal);
            IPromiseTemplateAPI promiseTemplate = (IPromiseTemplateAPI)assem.CreateInstance("JSON.GTA.Ali.AliAPI.PromiseTemplate");
            // Each object gets the caller's shop reference before it is returned, so calls made
            // through it act for that shop.
            promiseTemplate.CurrentShop = shop;
            return (IPromiseTemplateAPI)promiseTemplate;

        }

        #endregion


    }
}
