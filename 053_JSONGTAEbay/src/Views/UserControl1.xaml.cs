/*
 * A ListBox view for a Prism region that, through IRegionMemberLifetime, asks the region to drop
 * it when it is deactivated instead of keeping it alive.
 */
using System.Windows.Controls;
using Microsoft.Practices.Prism.Regions;

namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : ListBox, IRegionMemberLifetime
    {
        public UserControl1()
        {
            this.InitializeComponent();
        }

        public bool KeepAlive
        {
            get
            {
                // Returning false lets Prism remove this view from its region on deactivation.
                return false;
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            throw new System.Exception();
        }
    }
}
