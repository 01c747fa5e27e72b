/*
 * Before a shop's images are watermarked, checks whether the shop's default watermark points at a
 * template. If it does not, offers to open the default-watermark dialog modally over the window
 * that holds the given element.
 */
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary.Watermark;
using JSON.GTA.Entity;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 加水印前的检查：店铺还没有默认水印模板时，提示并打开默认水印设置
    /// </summary>
    public static class WatermarkSetting
    {
        /// <summary>
        /// 图片标上“加水印”时调用：上传时用的是店铺的默认水印（WatermarkTemplateDefaultBLL），
        /// 没有设置就问用户是否现在设置（owner：窗口或窗口里的控件）
        /// </summary>
        public static void CheckIsSetting(OnlineShop shop, DependencyObject ownerElement = null)
        {
            if (shop == null)
                return;
            // The owner is the element itself if it is a Window, otherwise the window containing
            // it, or null.
            Window owner = ownerElement == null ? null : ownerElement as Window ?? Window.GetWindow(ownerElement);
            var settingDefault = WatermarkTemplateDefaultBLL.EnsureInstance(shop).SettingDefault;
            // A template id of 0 or less counts as unset, the same as a missing default.
            if (settingDefault != null && settingDefault.WatermarkTemplateId > 0)
                return;
            if (MessageBoxHelper.Confirm("当前店铺还没有设置默认水印，是否现在设置？", owner))
            {
                var window = new DefaultWatermarkSettingOld(shop);
                if (owner != null)
                    window.Owner = owner;
                window.ShowDialog();
            }
        }
    }
}
