/*
 * Offers two label sizes, then on Build_Click asks for a PDF path, has the logistics object
 * produce the labels of the mail numbers in the chosen size, writes them there and opens the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.ChinaPostInformation
{
    /// <summary>
    /// 选择标签规格后取得邮件号的标签(PDF)，保存并打开
    /// </summary>
    public partial class PrintLabels : BaseWindow
    {
        private readonly string[] _mailNos;
        private readonly ChinaPostInformationLogistics _logistics;

        public PrintLabels(string[] mailNos, ChinaPostInformationLogistics logistics)
        {
            InitializeComponent();
            _mailNos = mailNos;
            _logistics = logistics;
            // Each pair holds a size name and a code string.
            labelType.ItemsSource = new[] { new KeyValuePair<string, string>("10*10", "1"), new KeyValuePair<string, string>("A4", "3") };
        }

        private void Build_Click(object sender, RoutedEventArgs e)
        {
            // With no mail numbers or no saved accounts the click returns without a message.
            if (_mailNos.Length == 0 || Helper.GetAccounts() == null)
            {
                return;
            }
            string file;
            if (!MessageBoxHelper.ShowSaveFileDialog(Properties.Resources.SaveLabelsTitle, "PDF|*.pdf", out file, DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf"))
            {
                return;
            }
            try
            {
                // Any exception from producing or writing the labels is shown and leaves the
                // window open without opening a file.
                File.WriteAllBytes(file, _logistics.GetLabels(_mailNos, (string)labelType.SelectedValue));
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
                return;
            }
            LogisticsClientHelper.OpenFile(file);
            DialogResult = true;
        }
    }
}
