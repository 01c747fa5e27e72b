/*
 * Lays out order products as iTextSharp PDF tables, with one public method per label layout. Each
 * public method walks order.OrderProducts and starts a new PdfPTable with a header block whenever
 * a table is full. A table is full after a fixed number of products, or, in the two
 * custom-template layouts, once the summed row heights pass a limit. Each finished table goes onto
 * a fresh page of the caller's Document, which must already be open and is not closed here. The
 * private CreateParagraph, CreateImage and CreateTableCell helpers build every element from the
 * shared font field and small byte enums whose values match iTextSharp's style, alignment and
 * border constants.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using JSON.GTA.Caching;
using JSON.GTA.Entity.CaiNiao;
using System;
using System.IO;
using System.Linq;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// Holds no state besides the font built at construction, so the public Print methods can be
    /// called in any order and repeatedly on the same instance, each writing one order into the
    /// Document it is given.
    /// </summary>
    public class CaiNiaoPdfHelper
    {
        /// <summary>
        /// 字体类型
        /// </summary>
        private readonly BaseFont _fontFamily = BaseFont.CreateFont($"{Path.Combine(AppUtility.ExecPath, "MSYH.TTC")},0", BaseFont.IDENTITY_H, BaseFont.NOT_EMBEDDED);
        #region 功能

        /// <summary>
        /// 字体样式
        /// </summary>
        [Flags]
        private enum FontStyle : byte
        {
            /// <summary>
            /// Each value equals the matching iTextSharp Font style constant (NORMAL 0, BOLD 1,
            /// ITALIC 2, UNDERLINE 4, STRIKETHRU 8), so CreateParagraph can cast it straight to
            /// int. Being flags, Bold | Italic gives 3, which iTextSharp reads as bold italic.
            /// </summary>
            Normal = 0,
            Bold = 1,
            Italic = 2,
            Underline = 4,
            Strikethru = 8
        }

        /// <summary>
        /// 对齐方式
        /// </summary>
        private enum TextAlignment : byte
        {
            /// <summary>
            /// The values equal iTextSharp's Element.ALIGN_LEFT, ALIGN_CENTER and ALIGN_RIGHT (0,
            /// 1, 2), so the (int) cast in CreateParagraph yields a valid paragraph alignment.
            /// </summary>
            Left = 0,
            Center = 1,
            Reight = 2
        }

        /// <summary>
        /// 创建段落文本
        /// </summary>
        private Paragraph CreateParagraph(string text, float fontSize, FontStyle fontStyle, TextAlignment alignment)
        {
            // Every other CreateParagraph overload ends here. The leading, or line height, is 1.2
            // times the font size, so a 9 point paragraph gets 10.8 between baselines and a 12
            // point quantity gets 14.4. All text uses the instance's _fontFamily, so the Chinese
            // labels render with the same face as product data.
            return new Paragraph(fontSize * 1.2f, text, new Font(_fontFamily, fontSize, (int)fontStyle))
            {
                Alignment = (int)alignment
            };
        }

        /// <summary>
        /// 创建段落文本
        /// </summary>
        private Paragraph CreateParagraph(string text, float fontSize, TextAlignment alignment)
        {
            // Fills in FontStyle.Normal and keeps the caller's size and alignment.
            return CreateParagraph(text, fontSize, FontStyle.Normal, alignment);
        }

        /// <summary>
        /// 创建段落文本
        /// </summary>
        private Paragraph CreateParagraph(string text, TextAlignment alignment)
        {
            // Fills in 9 points and Normal. Nine is the default size used throughout the layouts
            // below.
            return CreateParagraph(text, 9, FontStyle.Normal, alignment);
        }

        /// <summary>
        /// 创建段落文本
        /// </summary>
        private Paragraph CreateParagraph(string text, FontStyle fontStyle)
        {
            // Passes through the three-argument overload to pick up the 9 point default and left
            // alignment.
            return CreateParagraph(text, fontStyle, TextAlignment.Left);
        }

        /// <summary>
        /// 创建段落文本
        /// </summary>
        private Paragraph CreateParagraph(string text, FontStyle fontStyle, TextAlignment alignment)
        {
            return CreateParagraph(text, 9, fontStyle, alignment);
        }

        /// <summary>
        /// 创建段落文本
        /// </summary>
        private Paragraph CreateParagraph(string text, float fontSize)
        {
            // Left alignment and Normal style are the defaults for a sized paragraph, for example
            // the 8 point header lines in the custom-template layouts.
            return CreateParagraph(text, fontSize, FontStyle.Normal, TextAlignment.Left);
        }

        /// <summary>
        /// 创建段落文本
        /// </summary>
        private Paragraph CreateParagraph(string text, float fontSize, FontStyle fontStyle)
        {
            return CreateParagraph(text, fontSize, fontStyle, TextAlignment.Left);
        }

        /// <summary>
        /// 创建段落文本
        /// </summary>
        private Paragraph CreateParagraph(string text)
        {
            // Resolves in two hops: CreateParagraph(text, 9), then CreateParagraph(text, 9,
            // Normal, Left).
            return CreateParagraph(text, 9);
        }

        /// <summary>
        /// 创建图片
        /// </summary>
        private Image CreateImage(string imageFile, float width, float height)
        {
            // Unlike the two-argument CreateImage, this overload neither checks that the file
            // exists nor catches a failure from Image.GetInstance, so any loading error reaches
            // the caller.
            var image = Image.GetInstance(imageFile);
            image.Alignment = Image.ALIGN_CENTER;
            // Scales to exactly width by height without keeping the aspect ratio, so a 200 by 100
            // source asked for 50 by 50 comes out square.
            image.ScaleAbsolute(width, height); //绝对的设定图片的高宽
            return image;
        }

        /// <summary>
        /// 创建图片
        /// </summary>
        private Image CreateImage(string imageFile, float maxValue)
        {
            // A missing file skips straight to the null return at the end. The product loops pass
            // in the path they get from ImageDownloader.GetCacheFile.
            if (File.Exists(imageFile))
            {
                try
                {
                    var image = Image.GetInstance(imageFile);
                    image.Alignment = Image.ALIGN_CENTER;
                    float width;
                    float height;
                    // Fits the longer side to maxValue and keeps the aspect ratio. With a 200 by
                    // 100 image and maxValue 52, width becomes 52 and height 100 * 52 / 200 = 26.
                    if (image.PlainWidth > image.PlainHeight)
                    {
                        height = image.PlainHeight * maxValue / image.PlainWidth;
                        width = maxValue;
                    }
                    else
                    {
                        // Portrait and square images land here. A 100 by 200 image with maxValue
                        // 52 gives width 26 and height 52, and a square one gives 52 by 52.
                        width = image.PlainWidth * maxValue / image.PlainHeight;
                        height = maxValue;
                    }
                    image.ScaleAbsolute(width, height); //绝对的设定图片的高宽
                    return image;
                }
                catch (Exception)
                {
                }
            }
            // Reached when the file is absent or when Image.GetInstance or the scaling throws,
            // because the catch swallows the exception. Callers receive null rather than an image.
            return null;
        }

        /// <summary>
        /// 边框
        /// </summary>
        [Flags]
        private enum Border : byte
        {
            /// <summary>
            /// The single-edge values equal iTextSharp's Rectangle TOP, BOTTOM, LEFT and RIGHT
            /// border constants (1, 2, 4, 8), so a cast to int sets PdfPCell.Border directly. The
            /// named combinations are their sums: RightBottom 10 = 8 + 2, TopRightBottom 11 = 1 + 8
            /// + 2, LeftRightBottom 14 = 4 + 8 + 2, and All 15.
            /// </summary>
            None = 0,
            Top = 1,
            Bottom = 2,
            Left = 4,
            Right = 8,
            /// <summary>
            /// 右下
            /// </summary>
            RightBottom = 10,
            /// <summary>
            /// 右上下
            /// </summary>
            TopRightBottom = 11,
            /// <summary>
            /// 左右下
            /// </summary>
            LeftRightBottom = 14,
            All = 15
        }

        /// <summary>
        /// 创建表格
        /// </summary>
        private PdfPCell CreateTableCell(int colspan, int rowspan, int paddingTop, Border boder)
        {
            // Spans must be at least 1. Zero or negative colspan or rowspan throws, naming the
            // offending parameter, before any cell is built.
            if (colspan <= 0)
                throw new ArgumentNullException(nameof(colspan));
            if (rowspan <= 0)
                throw new ArgumentNullException(nameof(rowspan));
            // Cell content sits at the bottom of each cell, so short text in a tall fixed-height
            // cell, such as the 45 high quantity cell, lines up with the cell's lower border.
            return new PdfPCell
            {
                Rowspan = rowspan,//跨行
                Colspan = colspan,//跨列
                Border = (int)boder,
                PaddingTop = paddingTop,//上边距
                VerticalAlignment = Element.ALIGN_BOTTOM
            };
        }

        /// <summary>
        /// 创建表格
        /// </summary>
        private PdfPCell CreateTableCell(int colspan, int rowspan, Border boder)
        {
            // Passes -1 as paddingTop, and that value is assigned unchanged to
            // PdfPCell.PaddingTop.
            return CreateTableCell(colspan, rowspan, -1, boder);
        }

        /// <summary>
        /// 创建表格
        /// </summary>
        private PdfPCell CreateTableCell(int colspan, int rowspan, int paddingTop)
        {
            // RightBottom is the default edge set. Neighbouring cells then draw each shared line
            // once: a cell draws its right and bottom edges, and the row above or the cell to its
            // left supplies the rest. The layouts use LeftRightBottom for first-column cells and
            // TopRightBottom for header cells to close the outer frame.
            return CreateTableCell(colspan, rowspan, paddingTop, Border.RightBottom);
        }

        /// <summary>
        /// 创建表格
        /// </summary>
        private PdfPCell CreateTableCell(int colspan, int rowspan)
        {
            return CreateTableCell(colspan, rowspan, Border.RightBottom);
        }

        /// <summary>
        /// 创建表格
        /// </summary>
        private PdfPCell CreateTableCell(Border boder)
        {
            // Single-cell shortcut with a chosen border, used for header cells and the
            // custom-template content cells.
            return CreateTableCell(1, 1, boder);
        }

        /// <summary>
        /// 创建表格
        /// </summary>
        private PdfPCell CreateTableCell()
        {
            // A 1 by 1 cell with the RightBottom default, reached through the two-argument
            // overload.
            return CreateTableCell(1, 1);
        }
        #endregion

        #region 菜鸟面单

        #region 商品,数量
        /// <summary>
        /// Three-column layout: header, then three table rows per product, then an optional
        /// barcode. Products are split into tables of four. Every table, including the first, is
        /// added only after document.NewPage(), so each starts on its own page. index and
        /// packetCount only appear in the "index-packetCount" header label.
        /// </summary>
        public void PrintProAndQuantity(Document document, CaiNiaoPrintSetting setting, CaiNiaoPrintOrder order, int index, int packetCount)
        {
            // Stays null until the first product opens a table. The null checks below depend on
            // this to tell "nothing built yet" apart from "a table is waiting to be flushed".
            PdfPTable PdfTable = null;
            PdfPCell cell;
            // Four products per table. Each product takes three rows, so a table holds the header
            // plus twelve product rows.
            var numPerPage = 4;  //小票机每页商品数量
            var pageCount = (order.OrderProducts.Length + numPerPage - 1) / numPerPage;  //总页数
            for (int i = 0; i < order.OrderProducts.Length; i++)
            {
                // True for i = 0, 4, 8, and so on. With nine products, tables open at 0, 4 and 8,
                // holding products 0–3, 4–7 and 8 plus the barcode.
                if (i % numPerPage == 0)
                {
                    // When a table is already full, it is written out before the next one replaces
                    // it. The last table is never flushed here; the code after the loop writes it.
                    if (PdfTable != null)
                    {
                        document.NewPage();
                        document.Add(PdfTable);
                    }
                    // Column widths are relative (25 : 80 : 20), and the table takes 95% of the
                    // page's usable width.
                    PdfTable = new PdfPTable(3);
                    PdfTable.WidthPercentage = 95;
                    PdfTable.SetWidths(new float[] { 25, 80, 20 });

                    //#1
                    cell = CreateTableCell(3, 1, Border.None);
                    // The print time spans all three columns with no border. Each table carries
                    // it, so every page shows the moment that table was built.
                    cell.PaddingTop = 5;
                    cell.AddElement(CreateParagraph($"打印时间：{DateTime.Now}"));
                    PdfTable.AddCell(cell);

                    //#2
                    cell = CreateTableCell(1, 1, Border.All);
                    // The first header cell is fully boxed and shows the index and packetCount
                    // arguments. For example, index 2 and packetCount 5 print "2-5".
                    cell.AddElement(CreateParagraph($"{index}-{packetCount}", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);

                    //#3
                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    cell.AddElement(CreateParagraph("SKU + 规格", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);

                    //#4
                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    cell.AddElement(CreateParagraph($"每单数量", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);
                }

                // Each product fills a 3 by 3 block: image down column 1, the name across columns
                // 2–3 on the first row, then the SKU block in column 2 beside the quantity and
                // unit stacked in column 3.
                var product = order.OrderProducts[i];

                //#1
                cell = CreateTableCell(1, 3, Border.LeftRightBottom);
                // The image cell spans three rows and is the only one with a left border, since it
                // forms the table's left edge. With a blank ImageUrl the cell is added empty so
                // the grid still lines up.
                if (!string.IsNullOrWhiteSpace(product.ImageUrl))
                {
                    // The longer image side is capped at 52. CreateImage returns null when the
                    // cached file is missing or unreadable, and that result is passed to
                    // AddElement as is.
                    cell.AddElement(CreateImage(ImageDownloader.GetCacheFile(product.ImageUrl), 52));
                }
                PdfTable.AddCell(cell);

                //#2
                cell = CreateTableCell(2, 1);
                // A fixed 30 height keeps the name row a constant size, so long names do not
                // stretch the block; text beyond that height is not shown.
                cell.FixedHeight = 30f;
                cell.AddElement(CreateParagraph(product.ProductName, 9, FontStyle.Bold));
                PdfTable.AddCell(cell);

                //#3
                cell = CreateTableCell(1, 2);
                // This cell spans two rows in column 2. Each line is added only when its field is
                // non-blank. The trade names are joined with two spaces, and the check is made on
                // TradeNameCN alone.
                if (!string.IsNullOrWhiteSpace(product.TradeNameCN))
                {
                    cell.AddElement(CreateParagraph(product.TradeNameCN + "  " + product.TradeNameEN, 9, FontStyle.Bold));
                }
                if (!string.IsNullOrWhiteSpace(product.Sku))
                {
                    cell.AddElement(CreateParagraph(product.Sku, 9, FontStyle.Bold));
                }
                if (!string.IsNullOrWhiteSpace(product.AnalyzeSku))
                {
                    cell.AddElement(CreateParagraph(product.AnalyzeSku, 9));
                }
                PdfTable.AddCell(cell);

                //#4
                cell = CreateTableCell(1, 1);
                // The quantity cell is fixed at 45 high and printed at 12 point bold, filling row
                // 2 of column 3 beside the SKU block.
                cell.FixedHeight = 45;
                cell.AddElement(CreateParagraph(product.Quantity.ToString(), 12, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);

                //#4
                cell = CreateTableCell(1, 1);
                // The unit cell completes the product block on row 3 of column 3, with a fixed
                // height of 15.
                cell.FixedHeight = 15;
                cell.AddElement(CreateParagraph(product.Unit, 9, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);
            }

            //#5 条码
            if (setting.SelectBarcode != CaiNiaoBarcode.None)
            {
                // The barcode defaults to the order id. Only the OrderIDAndTrackingNumberBarcode
                // setting switches it to the tracking number, and any other value except None
                // keeps the order id.
                var barcode = order.OrderId;
                if (setting.SelectBarcode == CaiNiaoBarcode.OrderIDAndTrackingNumberBarcode)
                {
                    barcode = order.TrackingNumber;
                }
                // A blank order id or tracking number adds no barcode row at all, instead of an
                // empty one.
                if (!string.IsNullOrWhiteSpace(barcode))
                {
                    // A borderless four-column span with 10 of top padding that holds the barcode
                    // built by ItextsharpPdf.CreateBarCode. It is appended to whichever table is
                    // currently open, so it follows the order's last product.
                    cell = CreateTableCell(4, 1, 10, Border.None);
                    cell.AddElement(ItextsharpPdf.CreateBarCode(barcode, 45, true));
                    PdfTable.AddCell(cell);
                }
            }
            // Writes the last table, which the loop never flushes, on its own page.
            if (PdfTable != null)
            {
                document.NewPage();
                document.Add(PdfTable);
            }
        }
        #endregion

        #region 商品,数量,合并统计
        /// <summary>
        /// Same flow as PrintProAndQuantity, with a fourth column for the total quantity and five
        /// products per table instead of four.
        /// </summary>
        public void PrintProAndQuantityAndMerge(Document document, CaiNiaoPrintSetting setting, CaiNiaoPrintOrder order, int index, int packetCount)
        {
            PdfPTable PdfTable = null;
            PdfPCell cell;
            // Five products at three rows each, so fifteen product rows follow the header in each
            // table.
            var numPerPage = 5;  //小票机每页商品数量
            var pageCount = (order.OrderProducts.Length + numPerPage - 1) / numPerPage;  //总页数
            for (var i = 0; i < order.OrderProducts.Length; i++)
            {
                if (i % numPerPage == 0)
                {
                    if (PdfTable != null)
                    {
                        document.NewPage();
                        document.Add(PdfTable);
                    }
                    PdfTable = new PdfPTable(4);
                    PdfTable.WidthPercentage = 95;
                    // Four relative columns, 25 : 60 : 20 : 20. The fourth column holds the total
                    // quantity.
                    PdfTable.SetWidths(new float[] { 25, 60, 20, 20 });

                    //#1
                    cell = CreateTableCell(4, 1, Border.None);
                    cell.PaddingTop = 5;
                    cell.AddElement(CreateParagraph($"打印时间：{DateTime.Now}"));
                    PdfTable.AddCell(cell);

                    //#2
                    cell = CreateTableCell(1, 1, Border.All);
                    cell.AddElement(CreateParagraph($"{index}-{packetCount}", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);

                    //#3
                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    cell.AddElement(CreateParagraph("SKU + 规格", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);

                    //#4
                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    cell.AddElement(CreateParagraph($"每单数量", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);

                    //#5
                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    // This header cell labels the extra total-quantity column.
                    cell.AddElement(CreateParagraph($"总数量", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);
                }

                // Block per product: image down column 1; name across columns 2–4; then the SKU
                // block in column 2 with the per-order quantity and total side by side, and the
                // unit spanning columns 3–4 below them.
                var product = order.OrderProducts[i];

                //#1
                cell = CreateTableCell(1, 3, Border.LeftRightBottom);
                if (!string.IsNullOrWhiteSpace(product.ImageUrl))
                {
                    cell.AddElement(CreateImage(ImageDownloader.GetCacheFile(product.ImageUrl), 52));
                }
                PdfTable.AddCell(cell);

                //#2
                cell = CreateTableCell(3, 1);
                cell.FixedHeight = 30f;
                cell.AddElement(CreateParagraph(product.ProductName, 9, FontStyle.Bold));
                PdfTable.AddCell(cell);

                //#3
                cell = CreateTableCell(1, 2);
                if (!string.IsNullOrWhiteSpace(product.TradeNameCN))
                {
                    cell.AddElement(CreateParagraph(product.TradeNameCN + "  " + product.TradeNameEN, 9, FontStyle.Bold));

                }
                if (!string.IsNullOrWhiteSpace(product.Sku))
                {
                    cell.AddElement(CreateParagraph(product.Sku, 9, FontStyle.Bold));
                }
                if (!string.IsNullOrWhiteSpace(product.AnalyzeSku))
                {
                    cell.AddElement(CreateParagraph(product.AnalyzeSku, 9));
                }
                PdfTable.AddCell(cell);

                //#4
                cell = CreateTableCell(1, 1);
                cell.FixedHeight = 45;
                cell.AddElement(CreateParagraph(product.Quantity.ToString(), 12, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);

                //#5
                cell = CreateTableCell(1, 1);
                // A TotalQuantity of zero or less prints "-", so 0 and negative totals look the
                // same. This cell has no fixed height and takes the row height set by the 45 high
                // quantity cell beside it.
                cell.AddElement(CreateParagraph(product.TotalQuantity <= 0 ? "-" : product.TotalQuantity.ToString(), 12, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);

                //#6
                cell = CreateTableCell(2, 1);
                cell.FixedHeight = 15;
                // The unit spans columns 3–4 under both quantities.
                cell.AddElement(CreateParagraph(product.Unit, 9, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);
            }

            //#6 条码
            if (setting.SelectBarcode != CaiNiaoBarcode.None)
            {
                var barcode = order.OrderId;
                if (setting.SelectBarcode == CaiNiaoBarcode.OrderIDAndTrackingNumberBarcode)
                {
                    barcode = order.TrackingNumber;
                }
                // As in the other layouts, a blank barcode value skips the row.
                if (!string.IsNullOrWhiteSpace(barcode))
                {
                    cell = CreateTableCell(4, 1, 10, Border.None);
                    cell.AddElement(ItextsharpPdf.CreateBarCode(barcode, 45, true));
                    PdfTable.AddCell(cell);
                }
            }
            if (PdfTable != null)
            {
                document.NewPage();
                document.Add(PdfTable);
            }
        }
        #endregion

        #region 商品,库存,合并统计
        /// <summary>
        /// Inventory variant with five columns: image, SKU plus inventory name, storage positions,
        /// per-order quantity and total quantity. Each product takes only two rows, so six products
        /// fit in each table.
        /// </summary>
        public void PrintProAndInvertoryAndMerge(Document document, CaiNiaoPrintSetting setting, CaiNiaoPrintOrder order, int index, int packetCount)
        {
            PdfPTable PdfTable = null;
            PdfPCell cell;
            // Six products at two rows each gives twelve product rows per table.
            var numPerPage = 6;  //小票机每页商品数量

            for (var i = 0; i < order.OrderProducts.Length; i++)
            {
                if (i % numPerPage == 0)
                {
                    if (PdfTable != null)
                    {
                        document.NewPage();
                        document.Add(PdfTable);
                    }
                    PdfTable = new PdfPTable(5);
                    PdfTable.WidthPercentage = 95;
                    // Five relative columns, 25 : 45 : 25 : 15 : 15. The two 15-wide quantity
                    // columns are narrow, which is why one header label below drops to 6 point.
                    PdfTable.SetWidths(new float[] { 25, 45, 25, 15, 15 });

                    //#1
                    cell = CreateTableCell(5, 1, Border.None);
                    cell.PaddingTop = 5;
                    cell.AddElement(CreateParagraph($"打印时间：{DateTime.Now}"));
                    PdfTable.AddCell(cell);

                    //#2
                    cell = CreateTableCell(1, 1, Border.All);
                    cell.AddElement(CreateParagraph($"{index}-{packetCount}", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);

                    //#3
                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    cell.AddElement(CreateParagraph("SKU + 库存简述", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);

                    //#4
                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    cell.AddElement(CreateParagraph("仓位", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);

                    //#5
                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    // Set at 6 point, the smallest text in this layout, to fit the narrow fourth
                    // column.
                    cell.AddElement(CreateParagraph($"每单数量", 6, TextAlignment.Center));
                    PdfTable.AddCell(cell);

                    //#6
                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    cell.AddElement(CreateParagraph($"总数量", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);
                }

                // Block per product: image, SKU/inventory and positions each span both rows in
                // columns 1–3. Quantity and total fill columns 4–5 of the first row, and the unit
                // spans columns 4–5 on the second.
                var product = order.OrderProducts[i];

                //#1
                cell = CreateTableCell(1, 2, Border.LeftRightBottom);
                // The first-column image cell spans two rows here, matching the two-row product
                // block.
                if (!string.IsNullOrWhiteSpace(product.ImageUrl))
                {
                    cell.AddElement(CreateImage(ImageDownloader.GetCacheFile(product.ImageUrl), 52));
                }
                PdfTable.AddCell(cell);

                //#2
                cell = CreateTableCell(1, 2);
                // SKU in bold and inventory name in normal weight, each added only when non-blank,
                // so a product with neither leaves the cell empty.
                if (!string.IsNullOrWhiteSpace(product.Sku))
                {
                    cell.AddElement(CreateParagraph(product.Sku, 9, FontStyle.Bold));
                }
                if (!string.IsNullOrWhiteSpace(product.InventoryName))
                {
                    cell.AddElement(CreateParagraph(product.InventoryName, 9));
                }
                PdfTable.AddCell(cell);

                //#3
                cell = CreateTableCell(1, 2);
                // Unlike the SKU cell, the storage positions are added without a blank check.
                cell.AddElement(CreateParagraph(product.InventoryPositions, 9, FontStyle.Bold));
                PdfTable.AddCell(cell);

                //#4
                cell = CreateTableCell(1, 1);
                cell.FixedHeight = 45;
                cell.AddElement(CreateParagraph(product.Quantity.ToString(), 12, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);

                //#5
                cell = CreateTableCell(1, 1);
                cell.FixedHeight = 15;
                // The same "-" rule as elsewhere for a TotalQuantity of zero or less.
                cell.AddElement(CreateParagraph(product.TotalQuantity <= 0 ? "-" : product.TotalQuantity.ToString(), 12, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);

                //#6
                cell = CreateTableCell(2, 1);
                cell.FixedHeight = 15;
                // The unit spans both quantity columns on the product's second row.
                cell.AddElement(CreateParagraph(product.Unit, 9, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);
            }

            //#6 条码
            if (setting.SelectBarcode != CaiNiaoBarcode.None)
            {
                var barcode = order.OrderId;
                if (setting.SelectBarcode == CaiNiaoBarcode.OrderIDAndTrackingNumberBarcode)
                {
                    barcode = order.TrackingNumber;
                }
                if (!string.IsNullOrWhiteSpace(barcode))
                {
                    cell = CreateTableCell(4, 1, 10, Border.None);
                    cell.AddElement(ItextsharpPdf.CreateBarCode(barcode, 45, true));
                    PdfTable.AddCell(cell);
                }
            }
            if (PdfTable != null)
            {
                document.NewPage();
                document.Add(PdfTable);
            }
        }
        #endregion

        #region 商品,自定义内容,合并面单
        /// <summary>
        /// Custom-template layout that pages by measured height rather than by a product count.
        /// Each product's text comes from setting.TmplContent with placeholders replaced. Tables
        /// are split once their summed row heights pass 425.19684, and i2 numbers the resulting
        /// pieces of one order. Unlike PrintProAndCustom, the barcode row is added after every
        /// product, not once at the end, and the header also shows the order count.
        /// </summary>
        public void PrintProAndCustomMerge(Document document, CaiNiaoPrintSetting setting, CaiNiaoPrintOrder order, int index, int packetCount)
        {
            PdfPTable PdfTable = null;
            PdfPCell cell;
            // The summed row height of the open table, recomputed after each product and tested at
            // the start of the next one.
            var height = 0f;
            // Counts the tables produced for this order, starting at 1. It is printed as the third
            // part of the header label.
            var i2 = 1;
            for (var i1 = 0; i1 < order.OrderProducts.Length; i1++)
            {
                // A new table starts for the first product, or when the previous product pushed
                // the table past the height limit. Because the test runs only at the start of an
                // iteration, growth from the final product is never tested.
                if (i1 == 0 || height > 425.19684f)
                {
                    if (PdfTable != null)
                    {
                        // Moves the overflowing content to the next table. The last row of the
                        // full table is removed and i1 is stepped back, so the body below rebuilds
                        // the previous product on the new table before the loop's i1++ moves on.
                        // For example, with heights 300 after A and 450 after B, entering C's turn
                        // flushes a table ending with A and redraws B at the top of piece 2.
                        i2++;
                        PdfTable.Rows.RemoveAt(PdfTable.Rows.Count - 1);
                        i1--;
                        document.NewPage();
                        document.Add(PdfTable);
                    }
                    PdfTable = new PdfPTable(2);
                    PdfTable.WidthPercentage = 95;
                    PdfTable.SetWidths(new float[] { 25, 100 });
                    // Setting a total width in points lets iTextSharp compute row heights before
                    // the table is placed, and the MaxHeights sum used for paging depends on that.
                    PdfTable.TotalWidth = 268;

                    //#2 表格加订单号
                    cell = CreateTableCell(2, 1, Border.None);
                    cell.PaddingTop = 5;
                    // The header line, at 8 point, reads index-packetCount-piece, shop name,
                    // current time and the order count. Example: "3-10-2 …" is the second piece of
                    // order 3 of 10.
                    cell.AddElement(CreateParagraph($"{index}-{packetCount}-{i2} {order.ShopName} {DateTime.Now}  订单数：{packetCount}", 8));
                    PdfTable.AddCell(cell);

                    //#3
                    if (setting.PrintTrack && setting.PrintOrderId)
                    {
                        cell = CreateTableCell(2, 1, Border.None);
                        cell.AddElement(CreateParagraph($"订单号：{order.OrderId} 运单号{order.TrackingNumber}", 8));
                        PdfTable.AddCell(cell);
                    }
                    else if (setting.PrintTrack)
                    {
                        cell = CreateTableCell(2, 1, Border.None);
                        cell.AddElement(CreateParagraph($"运单号{order.TrackingNumber}", 8));
                        PdfTable.AddCell(cell);
                    }
                    else if (setting.PrintOrderId)
                    {
                        cell = CreateTableCell(2, 1, Border.None);
                        cell.AddElement(CreateParagraph($"订单号：{order.OrderId}", 8));
                        PdfTable.AddCell(cell);
                    }

                    //#3
                    if (i1 == 0 && setting.IsPrintOrderRemark)
                    {
                        cell = CreateTableCell(2, 1, Border.All);
                        cell.AddElement(CreateParagraph($"本地备注：{order.OrderRemark}", 9));
                        PdfTable.AddCell(cell);
                    }
                }

                // Builds the product's text by replacing each Keywords placeholder in the
                // template, in the order listed. String.Replace removes a placeholder outright
                // when the new value is null, so a null Price (through ?.ToString()) or a null
                // field simply drops its placeholder. The print time uses the "yyyy-MM-dd
                // HH:mm:ss" format.
                var newContent = setting.TmplContent //分行
                .Replace(Keywords.ProductRemark, order.OrderProducts[i1].Remark)
                .Replace(Keywords.ProductAttr, order.OrderProducts[i1].AnalyzeSku)
                .Replace(Keywords.ProductID, order.OrderProducts[i1].ProductId)
                .Replace(Keywords.ProductName, order.OrderProducts[i1].ProductName)
                .Replace(Keywords.ProductQuantity, order.OrderProducts[i1].Quantity.ToString())
                .Replace(Keywords.ProductSku, order.OrderProducts[i1].Sku)
                .Replace(Keywords.ProductUnit, order.OrderProducts[i1].Unit)
                .Replace(Keywords.InventoryName, order.OrderProducts[i1].InventoryName)
                .Replace(Keywords.InventoryPositions, order.OrderProducts[i1].InventoryPositions)
                .Replace(Keywords.TradeNameCN, order.OrderProducts[i1].TradeNameCN)
                .Replace(Keywords.TradeNameEN, order.OrderProducts[i1].TradeNameEN)
                .Replace(Keywords.ProductUnitPrice, order.OrderProducts[i1].Price?.ToString())
                .Replace(Keywords.SendLogistics, order.OrderProducts[i1].Logistics)
                .Replace(Keywords.PrintLabelTime, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
                .Replace(Keywords.StoreName, order.ShopName)
                .Replace(Keywords.OrderMemo, order.OrderMemo)
                .Replace(Keywords.OrderType, order.OrderType)
                .Replace(Keywords.OrderID, order.OrderId)
                .Replace(Keywords.LocalRemark, order.OrderRemark);

                // With images on, the product takes two cells in one row: a boxed image cell with
                // 5 of padding and a text cell whose border leaves out its left edge, since the
                // image cell already draws it. Without images, one boxed cell spans both columns.
                if (setting.IsPrintImage)//分列
                {
                    cell = CreateTableCell(1, 1, Border.All);
                    if (!string.IsNullOrWhiteSpace(order.OrderProducts[i1].ImageUrl))
                    {
                        // Images here are capped at 50 on the longer side rather than the 52 used
                        // in the grid layouts.
                        cell.AddElement(CreateImage(ImageDownloader.GetCacheFile(order.OrderProducts[i1].ImageUrl), 50));
                    }
                    cell.Padding = 5f;
                    PdfTable.AddCell(cell);

                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    cell.AddElement(CreateParagraph(newContent));
                    PdfTable.AddCell(cell);
                }
                else
                {
                    cell = CreateTableCell(2, 1, Border.All);
                    cell.AddElement(CreateParagraph(newContent));
                    PdfTable.AddCell(cell);
                }

                //#6 条码
                if (setting.SelectBarcode != CaiNiaoBarcode.None)
                {
                    // Same choice as in the other layouts: the order id unless the setting selects
                    // the tracking number.
                    var barcode = order.OrderId;
                    if (setting.SelectBarcode == CaiNiaoBarcode.OrderIDAndTrackingNumberBarcode)
                    {
                        barcode = order.TrackingNumber;
                    }
                    if (!string.IsNullOrWhiteSpace(barcode))
                    {
                        // The barcode row is appended inside the product loop, so it repeats after
                        // every product and counts toward the measured height.
                        cell = CreateTableCell(4, 1, 10, Border.None);
                        cell.AddElement(ItextsharpPdf.CreateBarCode(barcode, 45, true));
                        PdfTable.AddCell(cell);
                    }
                }
                // Sums each row's MaxHeights, the height iTextSharp computed for that row at the
                // width set above. The result decides whether the next product starts a new table.
                height = PdfTable.Rows.Select(s => s.MaxHeights).Sum();
            }

            // Writes the last table, which is still open after the loop.
            if (PdfTable != null)
            {
                document.NewPage();
                document.Add(PdfTable);
            }
        }
        #endregion

        #region 商品,备注,合并统计
        /// <summary>
        /// Remark layout with five columns: image, name/SKU, per-order quantity, total quantity and
        /// product remark. The order remark appears in a boxed strip under the header of every
        /// table, and five products fit in each table.
        /// </summary>
        public void PrintProAndRemarkMerge(Document document, CaiNiaoPrintSetting setting, CaiNiaoPrintOrder order, int index, int packetCount)
        {
            PdfPTable PdfTable = null;
            PdfPCell cell;
            var numPerPage = 5;  //小票机每页商品数量
            var pageCount = (order.OrderProducts.Length + numPerPage - 1) / numPerPage;  //总页数
            for (var i = 0; i < order.OrderProducts.Length; i++)
            {
                if (i % numPerPage == 0)
                {
                    if (PdfTable != null)
                    {
                        document.NewPage();
                        document.Add(PdfTable);
                    }
                    PdfTable = new PdfPTable(5);
                    PdfTable.WidthPercentage = 95;
                    // Relative widths 25 : 60 : 8 : 12 : 20. The 8 and 12 columns are narrow, so
                    // the quantities below are printed at 6 point with their label on the line
                    // above.
                    PdfTable.SetWidths(new float[] { 25, 60, 8, 12, 20 });


                    //#0
                    cell = CreateTableCell(5, 1, Border.None);
                    cell.PaddingTop = 5;
                    // Header text at 6 point: the index-packetCount label, shop name and print
                    // time on one line across all five columns.
                    cell.AddElement(CreateParagraph($"{index}-{packetCount}    {order.ShopName} 打印时间：{DateTime.Now}", 6));
                    PdfTable.AddCell(cell);

                    //#1
                    cell = CreateTableCell(5, 1, Border.All);
                    // The remark strip is 15 high when the order remark is blank and 45 otherwise.
                    // The paragraph is added either way, so a blank remark leaves an empty strip.
                    if (string.IsNullOrWhiteSpace(order.OrderRemark))
                    {
                        cell.FixedHeight = 15;
                    }
                    else
                    {
                        cell.FixedHeight = 45;
                    }
                    cell.AddElement(CreateParagraph(order.OrderRemark, 9, FontStyle.Normal));
                    PdfTable.AddCell(cell);
                }

                // Block per product: image down column 1; name across columns 2–4; the remark down
                // column 5 for all three rows; the SKU block down column 2 for rows 2–3; per-order
                // quantity and total in columns 3–4 of row 2; the unit across columns 3–4 of row
                // 3.
                var product = order.OrderProducts[i];

                //#1
                cell = CreateTableCell(1, 3, Border.LeftRightBottom);
                if (!string.IsNullOrWhiteSpace(product.ImageUrl))
                {
                    cell.AddElement(CreateImage(ImageDownloader.GetCacheFile(product.ImageUrl), 52));
                }
                PdfTable.AddCell(cell);

                //#2
                cell = CreateTableCell(3, 1);
                // Fixed at 25 high, with the name at 8 point so longer names fit the narrower row.
                cell.FixedHeight = 25f;
                cell.AddElement(CreateParagraph(product.ProductName, 8));
                PdfTable.AddCell(cell);

                //#3
                cell = CreateTableCell(1, 3);
                // The product remark spans all three rows of the last column and is added without
                // a blank check.
                cell.AddElement(CreateParagraph(product.Remark, 9, FontStyle.Bold));
                PdfTable.AddCell(cell);

                //#4
                cell = CreateTableCell(1, 2);
                if (!string.IsNullOrWhiteSpace(product.Sku))
                {
                    cell.AddElement(CreateParagraph(product.Sku, 9, FontStyle.Bold));
                }
                if (!string.IsNullOrWhiteSpace(product.AnalyzeSku))
                {
                    cell.AddElement(CreateParagraph(product.AnalyzeSku, 9));
                }
                PdfTable.AddCell(cell);

                //#5
                cell = CreateTableCell(1, 1);
                cell.FixedHeight = 50;
                // Label and value in one cell, split by a CRLF. For example, a Quantity of 3
                // prints "每单数量" with "3" beneath it.
                cell.AddElement(CreateParagraph($"每单数量\r\n{product.Quantity}", 6, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);

                //#6
                cell = CreateTableCell(1, 1);
                cell.FixedHeight = 50;
                // A total of zero or less prints "-" with no label; otherwise the label and the
                // number appear on two lines.
                cell.AddElement(CreateParagraph(product.TotalQuantity <= 0 ? "-" : $"总数量\r\n{product.TotalQuantity}", 6, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);

                //#7
                cell = CreateTableCell(2, 1);
                cell.FixedHeight = 15;
                // The unit spans both quantity columns on the block's last row.
                cell.AddElement(CreateParagraph(product.Unit, 9, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);
            }

            //#6 条码
            if (setting.SelectBarcode != CaiNiaoBarcode.None)
            {
                var barcode = order.OrderId;
                if (setting.SelectBarcode == CaiNiaoBarcode.OrderIDAndTrackingNumberBarcode)
                {
                    barcode = order.TrackingNumber;
                }
                if (!string.IsNullOrWhiteSpace(barcode))
                {
                    cell = CreateTableCell(4, 1, 10, Border.None);
                    cell.AddElement(ItextsharpPdf.CreateBarCode(barcode, 45, true));
                    PdfTable.AddCell(cell);
                }
            }
            if (PdfTable != null)
            {
                document.NewPage();
                document.Add(PdfTable);
            }
        }
        #endregion

        #region 商品,备注
        /// <summary>
        /// Same remark layout as PrintProAndRemarkMerge, without the total column: four columns,
        /// five products per table, with the order remark strip under each table's header.
        /// </summary>
        public void PrintProAndRemark(Document document, CaiNiaoPrintSetting setting, CaiNiaoPrintOrder order, int index, int packetCount)
        {
            PdfPTable PdfTable = null;
            PdfPCell cell;
            var numPerPage = 5;  //小票机每页商品数量
            var pageCount = (order.OrderProducts.Length + numPerPage - 1) / numPerPage;  //总页数
            for (var i = 0; i < order.OrderProducts.Length; i++)
            {
                if (i % numPerPage == 0)
                {
                    if (PdfTable != null)
                    {
                        document.NewPage();
                        document.Add(PdfTable);
                    }
                    PdfTable = new PdfPTable(4);
                    PdfTable.WidthPercentage = 95;
                    // Relative widths 25 : 60 : 20 : 20. Column 3 holds quantity and unit, and
                    // column 4 the product remark.
                    PdfTable.SetWidths(new float[] { 25, 60, 20, 20 });


                    //#0
                    cell = CreateTableCell(4, 1, Border.None);
                    cell.PaddingTop = 5;
                    // Header line at 9 point, compared with 6 in the merge variant, because it
                    // spans only four columns.
                    cell.AddElement(CreateParagraph($"{index}-{packetCount}    {order.ShopName} 打印时间：{DateTime.Now}", 9));
                    PdfTable.AddCell(cell);

                    //#1
                    cell = CreateTableCell(4, 1, Border.All);
                    // Same rule as the merge variant: a 15 high strip for a blank order remark, 45
                    // otherwise.
                    if (string.IsNullOrWhiteSpace(order.OrderRemark))
                    {
                        cell.FixedHeight = 15;
                    }
                    else
                    {
                        cell.FixedHeight = 45;
                    }
                    cell.AddElement(CreateParagraph(order.OrderRemark, 9, FontStyle.Normal));
                    PdfTable.AddCell(cell);
                }

                // Block per product: image down column 1; name across columns 2–3; remark down
                // column 4 for all three rows; SKU block down column 2; quantity then unit stacked
                // in column 3.
                var product = order.OrderProducts[i];

                //#1
                cell = CreateTableCell(1, 3, Border.LeftRightBottom);
                if (!string.IsNullOrWhiteSpace(product.ImageUrl))
                {
                    cell.AddElement(CreateImage(ImageDownloader.GetCacheFile(product.ImageUrl), 52));
                }
                PdfTable.AddCell(cell);

                //#2
                cell = CreateTableCell(2, 1);
                cell.FixedHeight = 25f;
                cell.AddElement(CreateParagraph(product.ProductName, 8));
                PdfTable.AddCell(cell);

                //#3
                cell = CreateTableCell(1, 3);
                cell.AddElement(CreateParagraph(product.Remark, 9, FontStyle.Bold));
                PdfTable.AddCell(cell);

                //#4
                cell = CreateTableCell(1, 2);
                if (!string.IsNullOrWhiteSpace(product.Sku))
                {
                    cell.AddElement(CreateParagraph(product.Sku, 9, FontStyle.Bold));
                }
                if (!string.IsNullOrWhiteSpace(product.AnalyzeSku))
                {
                    cell.AddElement(CreateParagraph(product.AnalyzeSku, 9));
                }
                PdfTable.AddCell(cell);

                //#5
                cell = CreateTableCell(1, 1);
                cell.FixedHeight = 50;
                // Plain quantity at 12 point bold in a fixed 50 high cell. There is no label here,
                // unlike the merge variant's 6 point text.
                cell.AddElement(CreateParagraph(product.Quantity.ToString(), 12, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);

                //#6
                cell = CreateTableCell(1, 1);
                cell.FixedHeight = 15;
                // The unit cell is a single 15 high cell under the quantity in column 3.
                cell.AddElement(CreateParagraph(product.Unit, 9, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);
            }

            //#6 条码
            if (setting.SelectBarcode != CaiNiaoBarcode.None)
            {
                var barcode = order.OrderId;
                if (setting.SelectBarcode == CaiNiaoBarcode.OrderIDAndTrackingNumberBarcode)
                {
                    barcode = order.TrackingNumber;
                }
                if (!string.IsNullOrWhiteSpace(barcode))
                {
                    cell = CreateTableCell(4, 1, 10, Border.None);
                    cell.AddElement(ItextsharpPdf.CreateBarCode(barcode, 45, true));
                    PdfTable.AddCell(cell);
                }
            }
            if (PdfTable != null)
            {
                document.NewPage();
                document.Add(PdfTable);
            }
        }
        #endregion

        #region 商品,库存
        /// <summary>
        /// Inventory variant without the total column: per-order quantity and unit beside the
        /// SKU/inventory name and storage positions, six products per table.
        /// </summary>
        public void PrintProAndInvertory(Document document, CaiNiaoPrintSetting setting, CaiNiaoPrintOrder order, int index, int packetCount)
        {
            PdfPTable PdfTable = null;
            PdfPCell cell;
            var numPerPage = 6;  //小票机每页商品数量
            for (var i = 0; i < order.OrderProducts.Length; i++)
            {
                if (i % numPerPage == 0)
                {
                    if (PdfTable != null)
                    {
                        document.NewPage();
                        document.Add(PdfTable);
                    }
                    PdfTable = new PdfPTable(4);
                    PdfTable.WidthPercentage = 95;
                    // Four relative columns, 25 : 45 : 25 : 15.
                    PdfTable.SetWidths(new float[] { 25, 45, 25, 15 });

                    //#1
                    cell = CreateTableCell(5, 1, Border.None);
                    cell.PaddingTop = 5;
                    cell.AddElement(CreateParagraph($"打印时间：{DateTime.Now}"));
                    PdfTable.AddCell(cell);

                    //#2
                    cell = CreateTableCell(1, 1, Border.All);
                    cell.AddElement(CreateParagraph($"{index}-{packetCount}", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);

                    //#3
                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    cell.AddElement(CreateParagraph("SKU + 库存简述", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);

                    //#4
                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    cell.AddElement(CreateParagraph("仓位", 9, TextAlignment.Center));
                    PdfTable.AddCell(cell);

                    //#5
                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    // The quantity header uses 7 point to fit the 15-wide last column.
                    cell.AddElement(CreateParagraph($"每单数量", 7, TextAlignment.Center));
                    PdfTable.AddCell(cell);
                }

                // Each product fills two rows: image, SKU/inventory and positions span both rows
                // of columns 1–3, and the quantity fills column 4 of the first row.
                var product = order.OrderProducts[i];

                //#1
                cell = CreateTableCell(1, 2, Border.LeftRightBottom);
                if (!string.IsNullOrWhiteSpace(product.ImageUrl))
                {
                    cell.AddElement(CreateImage(ImageDownloader.GetCacheFile(product.ImageUrl), 52));
                }
                PdfTable.AddCell(cell);

                //#2
                cell = CreateTableCell(1, 2);
                if (!string.IsNullOrWhiteSpace(product.Sku))
                {
                    cell.AddElement(CreateParagraph(product.Sku, 9, FontStyle.Bold));
                }
                if (!string.IsNullOrWhiteSpace(product.InventoryName))
                {
                    cell.AddElement(CreateParagraph(product.InventoryName, 9));
                }
                PdfTable.AddCell(cell);

                //#3
                cell = CreateTableCell(1, 2);
                // Storage positions are printed in bold without a blank check, so a null or empty
                // value gives an empty paragraph.
                cell.AddElement(CreateParagraph(product.InventoryPositions, 9, FontStyle.Bold));
                PdfTable.AddCell(cell);

                //#4
                cell = CreateTableCell(1, 1);
                // The quantity cell is fixed at 45 high with 12 point bold text.
                cell.FixedHeight = 45;
                cell.AddElement(CreateParagraph(product.Quantity.ToString(), 12, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);

                //#7
                cell = CreateTableCell(2, 1);
                // The unit cell, 15 high and spanning two columns, is added after the quantity.
                cell.FixedHeight = 15;
                cell.AddElement(CreateParagraph(product.Unit, 9, FontStyle.Bold, TextAlignment.Center));
                PdfTable.AddCell(cell);
            }

            //#6 条码
            if (setting.SelectBarcode != CaiNiaoBarcode.None)
            {
                var barcode = order.OrderId;
                if (setting.SelectBarcode == CaiNiaoBarcode.OrderIDAndTrackingNumberBarcode)
                {
                    barcode = order.TrackingNumber;
                }
                if (!string.IsNullOrWhiteSpace(barcode))
                {
                    cell = CreateTableCell(4, 1, 10, Border.None);
                    cell.AddElement(ItextsharpPdf.CreateBarCode(barcode, 45, true));
                    PdfTable.AddCell(cell);
                }
            }
            if (PdfTable != null)
            {
                document.NewPage();
                document.Add(PdfTable);
            }
        }
        #endregion

        #region 商品,自定义内容
        /// <summary>
        /// Custom-template layout paged by height, like PrintProAndCustomMerge. The differences:
        /// the header leaves out the order count, and the optional barcode is added once, after the
        /// loop, to the last table. Each product adds exactly one content row, so the row removed
        /// on overflow is that product's own content row, which is then rebuilt on the next table.
        /// </summary>
        public void PrintProAndCustom(Document document, CaiNiaoPrintSetting setting, CaiNiaoPrintOrder order, int index, int packetCount)
        {
            PdfPTable PdfTable = null;
            PdfPCell cell;
            var height = 0f;
            var i2 = 1;
            for (var i1 = 0; i1 < order.OrderProducts.Length; i1++)
            {
                // A new table opens for the first product, or once the summed row heights passed
                // 425.19684 after the previous product.
                if (i1 == 0 || height > 425.19684f)
                {
                    if (PdfTable != null)
                    {
                        // Bumps the piece number, drops the last row (the product that
                        // overflowed), steps i1 back so the same product is redrawn on the new
                        // table, then writes the full table on a fresh page.
                        i2++;
                        PdfTable.Rows.RemoveAt(PdfTable.Rows.Count - 1);
                        i1--;
                        document.NewPage();
                        document.Add(PdfTable);
                    }
                    PdfTable = new PdfPTable(2);
                    PdfTable.WidthPercentage = 95;
                    PdfTable.SetWidths(new float[] { 25, 100 });
                    // A fixed total width of 268 lets the row heights be measured while the table
                    // is still being built.
                    PdfTable.TotalWidth = 268;

                    //#2 表格加订单号
                    cell = CreateTableCell(2, 1, Border.None);
                    cell.PaddingTop = 5;
                    // Header at 8 point: index-packetCount-piece, shop name and current time.
                    cell.AddElement(CreateParagraph($"{index}-{packetCount}-{i2} {order.ShopName} {DateTime.Now}", 8));
                    PdfTable.AddCell(cell);

                    //#3
                    if (setting.PrintTrack && setting.PrintOrderId)
                    {
                        cell = CreateTableCell(2, 1, Border.None);
                        cell.AddElement(CreateParagraph($"订单号：{order.OrderId} 运单号{order.TrackingNumber}", 8));
                        PdfTable.AddCell(cell);
                    }
                    else if (setting.PrintTrack)
                    {
                        cell = CreateTableCell(2, 1, Border.None);
                        cell.AddElement(CreateParagraph($"运单号{order.TrackingNumber}", 8));
                        PdfTable.AddCell(cell);
                    }
                    else if (setting.PrintOrderId)
                    {
                        cell = CreateTableCell(2, 1, Border.None);
                        cell.AddElement(CreateParagraph($"订单号：{order.OrderId}", 8));
                        PdfTable.AddCell(cell);
                    }

                    //#3
                    if (i1 == 0 && setting.IsPrintOrderRemark)
                    {
                        cell = CreateTableCell(2, 1, Border.All);
                        cell.AddElement(CreateParagraph($"本地备注：{order.OrderRemark}", 9));
                        PdfTable.AddCell(cell);
                    }
                }

                // Every Keywords placeholder in the template is replaced by the matching product
                // or order value. A null replacement deletes the placeholder; Price goes through
                // ?.ToString(), so a missing price also deletes it.
                var newContent = setting.TmplContent //分行
               .Replace(Keywords.ProductRemark, order.OrderProducts[i1].Remark)
               .Replace(Keywords.ProductAttr, order.OrderProducts[i1].AnalyzeSku)
               .Replace(Keywords.ProductID, order.OrderProducts[i1].ProductId)
               .Replace(Keywords.ProductName, order.OrderProducts[i1].ProductName)
               .Replace(Keywords.ProductQuantity, order.OrderProducts[i1].Quantity.ToString())
               .Replace(Keywords.ProductSku, order.OrderProducts[i1].Sku)
               .Replace(Keywords.ProductUnit, order.OrderProducts[i1].Unit)
               .Replace(Keywords.InventoryName, order.OrderProducts[i1].InventoryName)
               .Replace(Keywords.InventoryPositions, order.OrderProducts[i1].InventoryPositions)
               .Replace(Keywords.TradeNameCN, order.OrderProducts[i1].TradeNameCN)
               .Replace(Keywords.TradeNameEN, order.OrderProducts[i1].TradeNameEN)
               .Replace(Keywords.ProductUnitPrice, order.OrderProducts[i1].Price?.ToString())
               .Replace(Keywords.SendLogistics, order.OrderProducts[i1].Logistics)
               .Replace(Keywords.PrintLabelTime, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"))
               .Replace(Keywords.StoreName, order.ShopName)
               .Replace(Keywords.OrderMemo, order.OrderMemo)
               .Replace(Keywords.OrderType, order.OrderType)
               .Replace(Keywords.OrderID, order.OrderId)
               .Replace(Keywords.LocalRemark, order.OrderRemark);

                // The image option splits the row into a boxed image cell and a text cell drawn
                // without its left edge. Otherwise the text spans both columns in a single boxed
                // cell.
                if (setting.IsPrintImage)
                {
                    cell = CreateTableCell(1, 1, Border.All);
                    if (!string.IsNullOrWhiteSpace(order.OrderProducts[i1].ImageUrl))
                    {
                        // Images here are capped at 50 on the longer side.
                        cell.AddElement(CreateImage(ImageDownloader.GetCacheFile(order.OrderProducts[i1].ImageUrl), 50));
                    }
                    cell.Padding = 5f;
                    PdfTable.AddCell(cell);

                    cell = CreateTableCell(1, 1, Border.TopRightBottom);
                    cell.AddElement(CreateParagraph(newContent));
                    PdfTable.AddCell(cell);
                }
                else
                {
                    cell = CreateTableCell(2, 1, Border.All);
                    cell.AddElement(CreateParagraph(newContent));
                    PdfTable.AddCell(cell);
                }

                // Recomputed after each product. The next iteration compares it with 425.19684 to
                // decide whether to split.
                height = PdfTable.Rows.Select(s => s.MaxHeights).Sum();
            }
            //#6 条码
            if (setting.SelectBarcode != CaiNiaoBarcode.None)
            {
                // Order id by default, or the tracking number under
                // OrderIDAndTrackingNumberBarcode.
                var barcode = order.OrderId;
                if (setting.SelectBarcode == CaiNiaoBarcode.OrderIDAndTrackingNumberBarcode)
                {
                    barcode = order.TrackingNumber;
                }
                if (!string.IsNullOrWhiteSpace(barcode))
                {
                    // The barcode follows the last product on the final table and does not count
                    // toward the height check, which has already finished.
                    cell = CreateTableCell(4, 1, 10, Border.None);
                    cell.AddElement(ItextsharpPdf.CreateBarCode(barcode, 45, true));
                    PdfTable.AddCell(cell);
                }
            }
            // Writes the final table on a new page.
            if (PdfTable != null)
            {
                document.NewPage();
                document.Add(PdfTable);
            }
        }
        #endregion

        #endregion
    }
}
