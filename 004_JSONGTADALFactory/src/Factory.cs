/*
 * Loads a data-access assembly whose file path comes from the "DAL" app setting, uses MEF to
 * import an IDALList from that assembly into the factory, and then creates data-access objects
 * from the class names that list supplies. EnsureInstance keeps one shared Factory and builds a
 * new one when the setting differs, ignoring case, from the value last loaded. The private
 * constructor calls GetDal, which loads the assembly and composes parts once per instance. The
 * Create methods depend on both dalAssembly and dalList having been set by that step.
 */
namespace JSON.GTA.DALFactory
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel.Composition;
  using System.ComponentModel.Composition.Hosting;
  using System.ComponentModel.Composition.Primitives;
  using System.Configuration;
  using System.Reflection;
  using JSON.GTA.IDAL;

  public class Factory
  {
    #region Private Fields


    /// <summary>
    /// Setting value last loaded by any instance; EnsureInstance compares the current setting
    /// against it to decide whether to rebuild.
    /// </summary>
    private static string CurrentDal = string.Empty;


    private string dal;


    private Assembly dalAssembly;


    private static Factory instance = null;


    private IDALList dalList;


    #endregion

    #region public Properties

    /// <summary>
    /// Gets Dal
    /// </summary>
    public string Dal
    {
      get
      {
        return GetDal();
      }
    }

    /// <summary>
    /// Gets/Sets DAL To Use
    /// </summary>
    [Import(typeof(IDALList))]
    public IDALList DALList
    {
      get
      {
        return dalList;
      }
      set
      {
        dalList = value;
      }
    }
    #endregion
    #region Public Methods

    public String GetDal()
    {
      // The load and composition run only while dal is null or empty, so later calls return the
      // cached path without loading again.
      if (String.IsNullOrEmpty(dal))
      {
        dal = ConfigurationManager.AppSettings["DAL"];
        CurrentDal = dal;
        // The setting value is used directly as an assembly file path.
        dalAssembly = Assembly.LoadFrom(dal);
        ComposeParts();
      }

      return dal;
    }



    #endregion

    #region Private Methods

    private AggregateCatalog InitCatalogs()
    {
      AggregateCatalog catalog = new AggregateCatalog();

      IList<ComposablePartCatalog> catalogs = GetCatalogs();

      if (catalogs != null)
      {
        foreach (ComposablePartCatalog cat in catalogs)
        {
          catalog.Catalogs.Add(cat);
        }
      }

      return catalog;

    }

    private IList<ComposablePartCatalog> GetCatalogs()
    {
      IList<ComposablePartCatalog> Catalogs = new List<ComposablePartCatalog>();

      // The catalog holds only the configured assembly, so the IDALList export has to come from
      // it.
      AssemblyCatalog assemblyCatalog = new AssemblyCatalog(dalAssembly);
      Catalogs.Add(assemblyCatalog);
      return Catalogs;

    }
    /// <summary>
    /// Provides composition service.
    /// </summary>
    private void ComposeParts()
    {
      AggregateCatalog catalog = InitCatalogs();

      using (CompositionContainer container = new CompositionContainer(catalog))
      {
        try
        {
          // Fills the DALList import from the catalog; any exception here is caught and discarded,
          // so dalList keeps its previous value.
          container.ComposeParts(this);
        }
        catch
        {
        }
      }
    }

    private Factory()
    {
      GetDal();
    }

    public static Factory EnsureInstance()
    {
      string dal = ConfigurationManager.AppSettings["DAL"];

      // The comparison ignores case, so "Data.dll" and "data.DLL" count as the same setting and
      // the existing instance is kept.
      if (instance == null || string.Compare(dal, CurrentDal, true) != 0)
      {
        instance = new Factory();
      }
      return instance;
    }


    #endregion


    #region Create DAL Methods

    //Puting your Create functions here allows you to control instantiation of your classes.
    public IAddresserDAL CreateAddresserDAL()
    {
      // Each call makes a new object from the class name in the imported list; CreateInstance
      // returns null when no such type exists, and the cast then passes null through.
      IAddresserDAL CurrentDAL = (IAddresserDAL)dalAssembly.CreateInstance(dalList.AddresserDALClass);
      return CurrentDAL;
    }

    public ICountryCodeDAL CreateCountryCodeDAL()
    {
      ICountryCodeDAL CurrentDAL = (ICountryCodeDAL)dalAssembly.CreateInstance(dalList.CountryCodeDALClass);
      return CurrentDAL;
    }



    public IUser CreateUserDAL()
    {
      IUser CurrentDAL = (IUser)dalAssembly.CreateInstance(dalList.UserClass);
      return CurrentDAL;
    }

    public IShop CreateShopDAL()
    {
      IShop CurrentDAL = (IShop)dalAssembly.CreateInstance(dalList.ShopClass);
      return CurrentDAL;
    }

    public IShopSettingDAL CreateShopSettingDAL()
    {
      IShopSettingDAL CurrentDal = (IShopSettingDAL)dalAssembly.CreateInstance(dalList.ShopSettingDALClass);
      return CurrentDal;
    }

    public ILogisticsDAL CreateLogisticsDAL()
    {
      return (ILogisticsDAL)dalAssembly.CreateInstance(dalList.LogisticsDALClass);
    }

    public IMarkDAL CreateMarkDAL()
    {
      return (IMarkDAL)dalAssembly.CreateInstance(dalList.MarkDALClass);
    }

    #endregion
  }
}
