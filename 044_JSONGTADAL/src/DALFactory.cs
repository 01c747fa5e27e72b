/*
 * Hands out data-access objects through one shared factory instance. Callers obtain the instance
 * with EnsureInstance, and each Create method then returns a fresh object behind its interface, so
 * no DAL object is shared between calls.
 */
using JSON.GTA.DAL.IDAL;
using JSON.GTA.DAL;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL
{
    /// <summary>
    /// DAL工厂
    /// </summary>
   public class DALFactory
    {
        private static DALFactory instance;

        private DALFactory()
        {
        }

        public static DALFactory EnsureInstance()
        {
            // The instance is created on the first call and reused on every later call.
            if (instance == null)
                instance = new DALFactory();
            return instance;
        }

        /// <summary>
        /// Every call builds a new object, so nothing carries over from an earlier call.
        /// </summary>
        public IAddresserDAL CreateAddresserDAL()
        {
            return new AddresserDAL();
        }

 
        public ICountryCodeDAL CreateCountryCodeDAL()
        {
            return new CountryCodeDAL();
        }

        public IMarkDAL CreateMarkDAL()
        {
            return new MarkDAL();
        }

        public IAccountDAL CreateAccountDAL()
        {
            return new AccountDAL();
        }

        public IDistributorDAL CreateDistributorDAL()
        {
            return new DistributorDAL();
        }

        public ICaiNiaoDAL CreateCaiNiaoDAL()
        {
            return new CaiNiaoDAL();
        }

        public ICommonPropertyDAL CreateCommonPropertyDAL()
        {
            return new CommonPropertyDAL();
        }

        public IVideoDAL CreateVideoDAL()
        {
            return new VideoDAL();
        }
    }
}
