using JSON.GTA.ControlLibrary;
using System.Windows;

namespace JSON.GTA.Logistics.Qy6
{
    /// <summary>
    /// 送件和揽件公用的发件人/收件人信息
    /// </summary>
    public partial class AddressInfo : BaseWindow
    {
        readonly SendAddressInfo _address;
        /// <summary>
        /// Private: callers go through the static ShowDialog, which handles thread marshalling.
        /// </summary>
        AddressInfo(SendAddressInfo address, string title)
        {
            InitializeComponent();
            Title = title;
            // Bindings in the grid edit the caller's object directly.
            mainGrid.DataContext = _address = address;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Saving is allowed only when Error is null or whitespace; otherwise the message is
            // shown and the dialog stays open.
            string error = _address.Error;
            if (string.IsNullOrWhiteSpace(error))
                DialogResult = true;
            else
                MessageBoxHelper.ShowMessage(error);
        }
        private void CancelSavePickup_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public static bool? ShowDialog(SendAddressInfo address, Window owner, string title)
        {
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                return new AddressInfo(address, title)
                {
                    Owner = owner
                }.ShowDialog();
            }
            else
            {
                // Off the UI thread, re-enter this method through the application dispatcher so
                // the window is created and shown on the UI thread; Invoke blocks until the dialog
                // closes and returns its result.
                return Application.Current.Dispatcher.Invoke(new System.Func<SendAddressInfo, Window, string, bool?>(ShowDialog), address, owner, title) as bool?;
            }
        }
    }
}
