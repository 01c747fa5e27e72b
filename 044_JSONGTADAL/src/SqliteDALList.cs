/*
 * Maps each data-access role that IDALList declares to a fixed, namespace-qualified class name,
 * returned as a plain string.
 */
using JSON.GTA.IDAL;

namespace JSON.GTA.DAL
{
    public class SqliteDALList:IDALList
    {
        #region IDALList 成员

        public string AddresserDALClass
        {
            get { return "JSON.GTA.DAL.AddresserDAL"; }
        }

        public string CountryCodeDALClass
        {
            get { return "JSON.GTA.DAL.CountryCodeDAL"; }
        }

        /// <summary>
        /// This name and ShopClass lack the DAL suffix the others use; each string must match its
        /// class's full name exactly, since nothing here checks it against a real type.
        /// </summary>
        public string UserClass
        {
            get { return "JSON.GTA.DAL.User"; }
        }

        public string ShopClass
        {
            get { return "JSON.GTA.DAL.Shop"; }
        }

        public string ShopSettingDALClass
        {
            get { return "JSON.GTA.DAL.ShopSettingDAL"; }
        }

        public string LogisticsDALClass
        {
            get { return "JSON.GTA.DAL.LogisticsDAL"; }
        }

        public string MarkDALClass
        {
            get { return "JSON.GTA.DAL.MarkDAL"; }
        }
        #endregion
    }
}
