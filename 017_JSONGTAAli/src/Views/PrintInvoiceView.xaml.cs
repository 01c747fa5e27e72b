/*
 * Builds a flow document of packing slips once in the constructor and shows it in the viewer. Each
 * invoice adds a header paragraph, a product table and a total line, and every invoice after the
 * first starts on a new page. Print sends that same document to the printer chosen in the system
 * print dialog. With printAtOnce the print dialog opens as soon as the window has loaded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Ali.BLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 配货单（发票）：每个订单（包裹）一节，列出店铺、买家、收件人、物流与商品行，预览后打印；
    /// printAtOnce 为 true 时打开即打印。
    /// </summary>
    public partial class PrintInvoiceView
    {
        private readonly FlowDocument _document;

        public PrintInvoiceView(List<PrintOrderInfo> invoices, bool printAtOnce)
        {
            InitializeComponent();
            // A null list gives an empty document instead of an error.
            _document = CreateDocument(invoices ?? new List<PrintOrderInfo>());
            viewer.Document = _document;
            if (printAtOnce)
            {
                // Printing waits for Loaded so the print dialog appears after the window is shown;
                // Print_Click does not use the null event args.
                Loaded += (s, e) => Print_Click(this, null);
            }
        }

        private static FlowDocument CreateDocument(List<PrintOrderInfo> invoices)
        {
            var document = new FlowDocument { FontSize = 12, PagePadding = new Thickness(30) };
            foreach (var invoice in invoices)
            {
                // Blocks is empty only before the first header is added, so only later invoices
                // get a page break.
                var head = new Paragraph { BreakPageBefore = document.Blocks.Count > 0 };
                head.Inlines.Add(new Bold(new Run(string.Format("{0}  订单号：{1}  包裹号：{2}", invoice.ShopName, invoice.OrderId, invoice.PackageId))));
                head.Inlines.Add(new LineBreak());
                head.Inlines.Add(new Run(string.Format("买家：{0}  收件人：{1}", invoice.Buyer, invoice.Receiver)));
                head.Inlines.Add(new LineBreak());
                head.Inlines.Add(new Run(string.Format("物流：{0} {1}  运单号：{2}", invoice.LogisticsComplany, invoice.ChannelName, invoice.TrackNumber)));
                // The remark line appears when either remark has text; the blank one just leaves
                // an empty slot in the format.
                if (!string.IsNullOrWhiteSpace(invoice.Remark) || !string.IsNullOrWhiteSpace(invoice.SellerRemark))
                {
                    head.Inlines.Add(new LineBreak());
                    head.Inlines.Add(new Run(string.Format("备注：{0} {1}", invoice.Remark, invoice.SellerRemark)));
                }
                document.Blocks.Add(head);

                var table = new Table { CellSpacing = 0 };
                var rows = new TableRowGroup();
                // The header row holds six column titles, and each product row supplies its values
                // in the same order.
                rows.Rows.Add(Row(true, "SKU", "商品", "规格", "数量", "单价", "库位"));
                foreach (var product in invoice.ProductInfos ?? new List<PrintOrderProductInfo>())
                {
                    // Price uses two decimals, so 12.5 prints as 12.50. A null product list gives
                    // a table with only the header row.
                    rows.Rows.Add(Row(false, product.Sku, product.ProductName, product.Specification, product.Quantity.ToString(), product.Price.ToString("0.00"), product.InventoryPositions));
                }
                table.RowGroups.Add(rows);
                document.Blocks.Add(table);
                document.Blocks.Add(new Paragraph(new Run(string.Format("合计数量：{0}", invoice.TotalCount))));
            }
            return document;
        }

        private static TableRow Row(bool isHeader, params string[] cells)
        {
            var row = new TableRow();
            foreach (var text in cells)
            {
                // Null cell text becomes an empty run, so every row keeps all its cells.
                var paragraph = new Paragraph(new Run(text ?? string.Empty));
                if (isHeader)
                    paragraph.FontWeight = FontWeights.Bold;
                // Only the bottom edge gets a thin gray line, giving ruled rows without vertical
                // borders.
                row.Cells.Add(new TableCell(paragraph) { BorderThickness = new Thickness(0, 0, 0, 0.5), BorderBrush = System.Windows.Media.Brushes.Gray });
            }
            return row;
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() == true)
            {
                // The window title is used as the name of the print job.
                dialog.PrintDocument(((IDocumentPaginatorSource)_document).DocumentPaginator, Title);
            }
        }
    }
}
