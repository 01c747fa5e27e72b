namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Opens the caller's infringement-handling settings from BannedWordManager's 设置 button
    /// (017 passes a lambda that shows its TortActionSetting window for the same shop).
    /// </summary>
    public delegate void TortActionSetting();
}
