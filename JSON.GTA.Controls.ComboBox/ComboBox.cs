namespace JSON.GTA.Controls
{
    /// <summary>
    /// The program's combo box; it looks and works as the plain one.
    /// </summary>
    public class ComboBox : System.Windows.Controls.ComboBox
    {
    }
}
