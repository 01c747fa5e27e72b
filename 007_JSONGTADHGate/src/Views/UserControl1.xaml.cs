/*
 * ListBox view shown in the menu region by navigation; KeepAlive returning false lets Prism remove
 * it after navigation leaves it.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;

namespace JSON.GTA.DHGate.Views
{
    public partial class UserControl1 : ListBox,IRegionMemberLifetime
    {
        public UserControl1()
        {
            InitializeComponent();
        }

        public bool KeepAlive
        {
            get { return false; }
        }
    }


}
