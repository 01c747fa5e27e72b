/*
 * Reads every row of the Locations table from the configured user database through SqliteHelper
 * and returns them as LocationInfo objects, or an empty list if the table has none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JSON.GTA.IDAL;
using JSON.GTA.Entity;
using System.Data.SQLite;

namespace JSON.GTA.DAL
{
    public class LocationsDAL
    {
        public IList<LocationInfo> GetAll()
        {
            IList<LocationInfo> locations = new List<LocationInfo>();
            // The using block closes the reader once all rows are read; the query's column order
            // must match the GetInt32(0) and GetString(1) calls.
            using (SQLiteDataReader reader = SqliteHelper.ExecuteReader(Connection.UserDBConnectionString,
                System.Data.CommandType.Text, "select LocationID,LocationName from Locations"))
            {
                while (reader.Read())
                {
                    LocationInfo location = new LocationInfo(reader.GetInt32(0), reader.GetString(1));
                    locations.Add(location);
                }
            }
            return locations;
        }
    }
}
