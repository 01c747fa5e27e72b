/*
 * Lazily creates one shared instance that, on first access, collects the paths of .xls files in
 * the Ali platform's ProductExcel folder into Excels; the list is built once and not refreshed.
 */
using System.Collections.Generic;
using JSON.GTA.API.Contract;
using System.IO;
using JSON.GTA.Entity;
namespace JSON.GTA.ControlLibrary
{
    public class AliProductExportExcel
    {
        private static AliProductExportExcel _current = null;
        public static AliProductExportExcel Current
        {
            get { return _current ??(_current = new AliProductExportExcel()); }         
        }

        private AliProductExportExcel()
        {
            this.Excels = new List<string>(); 
            InitExportExecl();
        }

        public List<string> Excels
        {
            get;
            private set;
        }
        private void InitExportExecl()
        {
            // If the folder is missing, Excels stays empty; on Windows the *.xls pattern also
            // matches .xlsx files.
            string path = Path.Combine(OnlineShop.GetPlatformPath(ShopType.Ali), "ProductExcel");
            if (Directory.Exists(path))
            {
                string[] pathFiles = Directory.GetFiles(path, "*.xls");
                if (pathFiles.Length > 0)
                {
                    Excels.AddRange(pathFiles);
                }
            }
        }
    }
}
