/*
 * Code-behind for a user control that only loads its XAML layout and contains no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// OrderContactNameInfo.xaml 的交互逻辑
    /// </summary>
    public partial class OrderContactNameInfo : UserControl
    {
        public OrderContactNameInfo()
        {
            InitializeComponent();
        }
    }
}
