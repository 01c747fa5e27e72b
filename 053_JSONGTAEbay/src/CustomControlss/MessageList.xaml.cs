/*
 * Renders the upload result of one EbayItemBusinessProduct into a FlowDocument. Setting
 * ItemsSource calls Load. Load writes a header paragraph with the item ID, the title and a
 * coloured upload status. If there are any errors, it adds one entry per error, with the error
 * code, a coloured severity and the short and long messages. If there are any fees, it builds a
 * five-column table with one bordered row per fee and the total on the last row. Load only adds
 * blocks, so every call appends to whatever the document already holds.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using JSON.GTA.Ebay.Entity;
using System.Windows.Media;
using JSON.GTA.Ebay;

namespace JSON.GTA.Ebay.CustomControlss
{
    /// <summary>
    /// 刊登错误消息列表
    /// </summary>
    public partial class MessageList : UserControl
    {
        /// <summary>
        /// UIPropertyMetadata registers ItemsSourceChanged as the change callback, so assigning a
        /// product renders it straight away.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(EbayItemBusinessProduct), typeof(MessageList), new UIPropertyMetadata(ItemsSourceChanged));
        /// <summary>
        /// 数据源
        /// </summary>
        public EbayItemBusinessProduct ItemsSource
        {
            get { return (EbayItemBusinessProduct)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void ItemsSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MessageList message = (MessageList)sender;
            EbayItemBusinessProduct product = (EbayItemBusinessProduct)e.NewValue;
            message.Load(product);
        }

        public MessageList()
        {
            InitializeComponent();
        }

        public void Load(EbayItemBusinessProduct product)
        {
            // The status label ends the first run, and the status text itself is added after it as
            // a separate bold run so that it can be coloured.
            Paragraph pg1 = new Paragraph(new Run(string.Format("产品编号：{0}\r\n产品标题：{1}\r\n发布状态：", product.ItemID, product.Title)));
            pg1.LineHeight = 1;
            Run run1 = new Run(DisplayHelper.GetDisplayName(product.UploadMessage));
            run1.FontWeight = FontWeights.Bold;
            // Success is shown in green and Failed in red, and any other status keeps the default
            // foreground.
            if (product.UploadMessage == UploadMessageType.Success)
            {
                run1.Foreground = Brushes.Green;
            }
            else if (product.UploadMessage == UploadMessageType.Failed)
            {
                run1.Foreground = Brushes.Red;
            }

            pg1.Inlines.Add(run1);
            this.document.Blocks.Add(pg1);

            #region 刊登错误的列表
            // The error section appears only when Errors is non-null and has at least one entry.
            if (product.Errors != null && product.Errors.Length > 0)
            {
                // The first error is written into this heading paragraph, so the heading and the
                // first error share one block.
                Paragraph pg2 = new Paragraph(new Run("刊登信息："));
                pg2.LineHeight = 1;
                document.Blocks.Add(pg2);
                foreach (EbayErrorMessage msg in product.Errors)
                {
                    Run run = new Run(string.Format("错误编号：{0}                      错误级别：",msg.ErrorCode));
                    Run run2 = new Run(DisplayHelper.GetDisplayName(msg.SeverityCode));
                    run2.FontWeight = FontWeights.Bold;
                    // Only Error severity is shown in red, and other severities keep the default
                    // colour.
                    if (msg.SeverityCode == SeverityCodeType.Error)
                    {
                        run2.Foreground = Brushes.Red;
                    }
                    Run run1_1 = new Run(string.Format("\r\n                 错误消息：{0}\r\n                 消息明细：{1}", msg.ShortMessage, msg.LongMessage));

                    // pg2 is cleared after the first error is written, so each later error takes
                    // the else branch.
                    if (pg2 != null)
                    {
                        pg2.Inlines.Add(run);
                        pg2.Inlines.Add(run2);
                        pg2.Inlines.Add(run1_1);
                        document.Blocks.Add(pg2);
                        pg2 = null;
                    }
                    else
                    {
                        // Each later error gets its own paragraph with LineHeight 5, and the
                        // leading spaces indent it under the first error's text.
                        Paragraph temp = new Paragraph();
                        temp.LineHeight = 5;
                        temp.Inlines.Add("                 ");
                        temp.Inlines.Add(run);
                        temp.Inlines.Add(run2);
                        temp.Inlines.Add(run1_1);
                        document.Blocks.Add(temp);
                    }
                }
            }
            #endregion

            #region 刊登费用列表
            // The fee table appears only when Fee is non-null and has at least one entry.
            if (product.Fee != null && product.Fee.Length > 0)
            {
                // FindResource throws if ContentBorderBrush is not defined in the application
                // resources.
                System.Windows.Media.Brush borderbrush = (System.Windows.Media.Brush)Application.Current.FindResource("ContentBorderBrush");
                Paragraph titlePara = new Paragraph(new Run(string.Format("刊登总价：  {0}  {1}\r\n费用明细：", product.TotalFee, product.Currency)));
                titlePara.LineHeight = 1;
                // The table draws only its right edge. Each cell draws its left and top edges, and
                // the last fee row adds a bottom edge, which together close the grid.
                Table table = new Table() { BorderBrush = borderbrush, BorderThickness = new Thickness(0, 0, 1, 0) };
                table.CellSpacing = 0;
                TableColumn colum1 = new TableColumn();
                TableColumn colum2 = new TableColumn();
                TableColumn colum3 = new TableColumn();
                TableColumn colum4 = new TableColumn();
                TableColumn colum5 = new TableColumn();

                // The first column is fixed at 60 units, and the other four columns are left at
                // their default width.
                colum1.Width = new GridLength(60);
                table.Columns.Add(colum1);
                table.Columns.Add(colum2);
                table.Columns.Add(colum3);
                table.Columns.Add(colum4);
                table.Columns.Add(colum5);

                // The header row has an unbordered label cell, then bordered headings for the fee
                // name, the fee and the promotional discount, and an empty bordered fifth cell.
                TableRow row = new TableRow();
                TableCell cell1 = new TableCell(new Paragraph(new Run("刊登费用：")));
                TableCell cell2 = new TableCell(new Paragraph(new Run("收费功能"))) { BorderBrush = borderbrush, BorderThickness = new Thickness(1, 1, 0, 0) };
                TableCell cell3 = new TableCell(new Paragraph(new Run("费用"))) { BorderBrush = borderbrush, BorderThickness = new Thickness(1, 1, 0, 0) };
                TableCell cell4 = new TableCell(new Paragraph(new Run("优惠价格"))) { BorderBrush = borderbrush, BorderThickness = new Thickness(1, 1, 0, 0) };
                TableCell cell5 = new TableCell(new Paragraph(new Run())) { BorderBrush = borderbrush, BorderThickness = new Thickness(1, 1, 0, 0) };
                row.Cells.Add(cell1);
                row.Cells.Add(cell2);
                row.Cells.Add(cell3);
                row.Cells.Add(cell4);
                row.Cells.Add(cell5);

                TableRowGroup rowGroup = new TableRowGroup();
                rowGroup.Rows.Add(row);

                for (int i = 0; i < product.Fee.Length; i++)
                {
                    Thickness border;
                    // With three fees, rows 0 and 1 get the border (1,1,0,0) and row 2 gets
                    // (1,1,0,1), which draws the table's bottom line.
                    if (i != product.Fee.Length - 1)
                    {
                        border = new Thickness(1, 1, 0, 0);
                    }
                    else
                    {
                        border = new Thickness(1, 1, 0, 1);
                    }
                    row = new TableRow();
                    // The first cell of each data row stays empty, so the fee label appears only
                    // once, in the header row.
                    cell1 = new TableCell(new Paragraph(new Run()));
                    cell2 = new TableCell(new Paragraph(new Run(product.Fee[i].Name))) { BorderBrush = borderbrush, BorderThickness = border };
                    cell3 = new TableCell(new Paragraph(new Run(string.Format("{0} {1}", product.Fee[i].Fee, product.Currency)))) { BorderBrush = borderbrush, BorderThickness = border };
                    cell4 = new TableCell(new Paragraph(new Run(string.Format("{0} {1}", product.Fee[i].PromotionalDiscount, product.Currency)))) { BorderBrush = borderbrush, BorderThickness = border };
                    // The fifth column stays empty on every row except the last, which shows the
                    // total fee with its currency.
                    if (i != product.Fee.Length - 1)
                    {
                        cell5 = new TableCell(new Paragraph(new Run())) { BorderBrush = borderbrush, BorderThickness = border };
                    }
                    else
                    {
                        cell5 = new TableCell(new Paragraph(new Run(string.Format("总费用：{0} {1}", product.TotalFee, product.Currency)))) { BorderBrush = borderbrush, BorderThickness = border };
                    }
                    row.Cells.Add(cell1);
                    row.Cells.Add(cell2);
                    row.Cells.Add(cell3);
                    row.Cells.Add(cell4);
                    row.Cells.Add(cell5);
                    rowGroup.Rows.Add(row);
                }

                // A single row group holds the header row followed by one row per fee, in array
                // order.
                table.RowGroups.Add(rowGroup);
                document.Blocks.Add(table); 
            }
            #endregion
        }
    }
}
