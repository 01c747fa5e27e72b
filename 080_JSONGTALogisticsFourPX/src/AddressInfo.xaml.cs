/*
 * Shows a modal window for editing a SendAddressInfo bound to mainGrid. Save closes it with true
 * only when the object's Error text is blank, and cancel closes it with false. The constructor is
 * private, so callers go through the static ShowDialog, which moves to the UI thread first when
 * needed.
 */
using System;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.FourPX
{
    /// <summary>
    /// AddressInfo.xaml 的交互逻辑
    /// </summary>
    public partial class AddressInfo : BaseWindow
    {

        private readonly SendAddressInfo _address;

        private AddressInfo(SendAddressInfo address, string title)
        {
            InitializeComponent();

            this.Title = title;
            // The window works on the caller's own instance, and Save_Click reads Error from that
            // same object.
            mainGrid.DataContext = this._address = address;
        }

        private void Save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string error = _address.Error;
            if (string.IsNullOrWhiteSpace(error))
            {
                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(error);
            }
        }

        private void CancelSavePickup_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }


        public static bool? ShowDialog(SendAddressInfo address, System.Windows.Window owner, string title)
        {
            if (JSON.GTA.ApplicationExt.IsUIThread(System.Windows.Application.Current))
            {
                return new AddressInfo(address, title) { Owner = owner }.ShowDialog();
            }

            // Calls this method again through the dispatcher so the window is built on the UI
            // thread; Invoke returns object, hence the cast back to bool?.
            return System.Windows.Application.Current.Dispatcher.Invoke(new Func<SendAddressInfo, System.Windows.Window, string, bool?>(ShowDialog), address, owner, title) as bool?;
        }
    }
}
