/*
 * On load, the label types are fetched through ThreadProxy and fill the type list, selecting the
 * first. Build_Click then asks for a PDF path, sends the saved account, the tracking numbers and
 * the chosen type to the label service, writes the returned bytes to that path and opens the file.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.GardeVia.LabelService;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace JSON.GTA.Logistics.GardeVia
{
    /// <summary>
    /// Loads the label types of the label service, then fetches the labels of the tracking numbers
    /// as one PDF, saves and opens it.
    /// </summary>
    public partial class PrintLabels : BaseWindow
    {
        private readonly List<string> _trackingNumbers;

        public PrintLabels(List<string> trackingNumbers)
        {
            InitializeComponent();
            _trackingNumbers = trackingNumbers;
            // ThreadProxy.Execute runs GetLabelTypes and hands its result or its error to
            // GetLabelTypesCallback.
            Loaded += (s, e) => ThreadProxy.Execute<string[]>(GetLabelTypes, GetLabelTypesCallback);
        }

        private static string[] GetLabelTypes()
        {
            using (var client = Helper.CreateLabelClient())
            {
                return client.GetLabelType(new GetLabelTypeRequest()).GetLabelTypeResult;
            }
        }

        private void GetLabelTypesCallback(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                // Any failure is reported as a missing service; the list stays unfilled, so
                // Build_Click returns at once.
                MessageBoxHelper.ShowDialogMessage(new NotFoundServiceException().Message);
                return;
            }
            labelType.ItemsSource = obj.Result as string[];
            labelType.SelectedIndex = 0;
        }

        private void Build_Click(object sender, RoutedEventArgs e)
        {
            // No selected type or a failed login check ends the click without a message.
            if (labelType.SelectedItem == null || !Helper.ValidationLogin())
            {
                return;
            }
            string file;
            if (!MessageBoxHelper.ShowSaveFileDialog(Properties.Resources.SaveLabelsTitle, "PDF|*.pdf", out file, DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf"))
            {
                return;
            }
            var account = Helper.GetCusPas();
            try
            {
                using (var client = Helper.CreateLabelClient())
                {
                    // The service call finishes before the write starts, so a failing call leaves
                    // no file; any exception is shown and the window stays open.
                    File.WriteAllBytes(file, client.GetParcelLabel(new GetParcelLabelRequest(account[0], account[1], _trackingNumbers.ToArray(), (string)labelType.SelectedItem)).GetParcelLabelResult);
                }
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
