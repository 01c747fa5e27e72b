/*
 * Actions applied to a downloaded file, parsed by name from feed attributes; K through T share the
 * values of Extract through Open.
 */
namespace JSON.GTA.Update.Core
{
    public enum UpdateOperation
    {
        None,
        Extract,
        ExternalExtract,
        Execute,
        ExternalExecute,
        GACExcute,
        Open,
        // 安装程序（063）用的名称
        K = Extract,
        P = ExternalExtract,
        Q = Execute,
        R = ExternalExecute,
        S = GACExcute,
        T = Open
    }
}
