/*
 * Dialog window whose constructor creates an SMTSubmitFailureViewModels and sets it as the data
 * context. Bindings resolve against that instance, which the ViewModels field also keeps.
 */
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Caching;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 速卖通订单发货结果失败对话框
    /// </summary>
    public partial class SMTSubmitFailure : BaseWindow
    {
        SMTSubmitFailureViewModels ViewModels;
        public SMTSubmitFailure()
        {
            InitializeComponent();
            // The DataContext and the ViewModels field are set in one expression so both refer to
            // the same view model.
            this.DataContext = ViewModels = new SMTSubmitFailureViewModels();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            
        }
    }

    /// <summary>
    /// Has only a parameterless constructor, so bindings against it find no properties in the code
    /// shown.
    /// </summary>
    public class SMTSubmitFailureViewModels
    {
        public SMTSubmitFailureViewModels()
        {
            
        }
    }
}
