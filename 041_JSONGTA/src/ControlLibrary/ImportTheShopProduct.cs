namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 批量导入店铺产品（库存管理的“批量导入”“批量新增库存”）：与 SelectImportProduct 是同一个窗口
    /// </summary>
    public class ImportTheShopProduct : SelectImportProduct
    {
    }
}
