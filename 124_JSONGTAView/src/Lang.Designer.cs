namespace JSON.GTA.View
{
    /// <summary>
    /// 主程序的提示文字（Lang.resx）
    /// </summary>
    public class Lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.View.Lang", typeof(Lang).Assembly);
                return resourceMan;
            }
        }

        public static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 已添加任务
        /// </summary>
        public static string AddTask
        {
            get { return ResourceManager.GetString("AddTask", Culture); }
        }

        /// <summary>
        /// 将清除店铺的授权信息，清除后需要重新授权。
        /// </summary>
        public static string ClearTokenInfo
        {
            get { return ResourceManager.GetString("ClearTokenInfo", Culture); }
        }

        /// <summary>
        /// 授权信息已清除。
        /// </summary>
        public static string ClearTokenSuccess
        {
            get { return ResourceManager.GetString("ClearTokenSuccess", Culture); }
        }

        /// <summary>
        /// 任务已完成
        /// </summary>
        public static string CompleteTask
        {
            get { return ResourceManager.GetString("CompleteTask", Culture); }
        }

        /// <summary>
        /// 复制成功。
        /// </summary>
        public static string CopySucceed
        {
            get { return ResourceManager.GetString("CopySucceed", Culture); }
        }

        /// <summary>
        /// 复制任务信息失败。
        /// </summary>
        public static string CopyTaskFailMessage
        {
            get { return ResourceManager.GetString("CopyTaskFailMessage", Culture); }
        }

        /// <summary>
        /// 任务信息已复制到剪贴板。
        /// </summary>
        public static string CopyTaskSucceedMessage
        {
            get { return ResourceManager.GetString("CopyTaskSucceedMessage", Culture); }
        }

        /// <summary>
        /// 正在加载数据（{0}/{1}），请稍候……
        /// </summary>
        public static string LoadingDataMessageing
        {
            get { return ResourceManager.GetString("LoadingDataMessageing", Culture); }
        }

        /// <summary>
        /// 登录失败。
        /// </summary>
        public static string LoginFailMessage
        {
            get { return ResourceManager.GetString("LoginFailMessage", Culture); }
        }

        /// <summary>
        /// 请先选择要操作的项。
        /// </summary>
        public static string NoSelectOption
        {
            get { return ResourceManager.GetString("NoSelectOption", Culture); }
        }

        /// <summary>
        /// 暂不支持导入。
        /// </summary>
        public static string NoSupportImport
        {
            get { return ResourceManager.GetString("NoSupportImport", Culture); }
        }

        /// <summary>
        /// 不能绑定“{0}”类型的用户。
        /// </summary>
        public static string NotCanBindUserFormat
        {
            get { return ResourceManager.GetString("NotCanBindUserFormat", Culture); }
        }

        /// <summary>
        /// 提示
        /// </summary>
        public static string Notify
        {
            get { return ResourceManager.GetString("Notify", Culture); }
        }

        /// <summary>
        /// 重新启动
        /// </summary>
        public static string Restart
        {
            get { return ResourceManager.GetString("Restart", Culture); }
        }

        /// <summary>
        /// 稍后重启
        /// </summary>
        public static string RestartLater
        {
            get { return ResourceManager.GetString("RestartLater", Culture); }
        }

        /// <summary>
        /// 立即重启
        /// </summary>
        public static string RestartNow
        {
            get { return ResourceManager.GetString("RestartNow", Culture); }
        }

        /// <summary>
        /// 选择产品 - {0}
        /// </summary>
        public static string SelectProductsTitleFormat
        {
            get { return ResourceManager.GetString("SelectProductsTitleFormat", Culture); }
        }

        /// <summary>
        /// 正在添加店铺，请稍候……
        /// </summary>
        public static string ShopAddingMessage
        {
            get { return ResourceManager.GetString("ShopAddingMessage", Culture); }
        }

        /// <summary>
        /// 保存系统设置失败：{0}
        /// </summary>
        public static string SystemSettingSaveFailFormat
        {
            get { return ResourceManager.GetString("SystemSettingSaveFailFormat", Culture); }
        }

        /// <summary>
        /// 系统设置已保存。
        /// </summary>
        public static string SystemSettingSaveSucceed
        {
            get { return ResourceManager.GetString("SystemSettingSaveSucceed", Culture); }
        }

        /// <summary>
        /// Wish
        /// </summary>
        public static string WishTitle
        {
            get { return ResourceManager.GetString("WishTitle", Culture); }
        }
    }
}
