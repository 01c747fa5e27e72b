/*
 * Lists the installed printers with the system default preselected, and on OK stores the chosen
 * name as PrintSetting and closes the dialog.
 */
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 面单打印设置：选择打印机（订单页“打印面单”先打开它，再把设置交给 PrintManagerView）
    /// </summary>
    public partial class PrintSettingView
    {
        public PrintSettingView()
        {
            InitializeComponent();
            var printers = System.Drawing.Printing.PrinterSettings.InstalledPrinters.Cast<string>().ToList();
            cmbPrinters.ItemsSource = printers;
            // A new PrinterSettings reports the default printer's name; if that name is not in the
            // list, nothing is selected.
            cmbPrinters.SelectedItem = new System.Drawing.Printing.PrinterSettings().PrinterName;
        }

        /// <summary>
        /// 选中的打印机名称（空：不直接打印，打开生成的面单文件）
        /// </summary>
        public string PrintSetting { get; private set; }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected this is null, which PrintManagerView treats as a request to
            // open the file instead of printing it.
            PrintSetting = cmbPrinters.SelectedItem as string;
            DialogResult = true;
        }
    }
}
