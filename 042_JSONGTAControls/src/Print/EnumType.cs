/*
 * Enumerations for the three outcomes of a save prompt and for three measurement units.
 */
namespace JSON.GTA.Controls.Print
{
    public enum ConfirmSaveResult : int
    {
        Save = 0,
        SaveAs = 1,
        Cancel = 2
    }
    public enum Unit : int
    {
        Centimeter = 0,
        Pixel = 1,
        Ratio = 2
    }
}
