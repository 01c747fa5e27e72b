namespace JSON.GTA.LoginCore
{
    /// <summary>
    /// 登录的错误消息（ErrorMessage.resx）
    /// </summary>
    internal class ErrorMessage
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.LoginCore.ErrorMessage", typeof(ErrorMessage).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 无效的授权码
        /// </summary>
        internal static string InvalidLicenseKey
        {
            get { return ResourceManager.GetString("InvalidLicenseKey", Culture); }
        }

        /// <summary>
        /// 授权码属于{1}，不能用于{0}
        /// </summary>
        internal static string InvalidLicenseKeyForShopFormat
        {
            get { return ResourceManager.GetString("InvalidLicenseKeyForShopFormat", Culture); }
        }

        /// <summary>
        /// 授权码不能为空
        /// </summary>
        internal static string LoginAuthorizedCodeNotEmptyErrorMessage
        {
            get { return ResourceManager.GetString("LoginAuthorizedCodeNotEmptyErrorMessage", Culture); }
        }

        /// <summary>
        /// 登录名不能为空
        /// </summary>
        internal static string LoginNameNotEmptyErrorMessage
        {
            get { return ResourceManager.GetString("LoginNameNotEmptyErrorMessage", Culture); }
        }

        /// <summary>
        /// 密码不能为空
        /// </summary>
        internal static string PasswordNotEmptyErrorMessage
        {
            get { return ResourceManager.GetString("PasswordNotEmptyErrorMessage", Culture); }
        }
    }
}
