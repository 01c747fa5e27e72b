/*
 * Shows a dialog with a caller-supplied message and a delivery configuration editor. The
 * constructor fills the text, switches to the mark-sham layout when asked, and then binds a view
 * model that loads the stored configuration for that mode. OK saves through the view model before
 * closing with true. The caller then reads the edited configuration with GetDeliverConfig, and
 * Cancel closes with false.
 */
using System.Windows;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// DeliveryConfirmYesNo.xaml 的交互逻辑
    /// </summary>
    public partial class DeliveryConfirmYesNo : BaseWindow
    {

        private DeliveryConfirmYesNoViewModels viewModels;
        public DeliveryConfirmYesNo(string text,bool isMarkSham=false)
        {
            InitializeComponent();
            this.text.Text = text;

            // In mark-sham mode, _texy is shown and the inventory controls and grpAuto are
            // collapsed; otherwise the XAML defaults stand.
            if (isMarkSham)
            {
                _texy.Visibility = Visibility.Visible;
                Inventory.Visibility = Visibility.Collapsed;
                inventoryStack.Visibility = Visibility.Collapsed;
                grpAuto.Visibility = Visibility.Collapsed;
            }
          

            // The view model is built after the visibility switch and gets the same flag, so it
            // loads from the matching setting key.
            base.DataContext = viewModels = new DeliveryConfirmYesNoViewModels(isMarkSham);
        }

        public Ali.Entity.DeliveryConfig GetDeliverConfig()
        {
            return viewModels.Data;
        }

        private void OutInventoryConfig_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        private void WindowCloseCallck(ThreadProxyCallbackResult e)
        {
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
        }

       

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Save catches and shows its own exceptions, so the dialog still closes with true even
            // when persisting fails.
            viewModels.Save();
            this.DialogResult = true;
        }

        private void Cand_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}
