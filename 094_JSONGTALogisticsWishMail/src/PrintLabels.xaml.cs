/*
 * Dialog that turns a set of tracking numbers into a printable label PDF. The constructor keeps
 * the numbers and fills the size and language lists from fixed key/value pairs. Build_Click passes
 * the selected values to Helper.GetPintPdfUrl, opens the returned link, and closes the window with
 * a DialogResult that reports success or failure.
 */
namespace JSON.GTA.Logistics.WishMail
{
    using JSON.GTA.ControlLibrary;
    using System.Collections.Generic;
    using System.Windows;

    /// <summary>
    /// PrintLabels.xaml 的交互逻辑
    /// </summary>
    public partial class PrintLabels : BaseWindow
    {
        /// <summary>
        /// Tracking numbers sent as barcodes; the caller's array is kept by reference.
        /// </summary>
        private string[] TrackNums;
        public PrintLabels(string[] trackNums)
        {
            this.TrackNums = trackNums;
            InitializeComponent();
            this.labelSize.ItemsSource = PrintType;
            this.labelContent.ItemsSource = Languages;
        }

        /// <summary> 
        /// PrintType
        /// </summary> 
        static readonly IEnumerable<KeyValuePair<string, string>> PrintType = new[]{  
             new KeyValuePair<string, string>("10*10", "2")
        };

        /// <summary> 
        /// Languages
        /// </summary> 
        static readonly IEnumerable<KeyValuePair<string, string>> Languages = new[]{  
             new KeyValuePair<string, string>("英语", "1")
            , new KeyValuePair<string, string>("到达国语", "2")
        };
        private void Build_Click(object sender, RoutedEventArgs e)
        {
            this.IsShowProgressBar = true;            
            // Any exception, including a null SelectedValue when nothing is chosen, shows the same
            // server message and sets DialogResult to false.
            try
            {
                // labelContent supplies printLang and labelSize supplies printCode, each converted
                // with ToString before sending.
                var url=Helper.GetPintPdfUrl(this.labelContent.SelectedValue.ToString(), this.labelSize.SelectedValue.ToString(), TrackNums);
                ProcessHelper.OpenUri(url);
                this.DialogResult = true;
            }
            catch
            {
                MessageBoxHelper.ShowMessage("无法访问远程服务器,请稍后再试，或联系Wish邮！");
                this.DialogResult = false;
            }
            finally
            {
                // Runs on success and failure alike, so the window always closes after one
                // attempt.
                this.Close();
                this.IsShowProgressBar = false;
            }
        }
    }
}
