/*
 * Code-behind that passes the inner check box's Click to the MyClick delegate, if one is assigned,
 * with the check box as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// EbayCheckBox.xaml 的交互逻辑
    /// </summary>
    public partial class EbayCheckBox : UserControl
    {
        public EbayCheckBox()
        {
            InitializeComponent();
        }

        public EventHandler<RoutedEventArgs> MyClick { get; set; }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (this.MyClick != null)
            {
                this.MyClick(sender, e);
            }
        }
    }
}
