/*
 * Prints labels for a list of packages. Each model is wrapped in a row that also holds a result
 * message. Print fetches all labels in one background call, marks each row with its error or with
 * success, and then either opens the combined file or sends it to the named printer. The callback
 * shows the counts and hands the packages that had no failure to the printed delegate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 速卖通线上物流包裹的面单打印：面单由 LogisticsNew LogisticsBLL.Print 逐个取来合并为一个 PDF，
    /// 交给选中的打印机（没有选打印机时打开文件）；打印过的包裹交给 printed（订单页保存它们的标记）。
    /// </summary>
    public partial class PrintManagerView
    {
        private readonly string _printer;
        private readonly Action<PrintManagerModel[]> _printed;
        private readonly List<PrintItem> _items;

        public PrintManagerView(string printSetting, List<PrintManagerModel> models, Action<PrintManagerModel[]> printed)
        {
            InitializeComponent();
            _printer = printSetting;
            _printed = printed;
            // Rows wrap the caller's models, so the list can show a message for each package
            // without changing the model.
            _items = (models ?? new List<PrintManagerModel>()).Select(m => new PrintItem { Model = m }).ToList();
            listView.ItemsSource = _items;
        }

        /// <summary>
        /// 列表的一行：包裹与它的打印结果
        /// </summary>
        public class PrintItem
        {
            public PrintManagerModel Model { get; set; }

            public string Message { get; set; }
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            btnPrint.IsEnabled = false;
            txtMessage.Text = "正在获取面单，请稍后...";
            ThreadProxy.Execute(() =>
            {
                Dictionary<string, string> failures;
                // All packages go in a single call; failures is keyed by package id and holds the
                // error for each label that could not be fetched.
                string file = LogisticsNew.BLL.LogisticsBLL.CreateInstance().Print(_items.Select(i => i.Model), out failures);
                foreach (var item in _items)
                {
                    string error;
                    // A null package id is looked up as an empty string, the same key the printed
                    // filter below uses.
                    item.Message = failures.TryGetValue(item.Model.PackageId ?? string.Empty, out error) ? error : "成功";
                }
                // When no file name comes back, nothing is opened or printed.
                if (!string.IsNullOrEmpty(file))
                {
                    if (string.IsNullOrEmpty(_printer))
                    {
                        // With no printer named, the file is handed to the shell, which opens it
                        // with the default program for its type.
                        Process.Start(file);
                    }
                    else
                    {
                        var status = new PrintService(_printer).StartPrint(file);
                        // Any status other than Ready throws; the callback then shows the error
                        // and passes no package to printed.
                        if (status != PdfPrintingNet.PdfPrint.Status.Ready)
                            throw new InvalidOperationException("面单打印失败：" + status);
                    }
                }
                // A package counts as printed when failures has no entry for it; 5 rows with 2
                // failures return 3 models.
                return _items.Where(i => !failures.ContainsKey(i.Model.PackageId ?? string.Empty)).Select(i => i.Model).ToArray();
            }, (ThreadProxyCallbackResult result) =>
            {
                btnPrint.IsEnabled = true;
                listView.Items.Refresh();
                if (result.HasError)
                {
                    txtMessage.Text = string.Empty;
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                var printed = (PrintManagerModel[])result.Result;
                // Failures are the remainder, so 5 rows with 3 printed show 已打印 3 个，失败 2 个.
                txtMessage.Text = string.Format("已打印 {0} 个，失败 {1} 个", printed.Length, _items.Count - printed.Length);
                // The delegate is called only when something was printed and a delegate was
                // supplied.
                if (printed.Length > 0 && _printed != null)
                {
                    _printed(printed);
                }
            });
        }
    }
}
