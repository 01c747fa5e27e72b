/*
 * Two display kinds: Image = 0, the default, and Text = 1.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.ControlLibrary.Editor
{
    public enum ShowType
    {
        Image = 0,
        Text = 1,
    }
}
