/*
 * Entry point for product packets. Export always writes through AliProductDataPacket, while Import
 * probes packet readers in a fixed order and lets the first one whose CanImprot returns true
 * import the file.
 */
using AliProductEntity = JSON.GTA.Ali.Entity.AliProduct;
using JSON.GTA.Ali.BLL;
namespace JSON.GTA.Ali
{
    public abstract class ProductDataPacket
    {
        protected abstract void Export(string savePath, JSON.GTA.Ali.Entity.AliProductItem[] productList, JSON.GTA.Entity.OnlineShop currentShop, JSON.GTA.Tasks.GTATask task);

        protected abstract void Import(string packetFile, JSON.GTA.Entity.OnlineShop currentShop, JSON.GTA.Tasks.GTATask task);

        protected abstract bool CanImprot(string packetFile);

        public static void Export(string packetFile,JSON.GTA.Ali.Entity.AliProductItem[] productList,JSON.GTA.Entity.OnlineShop currentShop)
        {
            ProductDataPacket p;
            p = new AliProductDataPacket();
            p.Export(packetFile, productList, currentShop, null);
        }

        /// <summary>
        /// Order matters: Ali packets come first, then Taobao CSV or archive, then .xls sheets,
        /// then update sheets, and a file accepted by an earlier reader never reaches a later one.
        /// Each Import is called with a null task, which the Taobao and Excel readers use to queue
        /// themselves.
        /// </summary>
        public static void Import(string packetFile, JSON.GTA.Entity.OnlineShop currentShop)
        {
            ProductDataPacket p;
            p = new AliProductDataPacket();
            if (p.CanImprot(packetFile))
            {
                p.Import(packetFile, currentShop, null);
                return;
            }

            p = new TaobaoProductDataPacket();
            if (p.CanImprot(packetFile))
            {
                p.Import(packetFile, currentShop, null);
                return;
            }

            p = new ExcelDataPacket();
            if (p.CanImprot(packetFile))
            {
                p.Import(packetFile, currentShop, null);
                return;
            }

            var updateProductExcelDataPacket = new JSON.GTA.Ali.DataPacket.UpdateProductExcelDataPacket();
            if (updateProductExcelDataPacket.CanImprot(packetFile))
            {
                updateProductExcelDataPacket.Import(packetFile, currentShop, null);
                return;
            }
            // Reached when no reader accepts the file, including when the file cannot be opened
            // because it is in use.
            BasicLibrary.UserInterfaceFactory.Message.ShowMessage("暂不支持该数据包或数据文件正在使用！");
        }
    }
}
