/*
 * Opens the export column dialog without a tip or the specification option, always saving a named
 * template. A new name is required when copying or when no name is given.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Excel;

namespace JSON.GTA.ControlLibrary.Excel
{
    /// <summary>
    /// 导出模板的管理（新版导出用）：与 ExportExcelDialog 相同的列选择，总是存为命名模板；
    /// isCopy 时以新名称另存。
    /// </summary>
    public class ExcelManage : ExportExcelDialog
    {
        public ExcelManage(ShopType shopType, ExportSheet[] sheets, string name, string path, bool isCopy)
            : base(shopType, sheets, name, path, null, true, false, isCopy || string.IsNullOrEmpty(name))
        {
        }
    }
}
