/*
 * Lists the given waybill numbers. On Print it asks for a PDF path, writes the label bytes fetched
 * for those numbers with the stored account, then opens the file and closes the dialog.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.IO;
using System.Windows;

namespace JSON.GTA.Logistics.Dordara
{
    /// <summary>
    /// Fetches the labels of the given waybill numbers as one PDF, saves and opens it.
    /// </summary>
    public partial class PrintLable : BaseWindow
    {
        private readonly string[] _barCodes;

        public PrintLable(string[] barCodes)
        {
            this.InitializeComponent();
            _barCodes = barCodes;
            Numbers.ItemsSource = barCodes;
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            // A failed login check or a cancelled save dialog ends the click with nothing written
            // and the window still open.
            if (!Helper.ValidationLogin()) { return; }
            string file;
            if (!MessageBoxHelper.ShowSaveFileDialog(Properties.Resources.SaveLabelsTitle, "PDF|*.pdf", out file, "Dordara.pdf")) { return; }
            try
            {
                File.WriteAllBytes(file, Helper.GetLabels(Helper.GetClientAccount(), _barCodes));
            }
            catch (Exception ex)
            {
                // Any failure while fetching or writing is shown and keeps the dialog open. The
                // file is opened, and the dialog closed with true, only after a successful write.
                MessageBoxHelper.ShowMessage(ex.Message);
                return;
            }
            LogisticsClientHelper.OpenFile(file);
            this.DialogResult = true;
        }
    }
}
