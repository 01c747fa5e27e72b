/*
 * Builds an SF label request for a set of packages and opens the label link the service returns.
 * Build_Click assembles the request URL, including the RefNo checkbox choice, and then hands
 * GetPrintLabel and GetLableCallback to ThreadProxy.Execute while the view model's IsWaiting flag
 * is on. GetPrintLabel downloads a JSON reply; on success it opens the label URL, and otherwise it
 * shows the reply's exception text. The callback clears IsWaiting and then either shows an error
 * or closes the window.
 */
#pragma warning disable 1591

namespace JSON.GTA.Logistics.SFExpress
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using JSON.GTA.API.Contract;
    using JSON.GTA.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Utilities;
    using JSON.GTA.Entity;
    using JSON.GTA.Logistics.SFExpress;
    using JSON.GTA.Logistics.SFExpress.Service;
    using Newtonsoft.Json.Linq;


    /// <summary>
    /// lable
    /// </summary>
    public partial class PrintLabels : BaseWindow
    {
        IEnumerable<LogisticsPackage> Corpbillids;
        ViewModel vm;

        public PrintLabels(IEnumerable<LogisticsPackage> corpbillids)
        {
            Corpbillids = corpbillids;
            this.InitializeComponent();
            this.DataContext = vm = new ViewModel();
        }

        private void Build_Click(object sender, RoutedEventArgs e)
        {
            vm.IsWaiting = true;
            // GetUrls runs here, before Execute is called, so reading RefNo.IsChecked happens on
            // the thread that handles the click.
            ThreadProxy.Execute<string, bool>(GetPrintLabel, GetUrls(Corpbillids), GetLableCallback, null);

        }

        private void GetLableCallback(ThreadProxyCallbackResult obj)
        {
            vm.IsWaiting = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                return;
            }
            this.Close();
        }

        /// <summary>
        /// Expects a JSON object with a boolean success field. When it is true, the url field is
        /// opened only if it parses as an absolute http or https URI. When it is false, the
        /// exception text is shown.
        /// </summary>
        public bool GetPrintLabel(string Url)
        {
            using (WebClient wc = new WebClient())
            {
                string jsonResult = string.Empty;
                try
                {
                    jsonResult = Encoding.UTF8.GetString(wc.DownloadData(Url));
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.Confirm(ex.Message);
                }

                JObject result = JObject.Parse(jsonResult);

                if (result["success"].Value<bool>())
                {
                    string labelUrl = result["url"].Value<string>();
                    Uri labelUri;
                    if (Uri.TryCreate(labelUrl, UriKind.Absolute, out labelUri)
                        && (labelUri.Scheme == Uri.UriSchemeHttp || labelUri.Scheme == Uri.UriSchemeHttps))
                    {
                        ProcessHelper.OpenUri(labelUrl);
                    }
                    return false;
                }
                else
                {
                    MessageBoxHelper.Confirm(result["exception"].Value<string>());
                    return false;
                }
            }
        }

        /// <summary>
        /// Credentials come from the saved SF settings, and GetUrl uses their first two lines to
        /// sign the request.
        /// </summary>
        private string GetUrls(IEnumerable<LogisticsPackage> Lists)
        {
            string jianhuodan = "false";
            string[] strs = LogisticsClientHelper.Read(LogisticsCompany.SF);
            List<string> orderTrackingNumber = new List<string>();
            List<string> orderid = new List<string>();

            foreach (var package in Lists)
            {
                Regex reg = new Regex(@"^SF[\d]+$");
                // A PostAccountId such as "SF1234" matches the pattern and is sent as the mail
                // number, while a null or differently shaped value falls back to TrackingNumber.
                // For two such packages, the joined result is "SF1234,SF5678".
                if (package.PostAccountId != null && reg.IsMatch(package.PostAccountId))
                {
                    orderTrackingNumber.Add(package.PostAccountId);
                }
                else
                {
                    orderTrackingNumber.Add(package.TrackingNumber);
                }
                // Blank package codes are skipped, so the orderid list can be shorter than the
                // mail number list and the two do not line up by position.
                if (!string.IsNullOrWhiteSpace(package.PackageCode))
                {
                    orderid.Add(package.PackageCode);
                }

            }
            if (RefNo.IsChecked == true)
            {
                jianhuodan = "true";
            }

            return GetUrl(string.Join(",", orderTrackingNumber.ToArray()), string.Join(",", orderid.ToArray()), strs, jianhuodan);
        }

        private string GetUrl(string mailno, string orderid, string[] strs, string agresst)
        {
            StringBuilder sb = new StringBuilder();
            // The signature input is the trimmed customer code followed directly by the trimmed
            // account key, with no separator.
            sb.Append(strs[0].Trim()).Append(strs[1].Trim());

            string Onepdf = "true";

            // The checkword is the Base64 MD5 digest of that UTF-8 text. It is URL-encoded below
            // because Base64 can contain +, / and =, while the other query values are inserted as
            // they are.
            string checkword = Convert.ToBase64String(new MD5CryptoServiceProvider().ComputeHash(Encoding.UTF8.GetBytes(sb.ToString())));
            return "http://sfapi.trackmeeasy.com/ruserver/api/getLabelUrl.action?mailno=" + mailno + "&orderid=" + orderid + "&onepdf=" + Onepdf + "&jianhuodan=" + agresst + "&username=" + strs[0] + "&signature=" + System.Web.HttpUtility.UrlEncode(checkword) + "";
        }

        /// <summary>
        /// Serves as the window's DataContext and carries the waiting flag. PropertyChanged fires
        /// only when the value actually changes.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }

            }

            bool _isWaiting;
            public bool IsWaiting
            {
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
                get
                {
                    return _isWaiting;
                }
            }

        }

    }
}

#pragma warning restore 1591
