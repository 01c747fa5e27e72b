/*
 * Exposes one shared logger as a public static field, created when the class is first used.
 */
namespace JSON.GTA.BLL
{
    /// <summary>
    /// 接口调用（上传、发货）的日志
    /// </summary>
    public static class ApiHelper
    {
        public static ILog Logger = LogProvider.GetCurrentClassLogger();
    }
}
