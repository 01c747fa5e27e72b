/*
 * Holds app-wide Wish settings as one lazily loaded instance: Current reads it from an XML
 * settings file on first access and falls back to a new default object when reading throws or
 * returns null, and Save writes the instance back to that same file.
 */
using System;

namespace JSON.GTA.Wish.BLL
{
    [Serializable]
    public class WishSetting
    {
        public const string Key = "WishSetting";

        private static WishSetting _current;
        public static WishSetting Current
        {
            get
            {

                if (_current == null)
                {
                    try
                    {
                        // Any exception here is swallowed; the null check below then supplies a
                        // default instance.
                        _current = JSON.GTA.Utilities.SerializeHelper.Deserialize<WishSetting>(AppUtility.GetSettingFileName(Key), JSON.GTA.Utilities.SerializeType.Xml);
                    }
                    catch { }
                    if (_current == null)
                    {
                        _current = new WishSetting();
                    }
                }
                return WishSetting._current;
            }
        }

        private WishSetting()
        {
            // Default value for a freshly created instance, used when no settings file loads.
            AllShopForOrder = true;
        }

        public void Save()
        {
            JSON.GTA.Utilities.SerializeHelper.Serialize<WishSetting>(this, AppUtility.GetSettingFileName(Key), JSON.GTA.Utilities.SerializeType.Xml);
        }

        public bool AllShopForOrder { get; set; }

        /// <summary>
        /// 关联的速卖通店铺（产品图片放在它的图片银行），0 为未关联
        /// </summary>
        public int ImgShopId { get; set; }

        /// <summary>
        /// 图片银行中存放图片的分组
        /// </summary>
        public string ImgGroupName { get; set; }
    }
}
