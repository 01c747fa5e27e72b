/*
 * Builds PDF documents for packing online shipments with iTextSharp and returns them as byte
 * arrays. A set of private overloads for paragraphs, images and table cells fills in default size
 * 9, normal style, left alignment and right-plus-bottom borders. On top of them,
 * CreateInvoiceForOnline lays out a 100 mm square picking list of up to four items per page, and
 * CreateInvoiceForOnline2 writes a single-cell summary of SKUs and total quantity.
 * AddPrintLableWithSku opens an existing label PDF and stamps the SKU list into a 40-point strip
 * along the bottom of its first page. Every method uses the one embedded-name font field, so
 * Chinese text renders.
 */
using System;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using JSON.GTA.Caching;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 物流Pdf操作类
    /// </summary>
    public class LogisticsPdfHelper
    {
        /// <summary>
        /// The numeric values match iTextSharp's Font style constants (NORMAL 0, BOLD 1, ITALIC 2,
        /// UNDERLINE 4, STRIKETHRU 8), so a combination can be cast to int and passed straight to
        /// Font.
        /// </summary>
        [Flags]
        enum FontStyle : byte
        {
            Normal = 0,
            Bold = 1,
            Italic = 2,
            Underline = 4,
            Strikethru = 8,
        }

        /// <summary>
        /// Values match iTextSharp's Element.ALIGN_LEFT, ALIGN_CENTER and ALIGN_RIGHT, which lets
        /// the cast to int in CreateParagraph work.
        /// </summary>
        enum TextAlignment : byte
        {
            Left = 0,
            Center = 1,
            Reight = 2,
        }

        /// <summary>
        /// Bit values match iTextSharp's Rectangle.TOP, BOTTOM, LEFT and RIGHT, so the combined
        /// members can be cast to int and assigned to PdfPCell.Border.
        /// </summary>
        [Flags]
        enum Border : byte
        {
            None = 0,
            Top = 1,
            Bottom = 2,
            Left = 4,
            Right = 8,
            RightBottom = Right | Bottom,
            TopRightBottom = Top | Right | Bottom,
            LeftRightBottom = Left | Right | Bottom,
            All = Top | Bottom | Left | Right
        }

        /// <summary>
        /// The ",0" suffix picks the first face inside the TrueType collection next to the
        /// executable. IDENTITY_H gives Unicode horizontal encoding, which CJK text needs, and
        /// NOT_EMBEDDED keeps the font out of the output file. The font file is read when the
        /// helper is constructed, so a missing file makes the constructor fail.
        /// </summary>
        readonly BaseFont _fontFamily =
            BaseFont.CreateFont(
                string.Format("{0},0",System.IO.Path.Combine(AppUtility.ExecPath, @"MSYH.TTC")), BaseFont.IDENTITY_H,
                BaseFont.NOT_EMBEDDED);

        Paragraph CreateParagraph(string text, float fontSize, FontStyle fontStyle, TextAlignment alignment)
        {
            // Leading is 1.2 times the font size, so 9 pt text gets 10.8 pt line spacing; the
            // enums are cast to iTextSharp's int constants.
            return new Paragraph(fontSize * 1.2f, text, new Font(_fontFamily, fontSize, (int)fontStyle)) { Alignment = (int)alignment };
        }

        Paragraph CreateParagraph(string text, float fontSize,TextAlignment alignment)
        {
            return CreateParagraph(text, fontSize, FontStyle.Normal, alignment);
        }

        Paragraph CreateParagraph(string text, TextAlignment alignment)
        {
            // The short overloads all end up here or in the four-argument form, with 9 pt as the
            // default size.
            return CreateParagraph(text, 9f, FontStyle.Normal, alignment);
        }

        Paragraph CreateParagraph(string text, FontStyle fontStyle)
        {
            return CreateParagraph(text, fontStyle, TextAlignment.Left);
        }

        Paragraph CreateParagraph(string text, FontStyle fontStyle, TextAlignment alignment)
        {
            return CreateParagraph(text, 9f, fontStyle, alignment);
        }

        Paragraph CreateParagraph(string text, float fontSize)
        {
            return CreateParagraph(text, fontSize, FontStyle.Normal, TextAlignment.Left);
        }

        Paragraph CreateParagraph(string text, float fontSize, FontStyle fontStyle)
        {
            return CreateParagraph(text, fontSize, fontStyle, TextAlignment.Left);
        }

        Paragraph CreateParagraph(string text)
        {
            return CreateParagraph(text, 9f);
        }

        Image CreateImage(string imageFile, float width, float height)
        {
            // Scales to exact width and height without keeping the aspect ratio; alignment 1
            // centres the image.
            var image = Image.GetInstance(imageFile);
            image.Alignment = 1;//居中
            image.ScaleAbsolute(width, height);
            return image;
        }

        //创建图片并等比例缩放，最大宽度或高度设置为 maxValue
        Image CreateImage(string imageFile, float maxValue)
        {
            // When the file is missing this returns null instead of throwing, so callers receive
            // null for an image that has not been cached.
            if (File.Exists(imageFile))
            {
                var image = Image.GetInstance(imageFile);
                image.Alignment = 1;

                float width,height;
                // The longer side becomes maxValue and the other side shrinks in proportion. For
                // example, 200×100 with maxValue 55 gives width 55 and height 27.5, while a square
                // image takes the else branch and becomes 55×55.
                if(image.PlainWidth>image.PlainHeight)
                {
                    height = (image.PlainHeight * maxValue) / image.PlainWidth;
                    width = maxValue;
                }
                else
                {
                    width = (image.PlainWidth * maxValue) / image.PlainHeight;
                    height = maxValue;
                }
                image.ScaleAbsolute(width,height);
                return image;
            }
            return null;
        }

        PdfPCell CreateTableCell(int colspan, int rowspan,int paddingTop, Border boder)
        {
            // Both spans must be at least 1; zero or a negative span throws before any cell is
            // created.
            if (colspan <= 0) throw new ArgumentNullException("colspan");
            if (rowspan <= 0) throw new ArgumentNullException("rowspan");

            return new PdfPCell
            {
                Rowspan = rowspan,
                Colspan = colspan,
                Border = (int)boder,
                PaddingTop = paddingTop,
                VerticalAlignment = PdfPCell.ALIGN_MIDDLE,
            };
        }

        PdfPCell CreateTableCell(int colspan, int rowspan, Border boder)
        {
            // Overloads without a padding argument pass -1 as PaddingTop.
            return CreateTableCell(colspan, rowspan, -1, boder);
        }
        
        PdfPCell CreateTableCell(int colspan, int rowspan, int paddingTop)
        {
            // Right-plus-bottom is the default border, so cells placed side by side draw a grid
            // without doubled lines.
            return CreateTableCell(colspan, rowspan, paddingTop, Border.RightBottom);
        }

        PdfPCell CreateTableCell(int colspan, int rowspan)
        {
            return CreateTableCell(colspan, rowspan, Border.RightBottom);
        }

        PdfPCell CreateTableCell(Border boder)
        {
            return CreateTableCell(1, 1, boder);
        }

        PdfPCell CreateTableCell()
        {
            return CreateTableCell(1, 1);
        }

        /// <summary>
        /// 线上发货包装：生成拣货单，每页最多四行
        /// </summary>
        public byte[] CreateInvoiceForOnline(LogisticsPacket package, int index, int totalCount, LogisticsCompany logisticsCompany)
        {
            using (var memoryStream = new MemoryStream())
            {
                // 283.46457 points is 100 mm at 72 points per inch, so each page is a 100 mm
                // square label with 5-point margins.
                using (var document = new Document(new Rectangle(283.46457f, 283.46457f), 5f, 5f, 5f, 5f))
                {
                    PdfWriter.GetInstance(document, memoryStream);
                    document.Open();

                    PdfPTable pdfTable = null;
                    int maxRow = 4;  //最多四行
                    // Ceiling division gives the page count; for example 9 items give (9 + 3) / 4
                    // = 3 pages and 4 items give 1.
                    int pageNo = (package.PickingList.Length + maxRow - 1) / maxRow;
                    for (int i = 0; i < package.PickingList.Length; i++)
                    {
                        // A new table is started every fourth item. The table built so far goes
                        // onto its own page before it is replaced, so each page carries one header
                        // plus up to four item rows.
                        if (i % maxRow == 0)
                        {
                            if (pdfTable != null)
                            {
                                document.NewPage();
                                document.Add(pdfTable);
                            }

                            pdfTable = new PdfPTable(4);
                            pdfTable.WidthPercentage = 100;
                            pdfTable.SetWidths(new[] { 25f, 60f, 15f, 15f });

                            // The first header cell spans two columns and holds the logistics
                            // company's display name and the current local time in bold 6 pt.
                            var cell = CreateTableCell(2, 1, Border.Bottom);
                            cell.MinimumHeight = 18;
                            cell.AddElement(CreateParagraph("物流公司:" + logisticsCompany.GetDisplayName() + " " + DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), 6, FontStyle.Bold));
                            // A single page shows tracking number and order id. With more pages it
                            // shows "page/total", the package id and the tracking number; item
                            // index 4 of 9 gives "2/3".
                            if (pageNo == 1)
                            {
                                cell.AddElement(CreateParagraph(string.Format("{0}   {1}", package.TrackNumber, package.OrderId)));                               
                            }
                            else
                            {
                                cell.AddElement(CreateParagraph(string.Format("{0}/{1} {2} {3}", (i / maxRow) + 1, pageNo, package.PackageId, package.TrackNumber), 9f));
                            }
                            pdfTable.AddCell(cell);

                            cell = CreateTableCell(2, 1, Border.Bottom);
                            var shopName = package.ShopName;
                            // Shop names longer than 10 characters are cut to their first 10
                            // characters to fit the header cell.
                            if (shopName.Length > 10)
                            {
                                shopName = shopName.Substring(0, 10);
                            }
                            cell.AddElement(CreateParagraph("帐号:" + shopName, 9f, TextAlignment.Center));
                            pdfTable.AddCell(cell);

                            // This is the only header cell with a left border, because it starts
                            // the row and the default right-bottom cells do not draw one.
                            cell = CreateTableCell(1, 1, Border.LeftRightBottom);
                            cell.AddElement(CreateParagraph("图片", 8f, TextAlignment.Center));
                            pdfTable.AddCell(cell);

                            cell = CreateTableCell();
                            cell.AddElement(CreateParagraph("SKU", 8f, TextAlignment.Center));
                            pdfTable.AddCell(cell);

                            cell = CreateTableCell();
                            cell.AddElement(CreateParagraph("数量", 8f, TextAlignment.Center));
                            pdfTable.AddCell(cell);

                            cell = CreateTableCell(2, 1);
                            cell.AddElement(CreateParagraph("备注", 8f, TextAlignment.Center));
                            pdfTable.AddCell(cell);
                        }

                        PickingList p = package.PickingList[i];
                        var pc = CreateTableCell(1, 1, Border.LeftRightBottom);
                        // The image column stays empty when there is no ImageUri. Otherwise the
                        // locally cached copy from ImageDownloader is fitted into a 55-point box.
                        if (!string.IsNullOrWhiteSpace(p?.ImageUri))
                        {
                            PdfPCell cell = pc;
                            cell.AddElement(CreateImage(ImageDownloader.GetCacheFile(p.ImageUri), 55f));
                        }
                        pdfTable.AddCell(pc);
                        var sc = CreateTableCell();
                        // The warehouse position line is added only when InventoryPositions has
                        // text; otherwise the cell shows SKU and properties alone.
                        if (string.IsNullOrEmpty(p.InventoryPositions))
                        {
                            sc.AddElement(CreateParagraph(p.SkuCode + "\r\n属性:" + p.SkuProperties, 9f, FontStyle.Bold));
                        }
                        else
                        {
                            sc.AddElement(CreateParagraph(
                                p.SkuCode + "\r\n属性:" + p.SkuProperties + "\r\n仓位:" + p.InventoryPositions, 9f,
                                FontStyle.Bold));
                        }
                        pdfTable.AddCell(sc);

                        var cc = CreateTableCell();
                        

                        // Quantity and Unit are joined as text, for example 2 and "件" give "2件".
                        cc.AddElement(
                            CreateParagraph(p.Quantity + p.Unit, 8f, FontStyle.Bold));
                        pdfTable.AddCell(cc);

                        var rc = CreateTableCell(2, 1);
                        // A fixed 60-point height keeps every item row the same size, whatever the
                        // remark's length.
                        rc.FixedHeight = 60f;                       
                        rc.AddElement(CreateParagraph(p.Remark, 9f, FontStyle.Bold));
                        pdfTable.AddCell(rc);
                    }

                    {
                        // The last table, possibly holding fewer than four items, is written after
                        // the loop; with an empty PickingList no table is ever created.
                        if (pdfTable != null)
                        {
                            document.NewPage();
                            document.Add(pdfTable);
                        }
                    }
                }

                // The document is disposed, and so closed, before this line, which completes the
                // PDF in the stream. ToArray still works on a closed MemoryStream.
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// 线上发货包装：生成SKU及数量汇总
        /// </summary>
        public byte[] CreateInvoiceForOnline2(LogisticsPacket package, int index, int totalCount, LogisticsCompany logisticsCompany)
        {
            using (var memoryStream = new MemoryStream())
            {
                using (var document = new Document(new Rectangle(283.46457f, 283.46457f), 5f, 5f, 5f, 5f))
                {
                    PdfWriter.GetInstance(document, memoryStream);
                    document.Open();

                    PdfPTable pdfTable = null;

                    // One full-width column holds everything in a single bottom-bordered cell.
                    pdfTable = new PdfPTable(1);
                    pdfTable.WidthPercentage = 100;
                    pdfTable.SetWidths(new[] { 100f });

                    var cell = CreateTableCell(1, 1, Border.Bottom);
                    string skuCodes = "";
                    // A null Quantity on any line makes .Value throw, so every picking line must
                    // carry a quantity.
                    int? skuQuantity = 0;
                    for (int i = 0; i < package.PickingList.Length; i++)
                    {
                        PickingList p = package.PickingList[i];
                        // Builds text such as "A1*2;    B7*1;    " with a separator after every
                        // entry, including the last, while the total sums to 3, shown as "共3件".
                        skuCodes = skuCodes + "" + p.SkuCode + "*" + p.Quantity + ";    ";
                        skuQuantity = skuQuantity + p.Quantity.Value;
                    }

                    string strVuantity = string.Format("共{0}件", skuQuantity);
                    // The bold 12 pt paragraph stacks the SKU list, tracking number, total and
                    // print time. The 'f' format is the current culture's full date with short
                    // time.
                    cell.AddElement(CreateParagraph(skuCodes +
                        "\r\n" + package.TrackNumber +
                        "\r\n" + strVuantity +
                        "\r\n打印时间：" + DateTime.Now.GetDateTimeFormats('f')[0].ToString(), 12, FontStyle.Bold));

                    pdfTable.AddCell(cell);

                    if (pdfTable != null)
                    {
                        document.NewPage();
                        document.Add(pdfTable);
                    }
                }

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// 在发货标签第一页底部添加SKU及数量
        /// </summary>
        public byte[] AddPrintLableWithSku(byte[] datas, LogisticsPacket package)
        {
            // The incoming label bytes are opened read-only by PdfReader; a new PDF is written to
            // the memory stream and the input array is not modified.
            using (var reader = new PdfReader(datas))
            {
                using (var memoryStream = new MemoryStream())
                {
                    using (var stamper = new PdfStamper(reader, memoryStream))
                    {
                        // Only page 1 receives the SKU strip; later pages stay unchanged.
                        int pageIndex = 1;
                        var ct = new ColumnText(stamper.GetOverContent(pageIndex));

                        // The page width is truncated to int and must be from 280 to 289 points.
                        // For such a page the column becomes the bottom 40 points across the full
                        // width, so a 283.46-wide page gives a 283×40 area.
                        switch ((int)reader.GetPageSize(pageIndex).Width)
                        {
                            case 280:
                                ct.SetSimpleColumn(new Rectangle(0,0,280,40));
                                break;
                            case 281:
                                ct.SetSimpleColumn(new Rectangle(0, 0, 281, 40));
                                break;
                            case 282:
                                ct.SetSimpleColumn(new Rectangle(0, 0, 282, 40));
                                break;
                            case 283:
                                ct.SetSimpleColumn(new Rectangle(0, 0, 283, 40));
                                break;
                            case 284:
                                ct.SetSimpleColumn(new Rectangle(0, 0, 284, 40));
                                break;
                            case 285:
                                ct.SetSimpleColumn(new Rectangle(0, 0, 285, 40));
                                break;
                            case 286:
                                ct.SetSimpleColumn(new Rectangle(0, 0, 286, 40));
                                break;
                            case 287:
                                ct.SetSimpleColumn(new Rectangle(0, 0, 287, 40));
                                break;
                            case 288:
                                ct.SetSimpleColumn(new Rectangle(0, 0, 288, 40));
                                break;
                            case 289:
                                ct.SetSimpleColumn(new Rectangle(0, 0, 289, 40));
                                break;
                            // Any other page size returns the original bytes unchanged, with no
                            // SKU text added.
                            default:
                                return datas;
                        }

                        var table = new PdfPTable(1) { WidthPercentage = 100 };
                        // Bottom vertical alignment pushes the text against the lower page edge
                        // within the 40-point strip, and Border 0 draws no frame.
                        var pc = new PdfPCell { FixedHeight = 40, Border = 0, VerticalAlignment = PdfPCell.ALIGN_BOTTOM };
                        // Each line becomes " SKU * quantity" and lines are joined with ", ", so
                        // two lines read " A1 * 2,  B7 * 1".
                        pc.AddElement(new Paragraph(string.Join(", ", package.PickingList.Select(p => string.Format(" {0} * {1}", p.SkuCode, p.Quantity))), new Font(_fontFamily, 9)));
                        table.AddCell(pc);
                        ct.AddElement(table);
                        // Go lays the table into the column on the over-content layer of page 1,
                        // on top of the existing label.
                        ct.Go();
                    }

                    // The stamper's using block has already ended, which writes the stamped PDF to
                    // the stream; reading the bytes inside that block would give an incomplete
                    // file.
                    return memoryStream.ToArray();
                }
            }
        }
    }
}
