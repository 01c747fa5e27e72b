/*
 * A GroupBox subclass whose static constructor points the default style key at its own type, so
 * its look comes from a theme style keyed to CustomGroupBox.
 */
using System.Windows.Controls;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 自定义GroupBox
    /// </summary>
    public class CustomGroupBox : GroupBox
    {
        static CustomGroupBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomGroupBox), new FrameworkPropertyMetadata(typeof(CustomGroupBox)));
        }
        public CustomGroupBox()
        {
             
        }
    }
}
