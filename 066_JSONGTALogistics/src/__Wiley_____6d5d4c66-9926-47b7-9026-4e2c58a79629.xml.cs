using System.Xml.Serialization;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// Values are implicit, starting at zero with None, so inserting or reordering members
    /// renumbers every later action.
    /// </summary>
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
    }
}
