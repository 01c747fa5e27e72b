/*
 * Window that displays a PDF by converting it with Spire.Pdf into an XPS file and loading that
 * file into the document viewer; it also lets the user save a copy of the original PDF. The
 * conversion runs as a ThreadProxy action while the progress bar is shown. The callback hides the
 * progress bar and then either reports the error or opens the XPS.
 */
using System;
using System.IO;
using System.Windows;
using Spire.Pdf;
using System.IO.Packaging;
using System.Windows.Xps.Packaging;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// PdfPrintView.xaml 的交互逻辑
    /// </summary>
    public partial class PdfPrintView : BaseWindow
    {
        private string _pdf;
        public PdfPrintView(string pdf)
        {
            InitializeComponent();
            _pdf = pdf;
            this.Converter(pdf);
        }

        private void Converter(string pdf)
        {
            this.IsShowProgressBar = true;
            this.ProgressMessage = "正在打开PDF文件，请稍后...";
            ThreadProxy.Execute(() =>
            {
                using (PdfDocument pdfDoc = new PdfDocument())
                {
                    // The XPS is written to sample.xps, a relative path resolved against the
                    // current working directory, and the callback reads it back from that same
                    // path.
                    pdfDoc.LoadFromFile(pdf);
                    //生成xps文档
                    pdfDoc.SaveToFile("sample.xps", FileFormat.XPS);
                }
            }, (result) =>
                {
                    this.IsShowProgressBar = false;
                    this.ProgressMessage = string.Empty;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error);
                        return;
                    }
                    // The XPS is opened read-only, and the viewer is given the fixed document
                    // sequence read from it.
                    using (XpsDocument xpsDoc = new XpsDocument("sample.xps", System.IO.FileAccess.Read))
                    {
                        docViewer.Document = xpsDoc.GetFixedDocumentSequence();
                        xpsDoc.Close();
                    }
                }
            );

        }
        private void Download_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog save = new Microsoft.Win32.SaveFileDialog();
            save.Filter = "PDF文件|*.pdf";
            save.FilterIndex = 0;
            // The suggested name is Ali_ followed by the local date and time in yyyyMMdd_HHmmss
            // form; the quotes keep Ali_ literal.
            save.FileName = DateTime.Now.ToString("'Ali_'yyyyMMdd_HHmmss");
            if (save.ShowDialog() == true)
            {
                string name = save.FileName;
                FileInfo file = new FileInfo(_pdf);
                // An existing target is deleted first because FileInfo.CopyTo without the
                // overwrite flag throws when the destination exists. The file copied is the source
                // PDF, not the XPS.
                if (System.IO.File.Exists(name)) System.IO.File.Delete(name);
                file.CopyTo(name);
                MessageBoxHelper.ShowMessage("下载完成！");
            }

        }
    }
}
