/*
 * Window that binds a dictionary mapping each product variant to an array of variants. The
 * dictionary is exposed as DicVars and is also the window's DataContext.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JSON.GTA.Wish.Entity;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// RepeatedSKU.xaml 的交互逻辑
    /// </summary>
    public partial class RepeatedSKU : BaseWindow
    {
        public RepeatedSKU(Dictionary<WishProductVariants, WishProductVariants[]> dicVars)
        {
            dicVars = new Dictionary<WishProductVariants, WishProductVariants[]>();
            for (int i = 0; i < 10; i++)
            {
                dicVars.Add(
                    new WishProductVariants(null) { SeqID = i, SKU = "SKU" + i, Color = "red", Size = "12" },
                    new WishProductVariants[] { new WishProductVariants(null) { SKU = "SDKJKJK", Color = "red", Size = "12" },
                                               new WishProductVariants(null) { SKU = "SDKJKJK", Color = "red", Size = "12"},
                                               new WishProductVariants(null) { SKU = "SDKJKJK", Color = "red", Size = "12"},
                                               new WishProductVariants(null) { SKU = "SDKJKJK", Color = "red", Size = "12"},
                                               new WishProductVariants(null) { SKU = "SDKJKJK", Color = "red", Size = "12"},
                                               new WishProductVariants(null) { SKU = "SDKJKJK", Color = "red", Size = "12"}
                     });
            }

            // DataContext and DicVars are set before InitializeComponent, so the XAML bindings
            // find the dictionary when they are created.
            this.DataContext = DicVars = dicVars;
            InitializeComponent();
        }

        /// <summary>
        /// Assigned only in the constructor; the private setter keeps other code from replacing the
        /// dictionary.
        /// </summary>
        public Dictionary<WishProductVariants, WishProductVariants[]> DicVars { get; private set; }
    }
}
