/*
 * Lets the user pick a label paper size and which parts to print. It then opens the label address
 * built by Helper.GetLabelUri for the stored bill ids. The window closes with true only when
 * opening succeeds.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Windows;

namespace JSON.GTA.Logistics.Valtenex
{
    /// <summary>
    /// PrintLabels.xaml 的交互逻辑：选择纸张和内容后打开物流商给出的标签地址
    /// </summary>
    public partial class PrintLabels : BaseWindow
    {
        private readonly string[] _corpbillids;

        public PrintLabels(string[] corpbillids, ValtenexLogistics logistics)
        {
            InitializeComponent();
            _corpbillids = corpbillids;
            // Key is the text shown and Value is the paper code. Print_Click casts SelectedValue
            // to string, so nothing selected passes null.
            cmbPaper.ItemsSource = new[]
            {
                new KeyValuePair<string, string>("标签(80*64)", "80-64"),
                new KeyValuePair<string, string>("标签(80*86)", "80-86"),
                new KeyValuePair<string, string>("标签(100*100)", "100-100"),
                new KeyValuePair<string, string>("标签(100*150)", "100-150"),
                new KeyValuePair<string, string>("A4(3 张)", "A4-3"),
                new KeyValuePair<string, string>("A4(4 张)", "A4-4"),
                new KeyValuePair<string, string>("A4(8 张)", "A4-8")
            };
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            // With no bill ids, or when the login check fails, the click does nothing.
            if (_corpbillids.Length == 0 || !Helper.ValidationLogin())
            {
                return;
            }
            // Checked boxes add codes in a fixed order. Address plus distribution gives "1,3", and
            // none checked gives an empty string.
            var content = new List<string>();
            if (chkAddress.IsChecked == true) content.Add("1");
            if (chkDeclaration.IsChecked == true) content.Add("2");
            if (chkDistribution.IsChecked == true) content.Add("3");
            // On any exception the message is shown and the window stays open.
            try
            {
                LogisticsClientHelper.OpenUri(Helper.GetLabelUri(_corpbillids, (string)cmbPaper.SelectedValue, string.Join(",", content), chkTime.IsChecked == true));
                DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
    }
}
