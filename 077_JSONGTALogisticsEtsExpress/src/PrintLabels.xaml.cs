/*
 * Builds and opens the ETS label-print address for a set of order codes. The window lists the
 * print types, Build_Click checks for a stored key and runs GetLable in the background through
 * ThreadProxy. The callback then opens the returned URL and closes the window with a true result,
 * or shows the error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Logistics.EtsExpress
{
    public partial class PrintLabels : BaseWindow
    {
        string[] OrderIds;
        public LogisticsCompany Company;
        public PrintLabels(string[] orderids, LogisticsCompany company)
        {
            this.Company = company;
            this.InitializeComponent();
            // These codes go into the URL in the given order, joined with commas.
            OrderIds = orderids;

            this.labelSize.ItemsSource = GetPrintType();
            // Index 0 preselects "all", labels plus customs labels.
            this.labelSize.SelectedIndex = 0;
        }

        IEnumerable<KeyValuePair<string, string>> GetPrintType()
        {
            return new List<KeyValuePair<string, string>>(){
                new KeyValuePair<string,string>("面单标签+商品报关标签","all"),
                new KeyValuePair<string,string>("面单标签","tracks"),
                new KeyValuePair<string,string>("商品报关标签","customs"),
                new KeyValuePair<string,string>("配货单","peihuo"),
            };
        }

        private void Build_Click(object sender, RoutedEventArgs e)
        {
            IsShowProgressBar = true;
            this.ProgressMessage = "正在获取打印标签……";

            if (Helper.ValidationLogin())
            {
                var acc = Helper.GetAccountPw();
                // Passes the token, the selected print-type code and the state of the pInfo
                // checkbox. ThreadProxy hands either the result or the error to GetLableCallback.
                ThreadProxy.Execute<string, string, bool, string>(this.GetLable, acc[0], this.labelSize.SelectedValue.ToString(), this.pInfo.IsChecked == true, this.GetLableCallback, null);
            }
            else
            {
                MessageBoxHelper.ShowMessage("请先输入账号Token后再试！");
            }
        }

        void GetLableCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;
            // On error, only the exception message is shown and the window stays open.
            if (obj.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(obj.Error.Message, null);
            }
            else
            {
                if (obj.Result != null)
                {
                    // The built URL is opened. Setting DialogResult closes the window and makes
                    // GetPrintLabels return true.
                    LogisticsClientHelper.OpenUri(obj.Result.ToString());

                    this.DialogResult = true;
                }
            }
        }
        /// <summary>
        /// Only builds a URL; no request is sent from here. The type is compared only with
        /// "peihuo". Any other type uses the multiple-print endpoint with printWhich=all and adds
        /// printPeihuo=Y when isPeihuo is set, while "peihuo" uses the packing-list endpoint. Token
        /// T with orders A and B gives ?token=T&amp;orderCode=A,B.
        /// </summary>
        string GetLable(string str, string type, bool isPeihuo)
        {
            using (WebClient webClient = new WebClient())
            {
                try
                {
                    webClient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    if (type != "peihuo")
                    {

                        string url = string.Format(Helper.MultPrintUrl + "?token={0}&orderCode={1}&printMode=v&printWhich=all", str, string.Join(",", OrderIds));
                        if (isPeihuo)
                        {
                            url += "&printPeihuo=Y";
                        }
                        return url;
                    }
                    else
                    {
                        return string.Format(Helper.PeihuoPrintUrl + "?token={0}&orderCode={1}", str, string.Join(",", OrderIds));
                    }
                }
                catch (Exception es)
                {
                    throw new Exception(es.Message);
                }
            }

        }
    }
}
