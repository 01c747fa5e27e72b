/*
 * Runs one extra logistics operation, chosen by the event value passed in.
 */
namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流组件的其他操作(试算运费、充值、联系我们……)
    /// </summary>
    public interface ILogistics3
    {
        void ExecOtherOperate(LogisticsOperateEvents operateEvent);
    }
}
