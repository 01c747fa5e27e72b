/*
 * Settings object that turns itself into a string with Utilities.GenericSerializer and reads one
 * back; DeSerialization ignores the instance it is called on and returns a new default ShopSetting
 * when the serializer gives null.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ebay.Entity
{
    using System = global::System;


    [global::System.SerializableAttribute()]

    public class ShopSetting : JSON.GTA.Entity.IShopSetting
    {

        public string Serialization()
        {
            return Utilities.GenericSerializer.Serialize(this);
        }

        public JSON.GTA.Entity.IShopSetting DeSerialization(string settingstring)
        {
            // Any exception is caught and also yields a new default instance, so callers cannot
            // tell bad input from an empty setting.
            try
            {
                var result = Utilities.GenericSerializer.Deserialize<ShopSetting>(settingstring);
                if (result == null)
                    return new ShopSetting();
                else
                    return result;
            }
            catch
            {
                return new ShopSetting();
            }
        }

    }

}

#pragma warning restore 1591
