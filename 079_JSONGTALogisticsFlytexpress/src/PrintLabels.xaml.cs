/*
 * Window that saves one PDF label per order id into the folder of the chosen file and opens each
 * file after it is written.
 */
using System;
using System.IO;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.Flytexpress
{
    /// <summary>
    /// Fetches the labels of the given orders as PDFs (one per order, through the carrier's label
    /// call), saves them beside the chosen file and opens them.
    /// </summary>
    public partial class PrintLabels : BaseWindow
    {
        /// <summary>
        /// Order ids whose labels are fetched, in the order given.
        /// </summary>
        private readonly string[] _ids;

        public PrintLabels(string[] ids)
        {
            InitializeComponent();
            _ids = ids;
        }

        private void Build_Click(object sender, RoutedEventArgs e)
        {
            string file;
            // The default file name is a timestamp. Cancelling the save dialog leaves the window
            // open.
            if (!MessageBoxHelper.ShowSaveFileDialog(Properties.Resources.SaveLabelsTitle, "PDF|*.pdf", out file, DateTime.Now.ToString("yyyyMMddHHmmss") + ".pdf"))
            {
                return;
            }
            try
            {
                using (var logistics = new FlytexpressLogistics())
                {
                    for (int i = 0; i < _ids.Length; i++)
                    {
                        // The first label uses the chosen name, and later ones add _i. For
                        // example, a.pdf, a_1.pdf, a_2.pdf.
                        var name = i == 0 ? file : Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + "_" + i + ".pdf");
                        // The same id fills three fields of the packet.
                        File.WriteAllBytes(name, logistics.GetPdfLabel(new LogisticsPacket(null, _ids[i], _ids[i], _ids[i], null, null), ShopType.None));
                        LogisticsClientHelper.OpenFile(name);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure shows its message and keeps the window open. Labels written before
                // the failure remain on disk.
                MessageBoxHelper.ShowMessage(ex.Message);
                return;
            }
            DialogResult = true;
        }
    }
}
