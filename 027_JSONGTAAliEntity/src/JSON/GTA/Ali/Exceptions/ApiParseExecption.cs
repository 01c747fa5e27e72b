namespace JSON.GTA.Ali.Exceptions
{
    /// <summary>
    /// API解析异常
    /// </summary>
    public class ApiParseExecption:System.Exception
    {
        /// <summary>
        /// 实例化一个API解析异常
        /// </summary>
        /// <param name="name">引发异常的API名称</param>
        public ApiParseExecption(string name)
            : base(string.Format(Entity.RSEntity.ApiParseExecptionMessage, name))
        {
        }
    }
}
