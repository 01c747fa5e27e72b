using System;

namespace JSON.GTA.Infrastructure
{
    /// <summary>
    /// Where a platform's IntoPlatform command shows a shop (passed as { shop, region }): its menu,
    /// or its product list for selecting products. The names are those the modules use.
    /// </summary>
    public enum AutoRequestRegion
    {
        Default = 0,
        Menu = Default,
        MenuRegion = Default,
        SelectProduct = 1,
        ProductListRegion = SelectProduct,
        ProductRegion = SelectProduct
    }

    /// <summary>
    /// A platform's menu view, shown in MenuRegion for one shop.
    /// </summary>
    public interface IMenus
    {
    }

    /// <summary>
    /// Marks a view that has its own region manager.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class ScopedRegionManagerAttribute : Attribute
    {
    }

    public interface IProvideRegionScopeInfo
    {
        string ViewName { get; }

        bool CreateRegionManagerScope { get; }
    }
}
