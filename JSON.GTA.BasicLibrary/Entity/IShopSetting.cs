/*
 * Shop settings kept as text; OnlineShop.Setting keeps whatever DeSerialization returns, not the
 * receiver.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 店铺设置，以文本保存在店铺记录上（SettingString）。
    /// </summary>
    public interface IShopSetting
    {
        string Serialization();

        IShopSetting DeSerialization(string settingstring);
    }
}
