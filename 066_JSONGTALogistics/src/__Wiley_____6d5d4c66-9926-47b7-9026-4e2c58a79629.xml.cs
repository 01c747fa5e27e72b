/*
 * Numbers the logistics operations 0 to 13 by position, then adds alias names that reuse an
 * existing operation's value.
 */
using System.Xml.Serialization;

namespace JSON.GTA.Logistics
{
    public enum LogisticsOperateEvents
    {
        None,
        Submit,
        SubmitOther,
        Query,
        Print,
        QueryFreight,
        QueryList,
        Payment,
        AboutUs,
        PersonalInfo,
        SubmitLading,
        PrintLading,
        GetLabels,
        CreateOnlineTrack,

        // 各平台订单界面对同一操作使用的名称
        Nothing = None,
        /// <summary>
        /// These aliases share Submit's value 1, so a switch cannot list Submit and CreateOrders as
        /// separate cases, and ToString on 1 may return any of these names.
        /// </summary>
        CreateOrders = Submit,
        CreateOrderByLogisticsInfo = Submit,
        SubmitLogistics = Submit,
        GetLogisticsInfo = Query,
        SyncLogisticsResource = Query,
        GetPrintLabels = Print,
        PrintLabels = Print,
        GetLablesEntity = Print,
        GetLablesHaveSendStatus = Print,
        GetPrintLabels2 = GetLabels,
        DownloadLabels = GetLabels,
        GetLablesHaveSendStatus44 = GetLabels,
    }
}
