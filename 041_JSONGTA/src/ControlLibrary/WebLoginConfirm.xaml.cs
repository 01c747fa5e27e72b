/*
 * Confirms a shop login by having a browser plugin page connect over CaptureWebSocket and then
 * sending it the shop tag, the login address and a target address. The constructor restores the
 * saved checkbox state and picks a plugin page for the shop type, adding the socket port as a
 * query parameter. Clicking open launches a browser when no connection exists, then hands Request
 * to ThreadProxy.Execute. Request waits for the connection before sending, and the callback closes
 * the dialog with a true result.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// Interaction logic for WebLoginConfirm.xaml
    /// </summary>
    public partial class WebLoginConfirm : BaseWindow
    {

        #region

        public WebLoginConfirm(string uriString, ShopType shop)
        {
            InitializeComponent();
            // The setting is stored as the checkbox's text form, so only the string "True" checks
            // the box.
            if (SettingBLL.CreateInstance().GetSetting(SettingKeys.IsForecast) == "True")
            {
                IsForecast.IsChecked = true;
            }
            ShopTypes = shop;
            UriString = uriString;
            // Shop types without a case below leave Url unset.
            string param = string.Format("?port={0}", CaptureWebSocket.Port);
            switch (shop)
            {
                case ShopType.Shopee:
                    Url = "http://www.pluginsite.example/plugin/" + param;
                    break;
                case ShopType.TaoBao:
                    Url = "http://www.pluginsite.example/plugin/TaoBao2.html" + param;
                    break;
                case ShopType.CNAlibaba:
                    Url = "http://www.pluginsite.example/plugin/1688.html" + param;
                    break;
                case ShopType.Wish:
                    Url = "http://www.pluginsite.example/plugin/WishIndex.html" + param;
                    break;
            }
        }

        string Url { get; set; }

        string UriString { get; set; }

        private ShopType ShopTypes;

        #endregion
        #region  

        private void OpenSmtUri_Click(object sender, RoutedEventArgs e)
        {
            if (!CaptureWebSocket.IsConnect())
            {
                try
                {
                    // When the box is unchecked, the throw jumps to the catch, which opens the URL
                    // with the default opener. When it is checked, a particular browser executable
                    // is started, and any failure to start it also falls back to the catch.
                    if (IsForecast.IsChecked != true)
                    {
                        throw new Exception();
                    }
                    Process.Start("360chrome.exe", Url);
                }
                catch
                {
                    WebUtility.OpenUrl(new Uri(Url));
                }
            }
            ThreadProxy.Execute(Request, callback);
        }

        void callback(ThreadProxyCallbackResult obj)
        {
            DialogResult = true;
        }

        /// <summary>
        /// Loops until CaptureWebSocket reports a connection, then builds and sends the request.
        /// </summary>
        public void Request()
        {
            do
            {

            } while (!CaptureWebSocket.IsConnect());

            string ObtainUrl = "https://star.aliexpress.com/myprofile/profileOwner.htm";
            if (UriString.Contains("return_url"))
            {
                // The greedy pattern captures from after "return_url=" up to the last "?" in the
                // string, so "a?return_url=x/y?z" gives "x/y". With no "?" after return_url,
                // nothing matches and the default address stays.
                foreach (Match itemIn in System.Text.RegularExpressions.Regex.Matches(UriString, @"return_url=([\s\S]+)\?"))
                {
                    ObtainUrl = itemIn.Groups[1].ToString().Trim();
                }
            }
            // The JSON carries the shop type's display name as tag, the passed URI as current and
            // the chosen address as index.
            CaptureWebSocket.WebSocketRequest(Newtonsoft.Json.JsonConvert.SerializeObject(new { tag = ShopTypes.GetDisplayName(), current = UriString, index = ObtainUrl }));
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        #endregion

        private void IsForecast_Click(object sender, RoutedEventArgs e)
        {
            // Saves "True" or "False", or an empty string when the box is indeterminate; the
            // constructor then leaves it unchecked.
            SettingBLL.CreateInstance().SaveSetting(SettingKeys.IsForecast, IsForecast.IsChecked.ToString());
        }
    }
}
