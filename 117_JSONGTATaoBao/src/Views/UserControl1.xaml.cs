/*
 * ListBox view created for each shop by the navigation command and shown in the menu region.
 */
using System;
using Microsoft.Practices.Prism.Regions;


namespace JSON.GTA.TaoBao.Views
{
    public partial class UserControl1:global::System.Windows.Controls.ListBox,IRegionMemberLifetime
    {
        public UserControl1()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Returning false lets Prism remove this view from its region once it is deactivated.
        /// </summary>
        public bool KeepAlive
        {
            get { return false; }
        }
        private void Button_Click(object sender, global::System.Windows.RoutedEventArgs e)
        {
            throw new Exception();
        }
    }
}
