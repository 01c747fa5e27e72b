using System.IO;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace JSON.GTA.Utilities
{
    public class ExcelHelper
    {
        /// <summary>
        /// 初始化HSSFWorkbook
        /// </summary>
        /// <returns></returns>
        public static HSSFWorkbook InitializeWorkbook(HSSFWorkbook hssfworkbook) {
            // The argument is replaced by a new workbook, so callers must use the returned
            // instance.
            hssfworkbook = new HSSFWorkbook();
            //create a entry of DocumentSummaryInformation
            DocumentSummaryInformation dsi = PropertySetFactory.CreateDocumentSummaryInformation();
            // Empty summary property sets are attached so the saved file carries document
            // properties.
            hssfworkbook.DocumentSummaryInformation = dsi;
            //create a entry of SummaryInformation
            SummaryInformation si = PropertySetFactory.CreateSummaryInformation();
            hssfworkbook.SummaryInformation = si;
            return hssfworkbook;

        }
        public static void WriteToFile(HSSFWorkbook hssfworkbook,string path){
            //write the workbook to the output stream
            //close our file (don't blow out our file handles
            FileStream file = new FileStream(path, FileMode.Create);
            hssfworkbook.Write(file);
            // If Write throws, the stream is not closed and the file handle stays open.
            file.Close();       
        }
        /// <summary>
        /// 读取模版
        /// </summary>
        /// <returns></returns>
        public static HSSFWorkbook ReadTemplateWorkbook(string path) {
            // FileShare.ReadWrite lets the template open while another process has it open for
            // writing.
            using (var file = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {
                // The workbook is read fully in the constructor, so it stays usable after the
                // stream is closed on return.
                var hssfworkbook = new HSSFWorkbook(file);
                return hssfworkbook;
            }
        }

        /// <summary>
        /// 读取 xlsx 模版
        /// </summary>
        public static XSSFWorkbook ReadTemplateWorkbookTall(string path)
        {
            using (var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return new XSSFWorkbook(file);
            }
        }
    }
}
