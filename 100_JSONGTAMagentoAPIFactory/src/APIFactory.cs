/*
 * Finds a Magento implementation assembly named in the app settings of JSON.GTA.Magento.dll's
 * config file, then creates service objects from it by full type name. GetDal works out the
 * assembly path and keeps it in a static field, and every Create method reads it through Dal
 * before loading the assembly and creating the class. Each created service gets the caller's shop
 * assigned to CurrentShop before it is returned, so callers receive it already bound to that shop.
 */
using System.Configuration;
using JSON.GTA.Magento.IAPI;
using System.Reflection;
using JSON.GTA.Exceptions;
using JSON.GTA.Entity;

namespace JSON.GTA.Magento.APIFactory
{
    public class APIFactory
    {
        /// <summary>
        /// Holds the absolute path to the implementation assembly and stays empty until a lookup
        /// succeeds, so a failed lookup is tried again on the next call.
        /// </summary>
        private static string dal;

        public static string Dal { get { return GetDal(); } }

        #region Methods
        /// <summary>
        /// Builds the path once per process and then reuses it; if the stored path no longer points
        /// to an existing file, every call throws without building the path again.
        /// </summary>
        public static string GetDal()
        {
            try
            {
                if (string.IsNullOrEmpty(dal))
                {
                    // Both the config file and the relative assembly name are found from the
                    // executing assembly's directory, so both files must sit beside this DLL.
                    string strCurDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    string configFilePath = System.IO.Path.Combine(strCurDir, "JSON.GTA.Magento.dll");
                    // OpenExeConfiguration with a path opens that path plus ".config", here
                    // JSON.GTA.Magento.dll.config.
                    System.Configuration.Configuration e = System.Configuration.ConfigurationManager.OpenExeConfiguration(configFilePath);
                    int _count = e.AppSettings.Settings.Count;
                    // A missing "API" key makes Value throw; the empty catch absorbs that and any
                    // other config error, leaving dal empty.
                    string _spinc = e.AppSettings.Settings["API"].Value;
                    // For example, a directory of C:\app and an API value of Impl.dll give
                    // C:\app\Impl.dll; a rooted API value replaces the directory entirely.
                    dal = System.IO.Path.Combine(strCurDir, e.AppSettings.Settings["API"].Value);
                }
            }
            catch { }
            // File.Exists returns false for a null or empty path, so every failed lookup ends in
            // NotSuportThePlatformException carrying the unresolved path.
            if (System.IO.File.Exists(dal))
                return dal;
            else
                throw new NotSuportThePlatformException("Magento", dal);
        }
        #endregion

        /// <summary>
        /// Each factory follows the same three steps: load, create, bind. If the type name is not
        /// in the loaded assembly, CreateInstance returns null and the CurrentShop assignment
        /// throws; a class that does not implement the interface fails the cast.
        /// </summary>
        public static IShop CreateShopAPI(ONLINE_SHOP shop)
        {
            // Reading Dal here runs GetDal, so a missing implementation assembly shows up as the
            // platform exception before anything loads.
            Assembly assembly = Assembly.LoadFrom(Dal);
            IShop srv = (IShop)assembly.CreateInstance("JSON.GTA.Magento.SoapAPI.Shop");
            srv.CurrentShop = shop;
            return srv;
        }

        public static IMgtCategoryApi CreateCategoryAPI(ONLINE_SHOP shop)
        {
            Assembly assembly = Assembly.LoadFrom(Dal);
            IMgtCategoryApi srv = (IMgtCategoryApi)assembly.CreateInstance("JSON.GTA.Magento.SoapAPI.MgtCategoryApi");
            srv.CurrentShop = shop;
            return srv;
        }

        public static IMgtProductApi CreateProductAPI(ONLINE_SHOP shop)
        {
            Assembly assembly = Assembly.LoadFrom(Dal);
            IMgtProductApi srv = (IMgtProductApi)assembly.CreateInstance("JSON.GTA.Magento.SoapAPI.MgtProductApi");
            srv.CurrentShop = shop;
            return srv;
        }

        public static IMgtWebsiteApi CreateWebsiteApi(ONLINE_SHOP shop)
        {
            Assembly assembly = Assembly.LoadFrom(Dal);
            IMgtWebsiteApi srv = (IMgtWebsiteApi)assembly.CreateInstance("JSON.GTA.Magento.SoapAPI.MgtWebsiteApi");
            srv.CurrentShop = shop;
            return srv;
        }

        public static IMgtProductAttributeSetApi CreateProductAttributeSetApi(ONLINE_SHOP shop)
        {
            Assembly assembly = Assembly.LoadFrom(Dal);
            IMgtProductAttributeSetApi srv = (IMgtProductAttributeSetApi)assembly.CreateInstance("JSON.GTA.Magento.SoapAPI.MgtProductAttributeSetApi");
            srv.CurrentShop = shop;
            return srv;
        }

        /// <summary>
        /// Same pattern as CreateShopAPI; only the interface and the type name differ.
        /// </summary>
        public static IMgtCustomerAddressApi CreateCustomerAddressApi(ONLINE_SHOP currentShop)
        {
            Assembly assembly = Assembly.LoadFrom(Dal);
            IMgtCustomerAddressApi srv = (IMgtCustomerAddressApi)assembly.CreateInstance("JSON.GTA.Magento.SoapAPI.MgtCustomerAddressApi");
            srv.CurrentShop = currentShop;
            return srv;
        }

        public static IMgtCustomerApi CreateCustomerApi(ONLINE_SHOP currentShop)
        {
            Assembly assembly = Assembly.LoadFrom(Dal);
            IMgtCustomerApi srv = (IMgtCustomerApi)assembly.CreateInstance("JSON.GTA.Magento.SoapAPI.MgtCustomerApi");
            srv.CurrentShop = currentShop;
            return srv;
        }

        public static IMgtOrderCreditmemoApi CreateOrderCreditmemoApi(ONLINE_SHOP currentShop)
        {
            Assembly assembly = Assembly.LoadFrom(Dal);
            IMgtOrderCreditmemoApi srv = (IMgtOrderCreditmemoApi)assembly.CreateInstance("JSON.GTA.Magento.SoapAPI.MgtOrderCreditmemoApi");
            srv.CurrentShop = currentShop;
            return srv;
        }

        public static IMgtOrderInvoiceApi CreateOrderInvoiceApi(ONLINE_SHOP currentShop)
        {
            Assembly assembly = Assembly.LoadFrom(Dal);
            IMgtOrderInvoiceApi srv = (IMgtOrderInvoiceApi)assembly.CreateInstance("JSON.GTA.Magento.SoapAPI.MgtOrderInvoiceApi");
            srv.CurrentShop = currentShop;
            return srv;
        }

        public static IMgtOrderShipmentApi CreateOrderShipmentApi(ONLINE_SHOP currentShop)
        {
            Assembly assembly = Assembly.LoadFrom(Dal);
            IMgtOrderShipmentApi srv = (IMgtOrderShipmentApi)assembly.CreateInstance("JSON.GTA.Magento.SoapAPI.MgtOrderShipmentApi");
            srv.CurrentShop = currentShop;
            return srv;
        }

        public static IMgtOrderApi CreateOrderApi(ONLINE_SHOP currentShop)
        {
            Assembly assembly = Assembly.LoadFrom(Dal);
            IMgtOrderApi srv = (IMgtOrderApi)assembly.CreateInstance("JSON.GTA.Magento.SoapAPI.MgtOrderApi");
            srv.CurrentShop = currentShop;
            return srv;
        }

        public static IMgtDirectoryApi CreateDirectoryApi(ONLINE_SHOP currentShop)
        {
            Assembly assembly = Assembly.LoadFrom(Dal);
            IMgtDirectoryApi srv = (IMgtDirectoryApi)assembly.CreateInstance("JSON.GTA.Magento.SoapAPI.MgtDirectoryApi");
            srv.CurrentShop = currentShop;
            return srv;
        }
    }
}
