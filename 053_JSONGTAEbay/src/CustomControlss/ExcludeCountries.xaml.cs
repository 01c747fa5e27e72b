/*
 * Code-behind that forwards the inner selector's SelectionChanged to the MySelectionChanged
 * delegate when one is set. It passes the inner control as sender along with the original event
 * args.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// ExcludeCountries.xaml 的交互逻辑
    /// </summary>
    public partial class ExcludeCountries : UserControl
    {
        public ExcludeCountries()
        {
            InitializeComponent();
        }

        public EventHandler<SelectionChangedEventArgs> MySelectionChanged { get; set; }

        private void Exclude_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.MySelectionChanged != null)
            {
                this.MySelectionChanged(sender, e);
            }
        }
    }
}
