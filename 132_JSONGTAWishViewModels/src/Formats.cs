namespace JSON.GTA.Wish.ViewModels
{
    /// <summary>
    /// The view models' message formats (internal: the module's pages read the logistics
    /// Formats under this name).
    /// </summary>
    internal static class Formats
    {
        /// <summary>
        /// 以下包裹更新失败：{0}
        /// </summary>
        public static string UpdatePackagesFail
        {
            get { return "以下包裹更新失败：{0}"; }
        }
    }
}
