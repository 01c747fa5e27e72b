// Stand-in for Spire.PDF (not served here). A PDF is opened with iTextSharp (served), which reads
// its pages and their sizes; drawing a PDF's content is a renderer's work, so the XPS written for
// it holds one page of the same size per PDF page, each naming its page, and no content.
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Xps.Packaging;

namespace Spire.Pdf
{
    public enum FileFormat
    {
        PDF,
        XPS,
    }

    public class PdfDocument : IDisposable
    {
        private byte[] _content;
        private Size[] _pageSizes = new Size[0];
        private string _fileName;

        public void LoadFromFile(string fileName)
        {
            _content = File.ReadAllBytes(fileName);
            _fileName = fileName;
            var reader = new iTextSharp.text.pdf.PdfReader(_content);
            try
            {
                _pageSizes = new Size[reader.NumberOfPages];
                for (int i = 0; i < _pageSizes.Length; i++)
                {
                    var r = reader.GetPageSizeWithRotation(i + 1);
                    // PDF points are 1/72 inch, WPF units 1/96 inch.
                    _pageSizes[i] = new Size(r.Width * 96 / 72, r.Height * 96 / 72);
                }
            }
            finally
            {
                reader.Close();
            }
        }

        public void SaveToFile(string fileName, FileFormat format)
        {
            if (_content == null)
            {
                throw new InvalidOperationException("No document is loaded.");
            }
            if (format == FileFormat.PDF)
            {
                File.WriteAllBytes(fileName, _content);
                return;
            }
            var document = new FixedDocument();
            for (int i = 0; i < _pageSizes.Length; i++)
            {
                var page = new FixedPage { Width = _pageSizes[i].Width, Height = _pageSizes[i].Height };
                var label = new TextBlock { Text = string.Format("{0} ({1}/{2})", Path.GetFileName(_fileName), i + 1, _pageSizes.Length), Margin = new Thickness(20) };
                page.Children.Add(label);
                var content = new PageContent();
                ((System.Windows.Markup.IAddChild)content).AddChild(page);
                document.Pages.Add(content);
            }
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            using (var xps = new XpsDocument(fileName, FileAccess.ReadWrite))
            {
                XpsDocument.CreateXpsDocumentWriter(xps).Write(document);
            }
        }

        public void Dispose()
        {
            _content = null;
        }
    }
}
