using System.Windows.Input;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 店铺窗口的命令：Authorize 打开店铺所属平台的授权页面（重新登录窗口 ShopLogin 处理）
    /// </summary>
    public static class ShopCommands
    {
        public static readonly RoutedUICommand Authorize = new RoutedUICommand("授权", "Authorize", typeof(ShopCommands));
    }
}
