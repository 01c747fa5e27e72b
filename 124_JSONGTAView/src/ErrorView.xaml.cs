/*
 * Writes the full exception chain into a rich text box as one paragraph. The outer exception shows
 * its message, source, the application version and its stack trace. Each inner exception follows,
 * down to the end of the chain, with its message, source and stack trace. Copy puts all the text
 * on the clipboard, clears the highlight and shows a notice. OK closes the window with a true
 * result.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.View
{
    /// <summary>
    /// ErrorView.xaml 的交互逻辑
    /// </summary>
    public partial class ErrorView : BaseWindow
    {
        private readonly Exception _exception;

        public ErrorView(Exception exception)
        {
            _exception = exception;

            InitializeComponent();

            // `BeginInit` and `EndInit` bracket the whole rebuild of the document.
            content.Document.BeginInit();
            // Removes any blocks the XAML defined, so only the paragraph built below remains.
            content.Document.Blocks.Clear();
            var paragraph = new Paragraph();
            content.Document.Blocks.Add(paragraph);
            paragraph.Inlines.Add(new Run(exception.Message));
            paragraph.Inlines.Add(new LineBreak());
            paragraph.Inlines.Add(new Run(exception.Source));
            paragraph.Inlines.Add(new LineBreak());
            // The version appears only once, for the outer exception, not for inner ones.
            paragraph.Inlines.Add(new Run(AppContext.Version.ToString()));
            paragraph.Inlines.Add(new LineBreak());
            paragraph.Inlines.Add(new Run(exception.StackTrace));
            paragraph.Inlines.Add(new LineBreak());
            var inner = exception.InnerException;
            // Walks `InnerException` until it is null. For an exception with one inner exception,
            // the loop runs once and the text holds two entries, separated by a blank line.
            while (inner != null)
            {
                paragraph.Inlines.Add(new LineBreak());
                paragraph.Inlines.Add(new LineBreak());
                paragraph.Inlines.Add(new Run(inner.Message));
                paragraph.Inlines.Add(new LineBreak());
                paragraph.Inlines.Add(new Run(inner.Source));
                paragraph.Inlines.Add(new LineBreak());
                paragraph.Inlines.Add(new Run(inner.StackTrace));
                paragraph.Inlines.Add(new LineBreak());
                inner = inner.InnerException;
            }
            content.Document.EndInit();
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            content.SelectAll();
            content.Copy();
            // Collapses the selection to its start, so the text is not left highlighted after
            // copying.
            content.Selection.Select(content.Selection.Start, content.Selection.Start);
            MessageBoxHelper.ShowMessage(Lang.CopySucceed);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
