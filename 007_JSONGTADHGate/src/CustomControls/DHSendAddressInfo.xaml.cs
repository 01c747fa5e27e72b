/*
 * A dialog window for editing a sender address, stored as JSON in a per-shop "Address" folder. The
 * window title picks the file: a title containing the Chinese-language keyword uses
 * SendAdressCn.txt, and one containing the English-language keyword uses SendAdressEn.txt. The
 * static ShowDialog must store the shop in the static _currentShop before constructing the window,
 * because the addressUrl field initializer reads it. The constructor loads the address and binds
 * it as DataContext, and Save writes it back.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.DHGate.CustomControls
{
    /// <summary>
    /// DHSendAddressInfo.xaml 的交互逻辑
    /// </summary>
    public partial class DHSendAddressInfo : BaseWindow
    {
        DHAddressInfo _address;

        private static OnlineShop _currentShop;

        /// <summary>
        /// Field initializers run before the constructor body, so _currentShop must already be set;
        /// a null shop here makes construction throw.
        /// </summary>
        string addressUrl = Path.Combine(_currentShop.GetShopDBPath(false), "Address");

        private DHSendAddressInfo(string title)
        {
            InitializeComponent();

            this.Title = title;
            ReadAddress();
            this.DataContext = _address;
        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            this.SaveAddress();
        }

        private void CancelSavePickup_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void SaveAddress()
        {
            string fileName = string.Empty;
            // A title matching neither keyword leaves fileName empty, and the save is silently
            // skipped.
            if (Title.Contains("中文"))
            {
                fileName = "SendAdressCn.txt";
            }
            else if (Title.Contains("英文"))
            {
                fileName = "SendAdressEn.txt";
            }

            if (!string.IsNullOrWhiteSpace(fileName))
            {
                string fileUrl = Path.Combine(addressUrl, fileName);
                try
                {
                    if (!Directory.Exists(addressUrl))
                    {
                        Directory.CreateDirectory(addressUrl);
                    }
                    // _address is null only when no file name was chosen or loading threw, in
                    // which case nothing is written and the window stays open.
                    if (_address != null)
                    {
                        File.WriteAllText(fileUrl, JsonConvert.SerializeObject(_address));
                        // The window closes before the success message appears, so the message
                        // shows over the owner.
                        this.Close();
                        MessageBoxHelper.ShowMessage(Title + "地址保存成功!");
                    }
                }
                catch (Exception)
                {
                    MessageBoxHelper.ShowMessage("地址保存失败!");
                }
            }

        }

        private void ReadAddress()
        {
            try
            {
                string fileName = string.Empty;
                if (Title.Contains("中文"))
                {
                    fileName = "SendAdressCn.txt";
                }
                else if (Title.Contains("英文"))
                {
                    fileName = "SendAdressEn.txt";
                }

                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    string fileUrl = Path.Combine(addressUrl, fileName);
                    if (File.Exists(fileUrl))
                    {
                        // A file whose JSON deserializes to null falls through to a fresh empty
                        // address below.
                        _address = JsonConvert.DeserializeObject<DHAddressInfo>(File.ReadAllText(fileUrl));
                    }
                    if (_address == null)
                    {
                        _address = new DHAddressInfo();
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        public static bool? ShowDialog(OnlineShop currentShop, Window owner,string title)
        {
            // Off the UI thread, the method calls itself through the dispatcher so the window is
            // always built and shown on the UI thread, and the dialog result is passed back from
            // Invoke.
            if (Application.Current.IsUIThread())
            {
                _currentShop = currentShop;
                return new DHSendAddressInfo(title) { Owner = owner }.ShowDialog();
            }
            else
            {
                return Application.Current.Dispatcher.Invoke(new Func<OnlineShop, Window,string, bool?>(DHSendAddressInfo.ShowDialog), currentShop, owner,title) as bool?;
            }
        }


    }
}
