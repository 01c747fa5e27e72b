/*
 * A window that lists report templates from a ReportTemplatesBLL instance, which is also its
 * DataContext. That instance is picked by shop type and type, or by type alone through
 * MsEnsureInstance, which sets the shop type to None. Each action is a Hyperlink whose Tag holds
 * its ReportTemplate. Actions delete, rename, copy, preview, open the folder of, or toggle the
 * visibility of that template. A template file may have a sibling file with the same name and a
 * ".config" extension, which delete and rename handle with it. Preview requests go out through the
 * PrintPreview event, together with a callback that hides the progress bar.
 */
namespace JSON.GTA.ControlLibrary
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.BLL;
    using JSON.GTA.Controls;
    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Data;

    public partial class PrintTemplateView : BaseWindow
    {
        private const string ConfigExtension = ".config";
        private readonly ReportTemplatesBLL _bll;
        private ShopType shopType;
        public PrintTemplateView(ShopType shopType, string type)
        {
            InitializeComponent();
            this.shopType = shopType;
            this.DataContext = _bll = ReportTemplatesBLL.EnsureInstance(shopType,type);
        }

        public PrintTemplateView(string type)
        {
            InitializeComponent();
            this.shopType = ShopType.None;
            this.DataContext = _bll = ReportTemplatesBLL.MsEnsureInstance(type);
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            ReportTemplate printTemplate = GetPrintTemplate(sender);

            if (MessageBoxHelper.Confirm(string.Format(lang.ConfirmDeletePrintTemplateFormat, printTemplate.ReportName)))
            {
                // Both files are derived from the template path. Example: "C:\t\label.rpt" gives
                // "C:\t\label.config". The config file is deleted first, then the report.
                File.Delete(Path.ChangeExtension(printTemplate.ReportFile, ConfigExtension));
                File.Delete(printTemplate.ReportFile);
            }
        }

        private void Rename_Click(object sender, RoutedEventArgs e)
        {
            ReportTemplate printTemplate = GetPrintTemplate(sender);

            string newFileName;
            var result = JSON.GTA.Controls.Print.InputFileName.GetFileName(this, out newFileName, printTemplate.ReportFile, true);

            if (result)
            {
                try
                {
                    string configFile = Path.ChangeExtension(printTemplate.ReportFile, ConfigExtension);

                    // The report is moved first, and its config file follows only if it exists,
                    // taking the new name with a .config extension.
                    File.Move(printTemplate.ReportFile, newFileName);

                    if (File.Exists(configFile))
                    {
                        string newConfigFile = Path.ChangeExtension(newFileName, ConfigExtension);
                        File.Move(configFile, newConfigFile);
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                    MessageBoxHelper.ShowMessage(lang.InvalidPrintTemplate);
                }
                catch (FileNotFoundException)
                {
                    MessageBoxHelper.ShowMessage(lang.FileNotFoundException);
                }
                catch (PathTooLongException)
                {
                    MessageBoxHelper.ShowMessage(lang.PathTooLongException);
                }
                catch (IOException)
                {
                    MessageBoxHelper.ShowMessage(lang.InvalidFileName);
                }
                catch (UnauthorizedAccessException)
                {
                    MessageBoxHelper.ShowMessage(lang.UnauthorizedAccessException);
                }
            }
        }

        private void OpenFolder_Click(object sender, RoutedEventArgs e)
        {
            ProcessHelper.OpenDirectory(Path.GetDirectoryName(GetPrintTemplate(sender).ReportFile));
        }

        private void Preview_Click(object sender, RoutedEventArgs e)
        {
            ReportTemplate printTemplate = GetPrintTemplate(sender);
            OnPrintPreview(printTemplate.ReportName, new Uri(printTemplate.ReportFile));
        }

        private void SetIsVisible_Click(object sender, RoutedEventArgs e)
        {
            ReportTemplate printTemplate = GetPrintTemplate(sender);
            printTemplate.IsVisible = !printTemplate.IsVisible;
            // The flag is flipped on the template object first, and the business layer is then
            // told to update the visible status.
            _bll.UpdateVisibleStatus();
        }

        /// <summary>
        /// 获取事件参数中的打印模板
        /// </summary>
        /// <param name="sender"></param>
        /// <returns></returns>
        private ReportTemplate GetPrintTemplate(object sender)
        {
            // The sender must be a Hyperlink whose Tag is a ReportTemplate; anything else makes
            // the cast throw.
            return (ReportTemplate)((System.Windows.Documents.Hyperlink)sender).Tag;
        }

        public event EventHandler<PrintPreviewEventArgs> PrintPreview;

        /// <summary>
        /// 打印预览事件
        /// </summary>
        /// <param name="templateName"></param>
        /// <param name="templateUri"></param>
        protected void OnPrintPreview(string templateName, Uri templateUri)
        {
            // The progress bar is shown only when someone handles the event. The handler is
            // expected to call the Callback in the event args, which hides it again.
            if(PrintPreview != null)
            {

                this.SetIsShowProgressBar(true);
                PrintPreview(this, new PrintPreviewEventArgs(templateName, templateUri, Callback));
            }
        }

        private void Callback()
        {
            // 打印预览结束，隐藏加载动画
            this.SetIsShowProgressBar(false);
        }

        private void CollectionViewSource_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            // e.Item is an object, so != compares references and hides only the
            // ReportTemplate.Empty instance itself.
            e.Accepted = (e.Item != ReportTemplate.Empty);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The online view gets the stored shop type, which is None after the type-only
            // constructor. Its preview requests are forwarded with the online view as sender.
            PrintTemplateOnlineView printTemplateOnlineView = new PrintTemplateOnlineView(shopType); ;
            printTemplateOnlineView.PrintPreview += new EventHandler<PrintPreviewEventArgs>(PrintTemplateOnlineView_PrintPreview);
            printTemplateOnlineView.ShowDialog();
        }

        private void PrintTemplateOnlineView_PrintPreview(object sender, PrintPreviewEventArgs e)
        {
            if (PrintPreview != null)
            {
                PrintPreview(sender, e);
            }
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            ReportTemplate printTemplate = GetPrintTemplate(sender);
            if (File.Exists(printTemplate.ReportFile))
            {
                try
                {
                    // The file path goes on the clipboard as a file-drop list. The true argument
                    // asks the clipboard to keep the data after the application exits. Any
                    // exception is reported, and the method returns without the success message.
                    Clipboard.SetDataObject(new System.Windows.DataObject(DataFormats.FileDrop, new string[] { printTemplate.ReportFile }), true);
                }
                catch
                {
                    MessageBoxHelper.ShowMessage("复制失败,请重试！");
                    return;
                }
                MessageBoxHelper.ShowMessage("以复制到剪切板.");
            }
            else
            {
                MessageBoxHelper.ShowMessage("没有复制源！");
            }
        }
    }

    /// <summary>
    /// 打印预览请求参数
    /// </summary>
    public class PrintPreviewEventArgs : EventArgs
    {
        /// <summary>
        /// 模板链接
        /// </summary>
        public Uri TemplateUri
        {
            get;
            private set;
        }

        /// <summary>
        /// 回调
        /// </summary>
        public Action Callback
        {
            get;
            private set;
        }

        /// <summary>
        /// 模板名称
        /// </summary>
        public string TemplateName
        {
            get;
            private set;
        }


        /// <summary>
        /// Holds, without later change, the template name, its location and the callback the
        /// handler is expected to invoke when the preview ends.
        /// </summary>
        public PrintPreviewEventArgs(string templateName, Uri templateUri, Action callback)
        {
            this.TemplateName = templateName;
            this.TemplateUri = templateUri;
            this.Callback = callback;
        }
    }
}
