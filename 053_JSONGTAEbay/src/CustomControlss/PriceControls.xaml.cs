/*
 * Loads its markup through InitializeComponent and adds no behaviour of its own.
 */
using JSON.GTA.ControlLibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// PriceControls.xaml 的交互逻辑
    /// </summary>
    public partial class PriceControls : UserControl
    {
        public PriceControls()
        {
            InitializeComponent();
        }
    }
}
