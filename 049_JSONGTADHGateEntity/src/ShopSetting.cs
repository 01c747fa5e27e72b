/*
 * Turns shop settings into a string and back. Deserializing never returns null, because a null
 * result or any exception produces a fresh default ShopSetting.
 */
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.DHGate.Entity
{
    [System.Serializable]
    public class ShopSetting:IShopSetting
    {
        public  string Serialization()
        {
            return GenericSerializer.Serialize(this);
        }
        /// <summary>
        /// This does not change the current instance; it returns a separate object.
        /// </summary>
        public IShopSetting DeSerialization(string settingstring)
        {
            try
            {
                ShopSetting setting = GenericSerializer.Deserialize<ShopSetting>(settingstring);
                return setting==null?new ShopSetting():setting;
            }
            catch
            {
                return new ShopSetting();
            }
        }
    }
}
