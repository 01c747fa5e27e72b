namespace JSON.GTA.Logistics
{
    /// <summary>
    /// Emmis标签尺寸
    /// </summary>
    public enum EmmisLabelType
    {
        A4,
    }
}
