/*
 * Opens a label-printing page for a set of tracking numbers using the chosen label template. The
 * constructor keeps the tracking numbers and the logistics client, then fills the labelSize list
 * from PrintType. On Build, if the client reports no Error, SetPrint assembles the query fields:
 * account id, comma-joined tracking numbers, the selected template and an MD5 signature.
 * Helper.BuildUri combines these fields with Helper.LabelsUrl into a URI that ProcessHelper opens.
 * The dialog then closes with a true result.
 */
namespace JSON.GTA.Logistics.Cnexps
{
    using System.Windows;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using JSON.GTA.ControlLibrary;

    /// <summary>
    /// PrintLabels.xaml 的交互逻辑
    /// </summary>
    public partial class PrintLabels : BaseWindow
    {
        /// <summary>
        /// 订单的跟踪编号。
        /// </summary>
        private string[] trackingNumber;

        /// <summary>
        /// Supplies the account id and key used in the request and the Error text checked before
        /// printing.
        /// </summary>
        private CneLogistics Client;

        /// <summary>
        /// PrintLabels的构造函数。
        /// </summary>
        /// <param name="trackings">订单的跟踪编号。</param>
        /// <param name="client">CneLogistics的实例。</param>
        public PrintLabels(string[] trackings, CneLogistics client)
        {
            this.trackingNumber = trackings;
            this.Client = client;
            this.InitializeComponent();
            // The list must be set after InitializeComponent, because labelSize is created there.
            this.labelSize.ItemsSource = PrintType;
        }

        private IEnumerable<KeyValuePair<string, string>> _printType;

        /// <summary>
        /// gets the PrintType.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> PrintType
        {
            get
            {
                // Built on first access and cached, so later reads return the same array.
                if (this._printType == null)
                {
                    // Each key is the text shown to the user; each value is the template code sent
                    // as the ptemp field.
                    this._printType = new KeyValuePair<string, string>[] 
                    { 
                         new KeyValuePair<string, string>(Properties.Resources.Label10x10, "label10x10_1"),
                         new KeyValuePair<string, string>(Properties.Resources.Label10x102, "label10x10_0"), 
                         new KeyValuePair<string, string>("标签10X15,有配货", "label10x15_1"),
                         new KeyValuePair<string, string>("标签10X15,无配货", "label10x15_0"),
                         new KeyValuePair<string, string>(Properties.Resources.LabelA4,"labelA46_1"),
                         new KeyValuePair<string, string>(Properties.Resources.LabelA42, "labelA46_0"), 
                         new KeyValuePair<string, string>(Properties.Resources.OtherLabel, "labelother")
                    };
                }

                return this._printType;
            }
        }

        /// <summary>
        /// 打印按钮的事件处理。
        /// </summary>
        /// <param name="sender">事件的源。</param>
        /// <param name="e">事件数据。</param>
        private void Build_Click(object sender, RoutedEventArgs e)
        {
            // A non-blank client Error stops the request and is shown instead; the dialog stays
            // open.
            if (string.IsNullOrWhiteSpace(this.Client.Error))
            {
                // The progress bar is turned on and off around a synchronous call, with no await
                // between them.
                this.IsShowProgressBar = true;
                ProcessHelper.OpenUri(Helper.BuildUri(Helper.LabelsUrl, this.SetPrint()));
                this.IsShowProgressBar = false;
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(this.Client.Error);
            }
        }

        /// <summary>
        /// get the PrintNameValueCollection。
        /// </summary>
        /// <returns>PrintNameValueCollection。</returns>
        private NameValueCollection SetPrint()
        {
            // For example, tracking numbers ["A1", "B2"] become "A1,B2".
            var trackings = string.Join(",", this.trackingNumber);
            // For account id 123, trackings "A1,B2" and key K, the signature is the MD5 of
            // "123A1,B2K". It uses the same joined string as cNos, so the order of the tracking
            // numbers matters.
            return new NameValueCollection
            {
                { "icID", this.Client.Account.AccountId.ToString() },
                { "cNos", trackings },
                { "ptemp", this.labelSize.SelectedValue.ToString() },
                { "signature", Helper.GenMD5(this.Client.Account.AccountId + trackings + this.Client.Account.AccountKey) }
            };
        }
    } 
}
