/*
 * Immutable region entry: the constructor sets the id and name, and the private setters keep them
 * fixed afterwards.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 地区（User.db 的 Locations 表）。
    /// </summary>
    public class LocationInfo
    {
        public LocationInfo(int locationId, string locationName)
        {
            this.LocationId = locationId;
            this.LocationName = locationName;
        }

        public int LocationId { get; private set; }

        public string LocationName { get; private set; }
    }
}
