namespace JSON.GTA.Update.Core
{
    /// <summary>
    /// How a downloaded file is applied; None is the default.
    /// </summary>
    public enum UpdateOperation
    {
        None,
        Extract,
        ExternalExtract,
        Execute,
        ExternalExecute,
        GACExcute,
        Open
    }
}
