/*
 * Builds barcode label PDFs with iTextSharp. CreatePrint makes a page sized from millimetre
 * settings, puts a Code 128 barcode of the SKU at the top, then adds centered text rows (SKU,
 * name, shelf positions, current time, custom text) that BarcodePrintingData switches on, and
 * returns the PDF bytes. The protected CreateParagraph overloads all lead to one that applies the
 * shared font with defaults of 9pt, normal and left. The CreateTableCell overloads lead to one
 * with defaults of a 1×1 span, a right-bottom border and a top padding of -1. CreateBarCode
 * renders with BarcodeLib to JPEG and widens the barcode until encoding succeeds.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using iTextSharp.text;
using iTextSharp.text.pdf;
using JSON.GTA.API.Contract;
using Product = JSON.GTA.API.Contract.Product;
using BarcodeLib;
using JSON.GTA.Entity;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// PDF打印帮助类(iTextsharp)
    /// </summary>
    public class ItextsharpPdf
    {
        #region ---Start Constructor &  Fields
        /// <summary>
        /// Pdf文本边框
        /// </summary>
        [Flags]
        public enum Border : byte
        {
            /// <summary>
            /// Values are cast to int for PdfPCell.Border and match iTextSharp's Rectangle side
            /// flags (TOP 1, BOTTOM 2, LEFT 4, RIGHT 8), so sides combine by bitwise OR.
            /// </summary>
            None = 0,
            Top = 1,
            Bottom = 2,
            Left = 4,
            Right = 8,
            RightBottom = 10,//10=8+2
            TopRightBottom = 11,//11=8+2+1
            LeftRightBottom = 14,// 14=8+4+2
            All = 15,
        }

        /// <summary>
        /// Pdf字体样式
        /// </summary>
        [Flags]
        public enum FontStyle : byte
        {
            /// <summary>
            /// Cast to int for the iTextSharp Font style, whose NORMAL, BOLD, ITALIC, UNDERLINE and
            /// STRIKETHRU are 0, 1, 2, 4 and 8.
            /// </summary>
            Normal = 0,
            Bold = 1,
            Italic = 2,
            Underline = 4,
            Strikethru = 8,
        }

        /// <summary>
        /// Pdf文本对齐方式
        /// </summary>
        public enum TextAlignment : byte
        {
            /// <summary>
            /// Cast to int for Paragraph.Alignment, matching Element.ALIGN_LEFT, ALIGN_CENTER and
            /// ALIGN_RIGHT (0, 1, 2).
            /// </summary>
            Left = 0,
            Center = 1,
            Reight = 2,
        }

        /// <summary>
        /// Pdf字体
        /// </summary>
        protected readonly BaseFont _fontFamily = BaseFont.CreateFont(String.Format("{0},0", Path.Combine(AppUtility.ExecPath, "MSYH.TTC")), BaseFont.IDENTITY_H, false);

        #endregion ---> End  Constructor &  Fields

        #region ---Start Method
        /// <summary>
        /// 生成段落元素(Paragraph)
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="fontSize">字体大小</param>
        /// <param name="fontStyle">字体样式</param>
        /// <param name="alignment">文本对齐方式</param>
        /// <returns></returns>
        protected Paragraph CreateParagraph(string text, float fontSize, FontStyle fontStyle, TextAlignment alignment)
        {
            // Line leading is 1.2 times the font size, e.g. 9pt text gets 10.8 leading.
            return new Paragraph(fontSize * 1.2f, text, new Font(_fontFamily, fontSize, (int)fontStyle))
            {
                Alignment = (int)alignment             
            };
        }
        /// <summary>
        /// 生成段落元素(Paragraph)
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="fontSize">字体大小</param>
        /// <param name="alignment">文本对齐方式</param>
        /// <returns></returns>
        protected Paragraph CreateParagraph(string text, float fontSize, TextAlignment alignment)
        {
            return CreateParagraph(text, fontSize, FontStyle.Normal, alignment);
        }
        /// <summary>
        /// 生成段落元素(Paragraph)
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="alignment">文本对齐方式</param>
        /// <returns></returns>
        protected Paragraph CreateParagraph(string text, TextAlignment alignment)
        {
            // Text and alignment only: 9pt, normal style.
            return CreateParagraph(text, 9f, FontStyle.Normal, alignment);
        }
        /// <summary>
        /// 生成段落元素(Paragraph)
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="fontStyle">字体样式</param>
        /// <returns></returns>
        protected Paragraph CreateParagraph(string text, FontStyle fontStyle)
        {
            // Goes through the style-and-alignment overload, which adds the 9pt size.
            return CreateParagraph(text, fontStyle, TextAlignment.Left);
        }
        /// <summary>
        /// 生成段落元素(Paragraph)
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="fontStyle">字体样式</param>
        /// <param name="alignment">文本对齐方式</param>
        /// <returns></returns>
        protected Paragraph CreateParagraph(string text, FontStyle fontStyle, TextAlignment alignment)
        {
            return CreateParagraph(text, 9f, fontStyle, alignment);
        }
        /// <summary>
        /// 生成段落元素(Paragraph)
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="fontSize">字体大小</param>
        /// <returns></returns>
        protected Paragraph CreateParagraph(string text, float fontSize)
        {
            return CreateParagraph(text, fontSize, FontStyle.Normal, TextAlignment.Left);
        }
        /// <summary>
        /// 生成段落元素(Paragraph)
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <param name="fontSize">字体大小</param>
        /// <param name="fontStyle">字体样式</param>
        /// <returns></returns>
        protected Paragraph CreateParagraph(string text, float fontSize, FontStyle fontStyle)
        {
            return CreateParagraph(text, fontSize, fontStyle, TextAlignment.Left);
        }
        /// <summary>
        /// 生成段落元素(Paragraph)
        /// </summary>
        /// <param name="text">文本内容</param>
        /// <returns></returns>
        protected Paragraph CreateParagraph(string text)
        {
            // Text only: 9pt, normal, left-aligned, via the size overload.
            return CreateParagraph(text, 9f);
        }


        /// <summary>
        /// 生成图像(Image)
        /// </summary>
        /// <param name="imageFile">图像文件</param>
        /// <param name="width">图像宽度</param>
        /// <param name="height">图像高度</param>
        /// <returns></returns>
        protected Image CreateImage(string imageFile, float width, float height)
        {
            // Scales to exactly width by height without keeping the aspect ratio; Alignment 1
            // centers the image.
            var logoImage = Image.GetInstance(imageFile);
            logoImage.Alignment = 1;
            logoImage.ScaleAbsolute(width, height);
            return logoImage;
        }
        /// <summary>
        /// 生成图像(Image)
        /// </summary>
        /// <param name="imageFile">图像文件</param>
        /// <param name="maxValue">等比例缩放</param>
        /// <returns></returns>
        protected Image CreateImage(string imageFile, float maxValue)
        {
            // A missing file gives null rather than an exception, so callers must check.
            if (File.Exists(imageFile))
            {
                var logoImage = Image.GetInstance(imageFile);
                logoImage.Alignment = 1;
                float width;
                float height;
                // The longer side becomes maxValue and the other is scaled to match, e.g. 400×200
                // with maxValue 100 gives 100×50; a square image takes the else branch.
                if (logoImage.PlainWidth > logoImage.PlainHeight)
                {
                    height = logoImage.PlainHeight * maxValue / logoImage.PlainWidth;
                    width = maxValue;
                }
                else
                {
                    width = logoImage.PlainWidth * maxValue / logoImage.PlainHeight;
                    height = maxValue;
                }
                logoImage.ScaleAbsolute(width, height);
                return logoImage;
            }
            return null;
        }

        /// <summary>
        /// 生成表格的单元格(PdfPCell)
        /// </summary>
        /// <param name="colspan">合并列</param>
        /// <param name="rowspan">合并行</param>
        /// <param name="boder">边框样式</param>
        /// <returns></returns>
        protected PdfPCell CreateTableCell(int colspan, int rowspan, int paddingTop, Border boder)
        {
            // Spans of zero or less are rejected with ArgumentNullException.
            if (colspan <= 0)
                throw new ArgumentNullException("colspan");
            if (rowspan <= 0)
                throw new ArgumentNullException("rowspan");
            // VerticalAlignment 5 is iTextSharp's Element.ALIGN_MIDDLE.
            return new PdfPCell
            {
                Rowspan = rowspan,
                Colspan = colspan,
                Border = (int)boder,
                PaddingTop = paddingTop,
                VerticalAlignment = 5,

            };
        }
        /// <summary>
        /// 生成表格的单元格(PdfPCell)
        /// </summary>
        /// <param name="colspan">合并列</param>
        /// <param name="rowspan">合并行</param>
        /// <param name="boder">边框样式</param>
        /// <returns></returns>
        protected PdfPCell CreateTableCell(int colspan, int rowspan, Border boder)
        {
            // Passes -1 as the top padding.
            return CreateTableCell(colspan, rowspan, -1, boder);
        }
        /// <summary>
        /// 生成表格的单元格(PdfPCell)
        /// </summary>
        /// <param name="colspan">合并列</param>
        /// <param name="rowspan">合并行</param>
        /// <returns></returns>
        protected PdfPCell CreateTableCell(int colspan, int rowspan, int paddingTop)
        {
            // Default border draws only the right and bottom sides.
            return CreateTableCell(colspan, rowspan, paddingTop, Border.RightBottom);
        }
        /// <summary>
        /// 生成表格的单元格(PdfPCell)
        /// </summary>
        /// <param name="colspan">合并列</param>
        /// <param name="rowspan">合并行</param>
        /// <returns></returns>
        protected PdfPCell CreateTableCell(int colspan, int rowspan)
        {
            return CreateTableCell(colspan, rowspan, Border.RightBottom);
        }

        /// <summary>
        /// 生成表格的单元格(PdfPCell)
        /// </summary>
        /// <param name="boder">边框样式</param>
        /// <returns></returns>
        protected PdfPCell CreateTableCell(Border boder)
        {
            return CreateTableCell(1, 1, boder);
        }

        /// <summary>
        /// 生成表格的单元格(PdfPCell)
        /// </summary>
        /// <returns></returns>
        protected PdfPCell CreateTableCell()
        {
            // Single cell with the default right and bottom border.
            return CreateTableCell(1, 1);
        }
        #endregion ---> End  Private  Method

        #region ---Start public Method         
        public byte[] CreatePrint(Product product, BarcodePrintingData barcodePrintingData)
        {
          

            using (var stream = new MemoryStream())
            {
                // Page size comes from the millimetre settings with 5-unit margins, e.g. 50×30 mm
                // gives 189×114.
                using (var document = new Document(new Rectangle(MillimeterConvertPixel((float)barcodePrintingData.PaperWidth), MillimeterConvertPixel((float)barcodePrintingData.PaperHeight)), 5, 5, 5, 5))
                {
                    // The writer must be attached before Open so the document's content goes into
                    // the memory stream.
                    PdfWriter.GetInstance(document, stream);
                    document.Open();
                    //条码
                    PdfPTable table = null;
                    table = new PdfPTable(1);
                    table.WidthPercentage = 100f;
                    // One column, so its relative width of 30 fills the whole table width.
                    table.SetWidths(new float[] { 30f });
                    var cell = CreateTableCell(1, 1, Border.None);
                    // The barcode row is always added first, with its height converted from
                    // millimetres like the page.
                    cell.AddElement(CreateBarCode(product.Sku, MillimeterConvertPixel((float)barcodePrintingData.BarcodeHeight)));
                    table.AddCell(cell);
                    // Each optional row needs both its flag and non-blank text; rows stack in this
                    // order.
                    if (barcodePrintingData.IsSkuCode && !String.IsNullOrWhiteSpace(product.Sku))
                    {
                        cell = CreateTableCell(1, 1, Border.None);
                        cell.AddElement(CreateParagraph(product.Sku ?? "", barcodePrintingData.FontSize, TextAlignment.Center));
                        table.AddCell(cell);
                    }
                    if (barcodePrintingData.IsProductName && !String.IsNullOrWhiteSpace(product.Name))
                    {
                        cell = CreateTableCell(1, 1, Border.None);
                        cell.AddElement(CreateParagraph(product.Name ?? "", barcodePrintingData.FontSize, TextAlignment.Center));
                        table.AddCell(cell);
                    }
                    if (barcodePrintingData.IsShelves && !String.IsNullOrWhiteSpace(product.Positions))
                    {
                        cell = CreateTableCell(1, 1, Border.None);
                        cell.AddElement(CreateParagraph(product.Positions, barcodePrintingData.FontSize, TextAlignment.Center));
                        table.AddCell(cell);
                    }
                    if (barcodePrintingData.IsCurrentTime)
                    {
                        cell = CreateTableCell(1, 1, Border.None);
                        // Local time at the moment the PDF is built.
                        cell.AddElement(CreateParagraph(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), barcodePrintingData.FontSize, TextAlignment.Center));
                        table.AddCell(cell);
                    }
                    if (barcodePrintingData.IsCustomText && !String.IsNullOrWhiteSpace(barcodePrintingData.CustomText))
                    {
                        cell = CreateTableCell(1, 1, Border.None);
                        cell.AddElement(CreateParagraph(barcodePrintingData.CustomText, barcodePrintingData.FontSize, TextAlignment.Center));
                        table.AddCell(cell);
                    }
                   
                    if (table != null)
                    {
                        // The table is added once, after every row has been collected.
                        document.NewPage();

                        document.Add(table);
                    }

                }
                // Read after the inner using has closed the document, so the PDF is complete;
                // ToArray still works on a closed MemoryStream.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// 毫米换算成PDF的像素
        /// </summary>
        /// <param name="Millimeter"></param>
        /// <returns></returns>
        public static int MillimeterConvertPixel(float Millimeter)
        {
            // Millimetres to units at 96 per inch, truncated and then increased by 1, e.g. 25.4 mm
            // gives 97 and 50 mm gives 189.
            return (int)(Millimeter / 25.4 * 96) + 1;
        }

        /// <summary>
        /// 生成条码
        /// </summary>
        /// <param name="content"></param>
        /// <param name="height"></param>
        /// <param name="IncludeLabel"></param>
        /// <returns></returns>
        public static Image CreateBarCode(string content, int height, bool IncludeLabel = false)
        {
            // The Barcode object is disposed once the image bytes have been handed to iTextSharp.
            using (var barcode = new BarcodeLib.Barcode())
            {
                barcode.IncludeLabel = IncludeLabel;
                // With IncludeLabel false by default, only the bars are drawn; text rows are added
                // separately by CreatePrint.
                barcode.StandardizeLabel = true;
                barcode.Alignment = AlignmentPositions.CENTER;
                barcode.Height = height;
                barcode.RotateFlipType = System.Drawing.RotateFlipType.RotateNoneFlipNone;
                barcode.BackColor = System.Drawing.Color.White;
                barcode.ForeColor = System.Drawing.Color.Black;
                // Each failed encode or save widens the barcode by 10 and tries again; the loop
                // exits only by returning an image.
                while (true)
                {
                    try
                    {
                       using (var jpeg = new MemoryStream())
                       {
                           barcode.Encode(BarcodeLib.TYPE.CODE128, content).Save(jpeg, System.Drawing.Imaging.ImageFormat.Jpeg);
                           // JPEG bytes are copied out while the stream is still open and turned
                           // into an iTextSharp Image.
                           return Image.GetInstance(jpeg.ToArray());
                       }
                    }
                    catch
                    {
                        barcode.Width = barcode.Width + 10;
                    }
                }
            }

        }
        #endregion ---> End public  Method

    }
}
