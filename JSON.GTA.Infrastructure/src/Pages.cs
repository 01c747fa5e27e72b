using System.Windows.Controls;
using JSON.GTA.Entity;

namespace JSON.GTA.Infrastructure
{
    /// <summary>
    /// A page that a menu shows in WorkspaceRegion; the container sets its shop.
    /// </summary>
    public interface IPage
    {
        ONLINE_SHOP CurrentShop { get; set; }
    }

    public class PageBase : Page, IPage
    {
        public ONLINE_SHOP CurrentShop { get; set; }
    }
}
