/*
 * Lists two scanning modes, 运单号 (0, the default) and 包裹号 (1).
 */
namespace JSON.GTA.Wish.ViewModels
{
    public enum ScanningType
    {
        运单号 = 0,
        包裹号 = 1
    }
}
