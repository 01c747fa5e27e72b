/*
 * Names the two batch-check modes a selection list can apply.
 */
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 车型库选择控件的批量勾选方式：全选（只勾上未选的）、反选
    /// </summary>
    public enum SelectWay
    {
        SelectAll,
        Inverse,
    }
}
