using System.Windows.Controls;

namespace JSON.GTA.Controls
{
    /// <summary>
    /// A strip that shows its content, such as a notice, in one line.
    /// </summary>
    public class Marquee : ContentControl
    {
    }
}
