/*
 * Code-behind that only loads the control's XAML layout and has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Interaction logic for ShowTranslateShop.xaml
    /// </summary>
    public partial class ShowTranslateShop : UserControl
    {
        public ShowTranslateShop()
        {
            InitializeComponent();
        }
    }
}
