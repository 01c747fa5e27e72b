/*
 * Window listing the records of products uploaded to shops; the list passed in is bound to the
 * view as soon as the window is built.
 */
using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 产品上传（导入到各店铺）的记录
    /// </summary>
    public partial class ImportRecord : BaseWindow
    {
        public ImportRecord(List<PMSProductImportShopInfo> records)
        {
            InitializeComponent();
            this.records.ItemsSource = records;
        }
    }
}
