namespace JSON.GTA.Utilities
{
    /// <summary>
    /// WCF服务器类型
    /// </summary>
    public enum WcfServerType : byte
    {
        /// <summary>
        /// 全自动
        /// </summary>
        Auto = 0,
        /// <summary>
        /// 电信WCF
        /// </summary>
        ChinaTelecom = 1,
        /// <summary>
        /// 联通WCF
        /// </summary>
        ChinaUnicom = 2
    }
}
