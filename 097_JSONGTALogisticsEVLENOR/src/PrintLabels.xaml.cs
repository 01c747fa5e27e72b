/*
 * Lets the user pick a label layout for a set of order ids and then fetches the printable labels
 * from the carrier service. Build_Click checks the choice and stores it in PrintTypeSelected. It
 * then starts a background thread that runs GetPdfByByte with the stored credentials. That thread
 * reads orderIds and PrintTypeSelected and calls GetPDFPrintLable. It then either opens the
 * returned address or shows the service's message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.ControlLibrary;
using System.Diagnostics;

namespace JSON.GTA.Logistics.EVLENOR
{
    public partial class PrintLabels : BaseWindow
    {
        /// <summary>
        /// Order ids given at construction, sent to the service as one comma-joined string.
        /// </summary>
        string[] orderIds;
        public PrintLabels(string[] ids)
        {
            InitializeComponent();
            orderIds = ids;
            outPrintProduct.ItemsSource = PrintType;
        }

        IEnumerable<KeyValuePair<string, string>> _printType;
        /// <summary>
        /// Each pair holds a display caption as key and a layout code as value. The codes are
        /// strings, so "00", "01" and "03" stay distinct from "0", "1" and "3". The array is built
        /// on first read and cached after that.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> PrintType
        {
            get
            {
                if (_printType == null)
                {
                    _printType = new KeyValuePair<string, string>[] { 
                        new KeyValuePair<string,string>("A4 纸打印地址标签+报关单+配货信息","1"), 
                        new KeyValuePair<string,string>("A4 纸打印地址标签+配货信息","2"),
                        new KeyValuePair<string,string>("A4 方格纸打印","3"),
                        new KeyValuePair<string,string>("标签纸打印地址标签+报关单","4"),
                        new KeyValuePair<string,string>("标签纸打印地址标签+配货信息","5"),
                        new KeyValuePair<string,string>("标签纸打印地址标签+报关单+配货信息","6"),
                        new KeyValuePair<string,string>("标 签 纸 打 印 地 址 标 签 + 报 关 单80.5*90","7"),
                        new KeyValuePair<string,string>("线下 E 邮宝 A4 打印标签","00"),
                        new KeyValuePair<string,string>("线下 E 邮宝 4*4 标签格式","01"),
                        new KeyValuePair<string,string>("线下 E 邮宝 4*6 标签格式","03")
                    }.AsEnumerable();
                }
                return _printType;
            }
        }
        string PrintTypeSelected { get; set; }

        private void Build_Click(object sender, RoutedEventArgs e)
        {
            if(outPrintProduct.SelectedValue==null)
            {
                MessageBoxHelper.ShowMessage("请选择打印标签格式！");
                return;
            }
            // Stored before the thread starts, because GetPdfByByte reads this property from the
            // background thread.
            PrintTypeSelected = outPrintProduct.SelectedValue.ToString();
            try
            {
                if (Helper.ValidationLogin())
                {
                    var array = Helper.CusIdAndToken();
                    // A background thread keeps the service call off the UI thread and does not
                    // keep the process alive when the application exits.
                    var thread = new System.Threading.Thread(GetPdfByByte) { IsBackground = true };
                    thread.Start(array);
                }
            }
            catch
            {
                MessageBoxHelper.ShowDialogMessage("无法访问远程服务器！", null);
            }
            // The window closes in every case once the click is handled; any result is shown later
            // by the background thread.
            this.Close();
        }

        delegate void BeginInvokeDelegate();

        private void GetPdfByByte(object data)
        {
            var array = (string[])data;
            var client = Helper.Create();
            var pdfPath = client.GetPDFPrintLable(string.Join(",", orderIds), PrintTypeSelected, array[0], array[1]);
            // The reply is read as status and payload separated by '|'. For example, "SUCCESS"
            // followed by '|' and an address gives two parts. Any other count, including a payload
            // that itself contains '|', falls to the unknown-error message.
            var results = pdfPath.Split(new char[] { '|' });
            if (results != null && results.Length == 2)
            {
                if (results[0] == "SUCCESS")
                {
                    Uri labelUri;
                    // Only an absolute http or https address is opened, so no file path or other
                    // scheme from the reply reaches Process.Start.
                    if (Uri.TryCreate(results[1], UriKind.Absolute, out labelUri)
                        && (labelUri.Scheme == Uri.UriSchemeHttp || labelUri.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(labelUri.AbsoluteUri);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("未知异常！");
                    }
                }
                else
                {
                    // On a status other than SUCCESS, the second part is shown as the service's
                    // own message.
                    MessageBoxHelper.ShowMessage(results[1]);
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("未知异常！");
            }
        }
    }
}
