using System;
using System.Collections.Generic;
using System.Windows;
using JSON.GTA.Entity;
using Microsoft.Practices.ServiceLocation;

namespace JSON.GTA.Infrastructure
{
    /// <summary>
    /// A form listing a shop's products to select from: the cross-platform selection window, and the
    /// product pages it holds.
    /// </summary>
    public interface IListForm
    {
        /// <summary>
        /// True once the user has confirmed a selection.
        /// </summary>
        bool Result { get; set; }

        bool HasSelected { get; }

        /// <summary>
        /// The number of selected products.
        /// </summary>
        uint Count { get; }

        /// <summary>
        /// Whether the selected products are loaded with their attribute names.
        /// </summary>
        bool IsLaodAttrName { get; set; }

        ONLINE_SHOP CurrentShop { get; set; }

        ONLINE_SHOP SelectedShop { get; }

        /// <summary>
        /// The shops that may be chosen; null allows all.
        /// </summary>
        Func<ONLINE_SHOP, bool> ShopFilter { get; set; }

        IEnumerable<ICrossPlatform> GetSelectedDatas(bool isSummary = false);

        /// <summary>
        /// Preselects the given products of the given shop.
        /// </summary>
        void Bind(long shopId, long[] productIds);
    }

    public static class CommonDialogs
    {
        /// <summary>
        /// The window for selecting products across platforms: the IListForm the main program
        /// registers in the container.
        /// </summary>
        public static Window GetCrossPlatformSelectProductForm()
        {
            return (Window)ServiceLocator.Current.GetInstance<IListForm>();
        }
    }
}
