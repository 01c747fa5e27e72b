/*
 * Shows a modal dialog that edits a SendAddressInfo bound to the main grid and reports whether the
 * user saved or cancelled. The constructor is private, so callers go through the static
 * ShowDialog, which makes sure the window is built on the UI thread.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using System;
using System.Windows;

namespace JSON.GTA.Logistics.WishMail
{
    /// <summary>
    /// AddressInfo.xaml 的交互逻辑
    /// </summary>
    public partial class AddressInfo : BaseWindow
    {
        private AddressInfo(SendAddressInfo address, string title)
        {
            InitializeComponent();
            this.Title = title;
            // A null address is replaced by an empty one so the grid still has a data context.
            if (address == null)
            {
                address = new SendAddressInfo { };
            }
            mainGrid.DataContext = address;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window shown modally closes it and makes ShowDialog return
            // this value; cancel returns false.
            DialogResult = true;
        }

        private void CancelSavePickup_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 显示对话框
        /// </summary>
        /// <param name="address"></param>
        /// <param name="owner"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public static Nullable<Boolean> ShowDialog(SendAddressInfo address, Window owner, string title)
        {
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                var window = new AddressInfo(address, title)
                {
                    Owner = owner
                };
                return window.ShowDialog();
            }
            else
            {
                // Off the UI thread, ShowDialog is called again through the dispatcher, which
                // takes the first branch, and the result is handed back.
                return Application.Current.Dispatcher.Invoke(new Func<SendAddressInfo, Window, string, Nullable<Boolean>>(ShowDialog), address, owner, title) as Nullable<Boolean>;
            }
        }

        private void TextBox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {

        }
    }
}
