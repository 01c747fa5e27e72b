using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 旧的模块菜单（Menus）以 IPage 打开此页，并设置其店铺
    /// </summary>
    public partial class BuyerManage : IPage
    {
        public ONLINE_SHOP CurrentShop { get; set; }
    }
}
