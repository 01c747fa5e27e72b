/*
 * Lazily creates one shared LocationsBLL whose private constructor loads all locations from
 * LocationsDAL once into LocationInfos.
 */
using System.Collections.Generic;
using JSON.GTA.DAL;
using JSON.GTA.Entity;


namespace JSON.GTA.BLL
{
    /// <summary>
    /// 地点BLL
    /// </summary>
    public class LocationsBLL
    {
        LocationsDAL locationDAL;
        private static LocationsBLL instance;
        public IList<LocationInfo> LocationInfos;

        private LocationsBLL()
        {
            locationDAL = new LocationsDAL();
            LocationInfos = locationDAL.GetAll();
        }

        /// <summary>
        /// Later calls return the same instance and its list from the first load; the store is not
        /// read again.
        /// </summary>
        public static LocationsBLL EnsureInstance()
        {
            if (instance == null)
            {
                instance = new LocationsBLL();
            }
            return instance;
        }
    }
}
