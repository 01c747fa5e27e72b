/*
 * Selects how a configured field locates its value within a page.
 */
namespace JSON.GTA.DHGate.Plugins.CaptureData
{
    public enum MatchWay
    {
        XPath=0,
        ID=1,
        RegularExpress=2,
    }
}
