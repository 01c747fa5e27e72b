// Stand-in for iTextSharp 5 members that the served LGPL port (iTextSharp.LGPLv2.Core, the 4.1
// API) lacks: only the members the program calls, each handing on to the port's own API.
namespace iTextSharp.text.pdf
{
    public static class PdfExtensions
    {
        /// <summary>
        /// 把reader的所有页面依次复制到copy
        /// </summary>
        public static void AddDocument(this PdfCopy copy, PdfReader reader)
        {
            for (int i = 1; i <= reader.NumberOfPages; i++)
            {
                copy.AddPage(copy.GetImportedPage(reader, i));
            }
        }

        /// <summary>
        /// 以矩形设置简单的一栏
        /// </summary>
        public static void SetSimpleColumn(this ColumnText columnText, Rectangle rect)
        {
            columnText.SetSimpleColumn(rect.Left, rect.Bottom, rect.Right, rect.Top);
        }
    }
}
