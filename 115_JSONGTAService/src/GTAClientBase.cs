using System.ServiceModel;

namespace JSON.GTA.Service
{
    /// <summary>
    /// 程序 WCF 服务客户端的基类：终结点按契约从程序配置的 system.serviceModel/client 中取；
    /// 没有配置时建客户端即失败（InvalidOperationException）。
    /// </summary>
    public abstract class GTAClientBase<TChannel> : ClientBase<TChannel> where TChannel : class
    {
        protected GTAClientBase()
        {
        }
    }
}
