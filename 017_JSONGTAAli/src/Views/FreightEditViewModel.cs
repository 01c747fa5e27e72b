/*
 * Holds the freight row being edited: the LogisticsFreightItem it is given, assigned as is so
 * changes reach the caller's object, or a new empty item when null is passed.
 */
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity.Logistics;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 运费编辑视图模型
    /// </summary>
    public class FreightEditViewModel
    {
        #region - Property -
        public LogisticsFreightItem FreightData { get; set; }
        #endregion
        #region - Constructs -
        public FreightEditViewModel(LogisticsFreightItem item)
        {
            if (item != null)
            {
                this.FreightData = item;
            }
            else
                this.FreightData = new LogisticsFreightItem();
        }
        #endregion
    }
}
