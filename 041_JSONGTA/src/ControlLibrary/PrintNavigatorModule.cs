namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 打印模版的种类（PrintTemplateView 的 type：模版所在的子目录）
    /// </summary>
    public static class PrintNavigatorModule
    {
        /// <summary>
        /// 订单模版
        /// </summary>
        public const string Orders = "Orders";
    }
}
