/*
 * Lists three ways to locate content: by XPath, by ID, or by regular expression.
 */
namespace JSON.GTA.CaptureData
{
    public enum MatchWay
    {
        XPath,
        ID,
        RegularExpress
    }
}
