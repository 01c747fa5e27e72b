using System;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 保存水印设置事件参数
    /// </summary>
    public class SavingWatermarkSettingEventargs : EventArgs
    {
        /// <summary>
        /// 初始化保存水印设置事件参数
        /// </summary>
        /// <param name="setting">水印设置</param>
        /// <param name="saveFile">保存文件</param>
        public SavingWatermarkSettingEventargs(WatermarkSetting setting, string saveFile)
        {
            WatermarkSetting = setting;
            SaveFile = saveFile;
        }

        /// <summary>
        /// 获取或设置水印设置
        /// </summary>
        public WatermarkSetting WatermarkSetting
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置保存文件
        /// </summary>
        public string SaveFile
        {
            get;
            set;
        }
    }
}
