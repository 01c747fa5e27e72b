/*
 * Builds small square PDF packing slips for an order package and stamps a SKU summary onto an
 * existing label PDF, returning each result as a byte array taken from a MemoryStream. The many
 * CreateParagraph and CreateTableCell overloads only fill in defaults (9pt, normal, left-aligned,
 * right-and-bottom border) and funnel into one full-argument version, all sharing the single font
 * held in _fontFamily. Both invoice builders split the product list into fixed-size chunks; each
 * chunk gets its own table, and a finished table is added on a new page only when the next chunk
 * starts or after the loop ends. PrintService separately hands a PDF file path to a PdfPrintingNet
 * printer chosen by name.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Caching;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace JSON.GTA.Ali.BLL
{
    public class PdfHelper
    {
        /// <summary>
        /// Loaded once per instance from a font file beside the executable; the ",0" suffix selects
        /// the first face of the TrueType collection, and IDENTITY_H lets Unicode text such as the
        /// Chinese labels below be drawn. If the file is missing, constructing PdfHelper fails.
        /// </summary>
        private readonly BaseFont _fontFamily = BaseFont.CreateFont(string.Format("{0},0", Path.Combine(AppUtility.ExecPath, @"MSYH.TTC")), BaseFont.IDENTITY_H, false);

        /// <summary>
        /// Full-argument paragraph builder that every other overload calls. Line spacing is 1.2
        /// times the font size, so the default 9pt gives 10.8pt leading. The style and alignment
        /// enums are cast straight to int, so their values must stay equal to iTextSharp's Font
        /// style bits and Element alignment constants.
        /// </summary>
        private Paragraph CreateParagraph(string text, float fontSize, FontStyle fontStyle, TextAlignment alignment)
        {
            return new Paragraph(fontSize * 1.2f, text, new iTextSharp.text.Font(this._fontFamily, fontSize, (int)fontStyle)) { Alignment = (int)alignment };
        }
        private Paragraph CreateParagraph(string text, float fontSize, TextAlignment alignment)
        {
            return this.CreateParagraph(text, fontSize, FontStyle.Normal, alignment);
        }
        private Paragraph CreateParagraph(string text, TextAlignment alignment)
        {
            return this.CreateParagraph(text, 9f, FontStyle.Normal, alignment);
        }
        private Paragraph CreateParagraph(string text, FontStyle fontStyle)
        {
            return this.CreateParagraph(text, fontStyle, TextAlignment.Left);
        }
        private Paragraph CreateParagraph(string text, FontStyle fontStyle, TextAlignment alignment)
        {
            return this.CreateParagraph(text, 9f, fontStyle, alignment);
        }
        private Paragraph CreateParagraph(string text, float fontSize)
        {
            return this.CreateParagraph(text, fontSize, FontStyle.Normal, TextAlignment.Left);
        }
        private Paragraph CreateParagraph(string text, float fontSize, FontStyle fontStyle)
        {
            return this.CreateParagraph(text, fontSize, fontStyle, TextAlignment.Left);
        }
        private Paragraph CreateParagraph(string text)
        {
            return this.CreateParagraph(text, 9f);
        }
        /// <summary>
        /// Scales the image to exactly the given size, ignoring its aspect ratio; unlike the other
        /// overload, it does not check that the file exists or catch load errors.
        /// </summary>
        private iTextSharp.text.Image CreateImage(string imageFile, float width, float height)
        {
            var img = iTextSharp.text.Image.GetInstance(imageFile);
            img.Alignment = Element.ALIGN_CENTER;
            img.ScaleAbsolute(width, height);
            return img;
        }
        /// <summary>
        /// Fits the image inside a maxValue square by scaling its longer side to maxValue and
        /// keeping its aspect ratio. For example, 400x200 with max 50 becomes 50x25 and 200x400
        /// becomes 25x50; a square image takes the else branch and becomes 50x50. Returns null when
        /// the file is missing or cannot be loaded.
        /// </summary>
        private iTextSharp.text.Image CreateImage(string imageFile, float maxValue)
        {
            if (File.Exists(imageFile))
            {
                try
                {
                    var img = iTextSharp.text.Image.GetInstance(imageFile);
                    img.Alignment = Element.ALIGN_CENTER;

                    float nWidth, nHeight;
                    if (img.PlainWidth > img.PlainHeight)
                    {
                        nWidth = maxValue;
                        nHeight = img.PlainHeight * maxValue / img.PlainWidth;
                    }
                    else
                    {
                        nWidth = img.PlainWidth * maxValue / img.PlainHeight;
                        nHeight = maxValue;
                    }

                    img.ScaleAbsolute(nWidth, nHeight);
                    return img;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Flag values match iTextSharp's Rectangle border bits (top 1, bottom 2, left 4, right 8),
        /// so combinations cast directly to PdfPCell.Border.
        /// </summary>
        [Flags]
        private enum Border : byte
        {
            None=0,
            Top =1,
            Bottom=2,
            Left=4,
            Right=8,
            RightBottom = Right | Bottom,
            TopRightBottom = Top | Right | Bottom,
            LeftRightBottom=Left | Right | Bottom,
            All = Top | Bottom | Left | Right
        }

        /// <summary>
        /// Values match iTextSharp's Font style constants and can be OR-ed together.
        /// </summary>
        [Flags]
        private enum FontStyle : byte
        {
            Normal = 0,
            Bold = 1,
            Italic = 2,
            Underline = 4,
            Strikethru = 8
        }

        /// <summary>
        /// Values 0, 1 and 2 match Element's left, center and right alignment constants.
        /// </summary>
        private enum TextAlignment : byte
        {
            Left = 0,
            Center = 1,
            Reight = 2
        }

        /// <summary>
        /// Colspan and rowspan must be at least 1, otherwise an exception is thrown before any cell
        /// exists. Every cell is vertically centred; the overloads below that take a Border pass -1
        /// as the top padding, and the overloads without one use Border.RightBottom.
        /// </summary>
        private PdfPCell CreateTableCell(int colspan, int rowspan, int paddingTop, Border boder)
        {
            if (colspan <= 0)
            {
                throw new ArgumentNullException("colspan");
            }
            if (rowspan <= 0)
            {
                throw new ArgumentNullException("rowspan");
            }

            return new PdfPCell()
            {
                Rowspan = rowspan,
                Colspan = colspan,
                Border = (int)boder,
                PaddingTop = paddingTop,
                VerticalAlignment = Element.ALIGN_MIDDLE
            };
        }
        private PdfPCell CreateTableCell( int colspan, int rowspan, Border boder)
        {
            return this.CreateTableCell( colspan, rowspan, -1, boder);
        }
        private PdfPCell CreateTableCell( int colspan, int rowspan, int paddingTop)
        {
            return this.CreateTableCell( colspan, rowspan, paddingTop, Border.RightBottom);
        }

        private PdfPCell CreateTableCell(int colspan, int rowspan)
        {
            return this.CreateTableCell( colspan, rowspan, Border.RightBottom);
        }

        private PdfPCell CreateTableCell(Border boder)
        {
            return this.CreateTableCell( 1, 1, boder);
        }
        private PdfPCell CreateTableCell()
        {
            return this.CreateTableCell( 1, 1);
        }

        /// <summary>
        /// 创建面板
        /// </summary>
        public byte[] CreateInvoiceForOnline(OrderPacketInfo package, int index, int totalCount)
        {
            // The page is a square of 283.46 points per side, which is 100 mm at 72 points per
            // inch, with 5-point margins on every side.
            using (var ms = new MemoryStream())
            using (var document = new Document(new Rectangle(283.464566929f, 283.464566929f), 5, 5, 5, 5))
            {
                var writer = PdfWriter.GetInstance(document, ms);
                document.Open();
                PdfPTable table = null;
                PdfPCell cell = null;
                // Four products per page, so 9 products start tables at i = 0, 4 and 8 and produce
                // three pages.
                int maxItemCount = 4;


                for (var i = 0; i < package.PacketOrderProductList.Length; i++)
                {
                    // Starting a chunk first adds the previous chunk's finished table, so each
                    // table goes into the document only once all its rows exist.
                    if ((i % maxItemCount) == 0)
                    {
                        if (table != null)
                        {
                            document.NewPage();
                            document.Add(table);
                        }

                        table = new PdfPTable(4);
                        table.WidthPercentage = 100;
                        // Relative widths for the four columns. Each product row fills them as
                        // image (1), details (1) and quantity (colspan 2).
                        table.SetWidths(new float[] { 25f, 45f, 30f, 15f });


                        cell = this.CreateTableCell( 3, 1, Border.None);
                        // Only the first page gets the barcode, built from the first product's
                        // order ID; later pages keep an empty header cell so the row still spans
                        // three columns.
                        if (i == 0)
                        {
                            cell.AddElement(JSON.GTA.LogisticsNew.BLL.PdfHelper.CreateBarCode(package.PacketOrderProductList[0].OrderID.ToString()));
                        }
                        table.AddCell(cell);


                        cell = this.CreateTableCell(1, 1, Border.None);
                        // index and totalCount come from the caller and are the same on every page
                        // of this PDF, not a page count.
                        cell.AddElement(this.CreateParagraph(index + "/" + totalCount,  TextAlignment.Reight));
                        table.AddCell(cell);

                        cell = this.CreateTableCell(4, 1, Border.None);
                        cell.MinimumHeight = 18;

                        // Taken once per chunk, so each page header shows the time at which that
                        // page was built.
                        var now = DateTime.Now;
                        var time = now.ToString("yyyy-MM-dd HH:mm:ss");
                        cell.AddElement(this.CreateParagraph(string.Concat(package.PackageCode," ",package.TrackingNumber)));
                        cell.AddElement(this.CreateParagraph(package.ShipOrder.CurrentShop.Nickname + "  " + time));

                        table.AddCell(cell);


                    }

                    var item = package.PacketOrderProductList[i];

                    cell = this.CreateTableCell( 1, 1, Border.LeftRightBottom);
                    if (!string.IsNullOrWhiteSpace(item.Product?.ProductImageUrlFor200))
                    {
                        // The image comes from the local file that ImageDownloader.GetCacheFile
                        // returns for the 200px product URL, scaled to at most 50 points on its
                        // longer side.
                        cell.AddElement(this.CreateImage(ImageDownloader.GetCacheFile(item.Product?.ProductImageUrlFor200), 50));
                    }
                    table.AddCell(cell);


                    cell = this.CreateTableCell();
                    if (!string.IsNullOrWhiteSpace(item.StoreCode))
                    {
                        cell.AddElement(this.CreateParagraph(item.StoreCode, FontStyle.Bold));
                    }

                    // Shown if either the inventory position or the inventory name is present; the
                    // two are joined with two spaces.
                    if (!string.IsNullOrWhiteSpace(item?.Product?.InventoryPositions) || !string.IsNullOrWhiteSpace(item?.Product?.InventoryName))
                    {
                        cell.AddElement(this.CreateParagraph(item?.Product?.InventoryPositions + "  " + item?.Product?.InventoryName, FontStyle.Bold));
                    }



                    if (item.Product?.AnalyzeSku?.Length > 0)
                    {
                        foreach (var sku in item.Product.AnalyzeSku)
                        {
                            // One 8pt line per parsed SKU attribute, where a non-blank
                            // SelfDefineValue replaces the PValue.
                            cell.AddElement(this.CreateParagraph(sku.PName + " = " + (string.IsNullOrWhiteSpace(sku.SelfDefineValue) ? sku.PValue : sku.SelfDefineValue), 8));
                        }
                    }

                    table.AddCell(cell);

                    cell = this.CreateTableCell(2, 1);
                    // Height is fixed at 55 points whatever the quantity and remark text need.
                    cell.FixedHeight = 55;
                    cell.AddElement(this.CreateParagraph(item.Quantity.ToString() + " " + item.Product?.ShowProductUnit, FontStyle.Bold));
                    if (!string.IsNullOrWhiteSpace(item.Product?.Remark))
                    {
                        cell.AddElement(this.CreateParagraph(item.Product.Remark, 8));
                    }
                    table.AddCell(cell);

                    // Footer rows with the order memo, seller shipping channel and marks are added
                    // only after the last product, so they appear on the final page only.
                    if (i == package.PacketOrderProductList.Length - 1)
                    {
                        cell = this.CreateTableCell( 4, 1, Border.None);
                        cell.AddElement(this.CreateParagraph("后台备注：" + package.ShipOrder.Memo, 8));
                        table.AddCell(cell);

                        cell = this.CreateTableCell( 4, 1, Border.None);
                        cell.AddElement(this.CreateParagraph("卖家实际发货渠道：" + package.ShipOrder.SellerLogisticsWays, 8));
                        table.AddCell(cell);

                        cell = this.CreateTableCell( 4, 1, Border.None);
                        if (package.ShipOrder.Marks != null)
                        {
                            // Marks flagged IsCancel are left out, and the rest are joined with
                            // CRLF using each mark's ToString.
                            cell.AddElement(this.CreateParagraph(string.Join("\r\n", package.ShipOrder.Marks?.Where(s => !s.IsCancel)), 8));
                        }
                        table.AddCell(cell);
                    }
                }

                // Adds the last chunk's table, which the loop never reaches; with an empty product
                // list, table stays null and nothing is added.
                if (table != null)
                {
                    document.NewPage();
                    document.Add(table);
                }

                return ms.ToArray();
            }
        }

        /// <summary>
        /// Writes a line summarising the package's SKUs onto the over-content of the first page of
        /// an existing PDF. Where the line goes depends only on the page width.
        /// </summary>
        public byte[] AddPrintLableWithSku(byte[] datas, OrderPacketInfo package)
        {
            using (var reader = new PdfReader(datas))
            using (var ms = new MemoryStream())
            {
                using (var stamper = new PdfStamper(reader, ms))
                {
                    var pageNumber = 1;
                    var pcb = new ColumnText(stamper.GetOverContent(pageNumber));
                    // The width is truncated to an int and picks a fixed column rectangle
                    // (lower-left x, y, upper-right x, y) near the bottom of the page; 595 is the
                    // A4 width in points. Any other width returns the input bytes unchanged.
                    switch ((int)reader.GetPageSize(pageNumber).Width)
                    {
                        case 595:
                            pcb.SetSimpleColumn(new Rectangle(95, 0, 275, 245));
                            break;
                        case 284:
                            pcb.SetSimpleColumn(new Rectangle(0, 0, 284, 55));
                            break;
                        case 286:
                            pcb.SetSimpleColumn(new Rectangle(0, 0, 286, 59));
                            break;
                        case 297:
                            pcb.SetSimpleColumn(new Rectangle(0, 0, 100, 40));
                            break;
                        case 283:
                            pcb.SetSimpleColumn(new Rectangle(0, 0, 283, 40));
                            break;
                        case 226:
                            pcb.SetSimpleColumn(new Rectangle(0, 0, 220, 95));
                            break;
                        default: return datas;
                    }

                    var pTable = new PdfPTable(1);
                    pTable.WidthPercentage = 100;
                    var pCell = new PdfPCell();
                    pCell.FixedHeight = 40;
                    pCell.Border = 0;
                    pCell.VerticalAlignment = Element.ALIGN_BOTTOM;
                    // The header shows the total quantity, not the number of distinct lines. For
                    // example, store codes A and B with quantities 2 and 3 give "共5个sku：A * 2, B *
                    // 3".
                    pCell.AddElement(new Paragraph("共" + package.PacketOrderProductList.Sum(o => o.Quantity) + "个sku：" + string.Join(", ", package.PacketOrderProductList.Select(p => String.Format("{0} * {1}", p.StoreCode, p.Quantity))), new iTextSharp.text.Font(this._fontFamily, 9)));
                    pTable.AddCell(pCell);
                    pcb.AddElement(pTable);
                    // Go lays the table into the column chosen above; content that does not fit in
                    // that rectangle is not drawn.
                    pcb.Go();
                }
                // Read only after the stamper's using block has closed it, because closing the
                // stamper is what writes the stamped PDF into ms; MemoryStream.ToArray still works
                // after the stream is closed.
                return ms.ToArray();

            }
        }

        /// <summary>
        /// 使用同一页模板的创建面板
        /// </summary>
        public byte[] CreateInvoiceForOnline2(OrderPacketInfo package, int index, int totalCount)
        {
            using (var ms = new MemoryStream())
            using (var document = new Document(new Rectangle(283.464566929f, 283.464566929f), 5, 5, 5, 5))
            {
                var writer = PdfWriter.GetInstance(document, ms);
                document.Open();
                PdfPTable table = null;
                PdfPCell cell = null;
                // Eleven products per page. maxPages is a ceiling division, so 23 products give
                // (23 + 10) / 11 = 3 pages.
                int maxItemCount = 11;
                var maxPages = (package.PacketOrderProductList.Length + maxItemCount - 1) / maxItemCount;


                for (var i = 0; i < package.PacketOrderProductList.Length; i++)
                {
                    if ((i % maxItemCount) == 0)
                    {
                        if (table != null)
                        {
                            document.NewPage();
                            document.Add(table);
                        }

                        table = new PdfPTable(5);
                        table.WidthPercentage = 100;
                        // Relative widths for five columns. Each product row fills them as
                        // position (1), store code (1), inventory name (colspan 2) and quantity
                        // (1).
                        table.SetWidths(new float[] { 15f, 25f, 10f, 35f, 15f });
                        

                        cell = this.CreateTableCell(3, 1, Border.None);
                        cell.MinimumHeight = 16;
                        cell.AddElement(this.CreateParagraph("网店订单号:"+package.PackageCode, 8));
                        table.AddCell(cell);

                        cell = this.CreateTableCell(2, 1, Border.None);
                        // Page label: i / maxItemCount + 1 is the 1-based page number, shown with
                        // maxPages as the total.
                        cell.AddElement(this.CreateParagraph(string.Format("第{0}页/共{1}页", (i / maxItemCount + 1), maxPages), 9));
                        table.AddCell(cell);

                        // Tracking number, shop, payment time and print time appear only in the
                        // first page's header.
                        if (i == 0)
                        {

                            cell = this.CreateTableCell(3, 1, Border.None);
                            cell.MinimumHeight = 16;
                            cell.AddElement(this.CreateParagraph("运单号:" + package.TrackingNumber, 9));
                            table.AddCell(cell);


                            cell = this.CreateTableCell(2, 1, Border.None);
                            // The shop is shown through its ToString, not a named property.
                            cell.AddElement(this.CreateParagraph(string.Format("店铺名称:{0}", (package.ShipOrder.CurrentShop).ToString()), 9));
                            table.AddCell(cell);

                            cell = this.CreateTableCell(3, 1, Border.None);
                            cell.MinimumHeight = 16;
                            // With no payment time, the ?. yields null and only the label is
                            // printed.
                            cell.AddElement(this.CreateParagraph("付款时间:"+ package.ShipOrder.OrderPayTime?.ToString("yyyy-MM-dd HH:mm:ss"), 9));
                            table.AddCell(cell);

                            cell = this.CreateTableCell(2, 1, Border.None);
                            cell.AddElement(this.CreateParagraph(string.Format("打单时间:{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), 9));
                            table.AddCell(cell);

                        }

                    }

                    var item = package.PacketOrderProductList[i];

                    // Repeats the column header row at the start of every chunk, so each page has
                    // its own headings.
                    if (i % maxItemCount == 0)
                    {

                        cell = this.CreateTableCell(1 , 1, Border.All);
                        cell.AddElement(this.CreateParagraph("货位", 9, TextAlignment.Center));
                        cell.MinimumHeight = 16;
                        table.AddCell(cell);

                        cell = this.CreateTableCell(1 , 1, Border.All);
                        cell.MinimumHeight = 16;
                        cell.AddElement(this.CreateParagraph("规格编号", 9, TextAlignment.Center));
                        table.AddCell(cell);

                        cell = this.CreateTableCell(2, 1, Border.All);
                        cell.MinimumHeight = 16;
                        cell.AddElement(this.CreateParagraph("库存产品简要", 9, TextAlignment.Center));
                        table.AddCell(cell);

                        cell = this.CreateTableCell(1, 1, Border.All);
                        cell.MinimumHeight = 16;
                        cell.AddElement(this.CreateParagraph("数量", 9, TextAlignment.Center));
                        table.AddCell(cell);
                    }

                    cell = this.CreateTableCell(1, 1, Border.LeftRightBottom);
                    // Unlike the first invoice method, item.Product is not null-checked here, so
                    // every product line must carry a Product.
                    cell.AddElement(this.CreateParagraph(item.Product.InventoryPositions, 9, TextAlignment.Center));
                    cell.MinimumHeight = 16;
                    table.AddCell(cell);


                    cell = this.CreateTableCell(1, 1, Border.LeftRightBottom);
                    cell.MinimumHeight = 16;
                    cell.AddElement(this.CreateParagraph(item.StoreCode, 9, TextAlignment.Center));
                    table.AddCell(cell);

                    cell = this.CreateTableCell(2, 1, Border.LeftRightBottom);
                    cell.MinimumHeight = 16;
                    cell.AddElement(this.CreateParagraph(item.Product.InventoryName, 9, TextAlignment.Center));
                    table.AddCell(cell);

                    cell = this.CreateTableCell(1 , 1, Border.LeftRightBottom);
                    cell.MinimumHeight = 16;
                    cell.AddElement(this.CreateParagraph(item.Quantity.ToString(), 9, TextAlignment.Center));
                    table.AddCell(cell);

                    if (i == package.PacketOrderProductList.Length - 1)
                    {
                        cell = this.CreateTableCell( 5, 1, Border.None);
                        cell.MinimumHeight = 16;
                        // Marks are printed only when the IsEmptyAndGreaterThanZero extension
                        // accepts the list; cancelled marks are left out.
                        if (package.ShipOrder.Marks.IsEmptyAndGreaterThanZero())
                        {
                            cell.AddElement(this.CreateParagraph(string.Join("\r\n", package.ShipOrder.Marks?.Where(s => !s.IsCancel)), 8));
                        }

                        table.AddCell(cell);
                    }
                }



                // Adds the final chunk's table, as in CreateInvoiceForOnline.
                if (table != null)
                {
                    document.NewPage();
                    document.Add(table);
                }

                return ms.ToArray();
            }
        }
    }
    public class PrintService
    {
        /// <summary>
        /// One PdfPrint instance per service, built with two empty strings; the printer name is set
        /// in the constructor before any print.
        /// </summary>
        private PdfPrintingNet.PdfPrint pdfprint=new PdfPrintingNet.PdfPrint("","");
        public PrintService(string name)
        {
            pdfprint.PrinterName = name;
        }
        /// <summary>
        /// Prints the PDF at filePath on the configured printer and returns the library's status
        /// value unchanged.
        /// </summary>
        public PdfPrintingNet.PdfPrint.Status StartPrint(string filePath)
        {
            return pdfprint.Print(filePath, "");
        }
    }
}
