namespace JSON.GTA.Install.Core
{
    /// <summary>
    /// Distinguishes a full program package from a plugin package; Programe is the default value,
    /// zero.
    /// </summary>
    public enum PackageType
    {
        Programe,
        Plugin
    }
}
