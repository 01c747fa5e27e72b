/*
 * Code-behind for a user control that only loads its XAML layout in the constructor and adds no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.CustomControlss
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
