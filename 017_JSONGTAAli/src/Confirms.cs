namespace JSON.GTA.Ali
{
    /// <summary>
    /// The module's confirmation texts: the control library's Confirms, plus this module's own
    /// (from lang.resx). Files in JSON.GTA.Ali.* reading Confirms.X keep the library's texts.
    /// </summary>
    public class Confirms : JSON.GTA.ControlLibrary.Confirms
    {
        public static string MoveToSelectItemsFormat
        {
            get { return lang.ResourceManager.GetString("MoveToSelectItemsFormat", lang.Culture); }
        }
    }
}
