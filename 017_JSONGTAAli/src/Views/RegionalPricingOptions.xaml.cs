/*
 * Dialog whose buttons each carry an integer in Tag. The clicked button's Tag is parsed into index
 * and the dialog closes with DialogResult true; closing it any other way leaves index at its
 * default of 0.
 */
using JSON.GTA.ControlLibrary;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// RegionalPricingOptions.xaml 的交互逻辑
    /// </summary>
    public partial class RegionalPricingOptions : BaseWindow
    {
        public RegionalPricingOptions()
        {
            InitializeComponent();
        }
        public int index { get; set; }
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            index = int.Parse((sender as Button).Tag.ToString());
            this.DialogResult = true;
        }
    }
}
