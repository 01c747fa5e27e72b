namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 资料库的制单员
    /// </summary>
    public class Accounts
    {
        /// <summary>
        /// 用于标识该办事员是否被选择,默认为false
        /// </summary>
        public bool IsSelected { set; get; }

        /// <summary>
        /// 办事员名称
        /// </summary>
        public string Name { set; get; }
    }
}
