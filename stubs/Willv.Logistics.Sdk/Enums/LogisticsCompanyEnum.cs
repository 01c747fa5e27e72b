// Stand-in for the Willv logistics SDK (outside code that no registry serves): only the members
// that the program calls. LogisticsConfig appends these carriers to the third-party logistics menu.
using System.ComponentModel;

namespace Willv.Logistics.Sdk.Enums
{
    /// <summary>
    /// SDK内置的物流公司，Description为显示名
    /// </summary>
    public enum LogisticsCompanyEnum
    {
        [Description("Unknown")]
        Unknown = 0,

        [Description("Anjun Post")]
        AnjunPost,

        [Description("Bangkok Post")]
        BangkokPost,

        [Description("Belpost")]
        BelpostSaSU,

        [Description("BoxC")]
        Boxc,

        [Description("By Air")]
        ByAIR,

        [Description("CNE ims Fast")]
        CNEimsFast,

        [Description("China Post Parcel Tracked")]
        CNPostParcelTracked,

        [Description("China Post Parcel Tracked Small")]
        CNPostParcelTrackedSmall,

        [Description("DPD")]
        DPD,

        [Description("DPD Norway")]
        DPDNorwayGrouptage,

        [Description("ESTLINE")]
        ESTLINE,

        [Description("GB")]
        GB,

        [Description("Hong Kong Post")]
        Hong_Kong_Post,

        [Description("Latvijas Pasts")]
        LATVIJAPOSTA,
    }
}
