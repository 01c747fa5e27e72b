/*
 * A modal dialog that prints shipping labels for a set of order numbers. The user picks a paper
 * size, an output format and three options. Build_Click reads these on the calling thread through
 * GetPostData and turns them into a query string that starts with "&". BuildLabels then runs
 * through ThreadProxy and opens the print address from the app setting, or its default, with "?"
 * and the query string appended. The callback closes the dialog with a true result, or shows the
 * error.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;


namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 执行打印Veltarix标签打印程序的类
    /// </summary>
    public partial class GlobPrint : BaseWindow
    {
        /// <summary>
        /// 交运单号
        /// </summary>
        private string[] OrderNums;

        /// <summary>
        /// 请求打印的服务协议位置
        /// </summary>
        private readonly string getPostPrintUri = (System.Configuration.ConfigurationManager.AppSettings["VeltarixPrintUri"] ?? "http://sys.etg56.com") + "/apiLabelPrint/freemarkerPrint?";

        /// <summary>
        /// 打印规格
        /// </summary>
        private static readonly IEnumerable<KeyValuePair<string, string>> PrintType = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("A4", "A4"),
            new KeyValuePair<string, string>("标签纸(10*9)", "Label_100_90"),
            new KeyValuePair<string, string>("标签纸(10*10)", "Label_100_100"),
        };

        /// <summary>
        /// 输出格式
        /// </summary>
        private static readonly IEnumerable<KeyValuePair<string, string>> OutputFormat = new KeyValuePair<string, string>[]
        {
            new KeyValuePair<string, string>("PDF", "pdf"),
            new KeyValuePair<string, string>("网页", "html"),
        };

        /// <summary>
        /// 初始化一个 <see cref="GlobPrint"/> 实例
        /// </summary>
        /// <param name="orderNums">The order nums.</param>
        public GlobPrint(string[] orderNums)
        {
            // The order numbers are kept until printing, when GetPostData joins them with commas
            // into apRefNo; for example A1 and B2 give "&apRefNo=A1,B2".
            this.OrderNums = orderNums;
            InitializeComponent();
            // GetPostData calls ToString on both combos' SelectedValue, so each combo needs a
            // selection before Build is clicked.
            this.labelSize.ItemsSource = PrintType;
            this.outputFormat.ItemsSource = OutputFormat;
        }

        /// <summary>
        /// 点击打印按钮事件发生时
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void Build_Click(object sender, RoutedEventArgs e)
        {
            // The progress overlay is turned on before the request is built, and the callback
            // turns it off.
            this.IsShowProgressBar = true;
            this.ProgressMessage = "正在生成打印标签……";
            // GetPostData is evaluated here, before ThreadProxy runs BuildLabels, so the checkbox
            // and combo values are read on the calling thread.
            ThreadProxy.Execute(BuildLabels, this.GetPostData(), this.BuildLabels_Callback);
        }

        /// <summary>
        /// 执行生成标签
        /// </summary>
        /// <param name="result">The result.</param>
        private void BuildLabels_Callback(ThreadProxyCallbackResult result)
        {
            // The progress overlay is hidden in both branches.
            this.IsShowProgressBar = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(result.Error.Message);
            }
            else
            {
                // Setting DialogResult closes the modal dialog and reports success to whoever
                // called ShowDialog.
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// 生成标
        /// </summary>
        /// <param name="postData">The post data.</param>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        private bool BuildLabels(string postData)
        {
            using (WebClient client = new WebClient())
            {
                try
                {
                    // The full address is the base ending in "?" followed by the query string, so
                    // it reads "...?&apUserId=...".
                    LogisticsClientHelper.OpenUri(this.getPostPrintUri + postData);
                    return true;
                }
                catch (Exception ex)
                {
                    // Only the message is passed on, so the callback's error dialog shows that
                    // text.
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// 获取标请求参数
        /// </summary>
        /// <returns></returns>
        private string GetPostData()
        {
            StringBuilder postData = new StringBuilder();
            // If VerifyUser fails, for example when the login is cancelled, the result is an empty
            // string and the address carries no parameters.
            if (GlobContext.Current.VerifyUser())
            {
                // The checkboxes map to values as follows: ckb_Declare checked gives abColset=Y;
                // ckb_Detail checked gives itemTitle=0 and unchecked gives 1; ckb_piding checked
                // gives peihuo=1. The other parameters are fixed.
                postData.Append(string.Format("&apUserId={0}", GlobContext.Current.User.ClientId));
                postData.Append(string.Format("&apRefNo={0}", string.Join(",", this.OrderNums)));
                //附件
                postData.Append(string.Format("&abOrder=&abOrderType=&abColset={0}", this.ckb_Declare.IsChecked == true ? "Y" : "N"));
                //条码标签打印数
                postData.Append(string.Format("&printNumber=6&sellerID=1&pageType={0}", this.labelSize.SelectedValue.ToString()));
                //是否打印申报详情
                postData.Append(string.Format("&buyerID=0&printPosition=0&consignor=1&prTime=0&itemTitle={0}&bglabel=1&mergePrint=1", this.ckb_Detail.IsChecked == true ? "0" : "1"));
                //是否请打印配货单
                postData.Append(string.Format("&refNo=2&sysAccount=1&barcodePrint=0&printType={0}&fontSize=8&peihuo={1}", this.outputFormat.SelectedValue.ToString(), this.ckb_piding.IsChecked == true ? "1" : "0"));
            }
            // An empty builder gives an empty string, not null.
            return postData.ToString();
        }

    }
}
