/*
 * Opens a product window as a modal dialog owned by the given window, storing the id in
 * productInfo before it is shown; calls made off the UI thread are re-run through the application
 * dispatcher.
 */
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics;
using JSON.GTA.Magento.BLL;
using JSON.GTA.Magento.Entity;
using System;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Magento.Views
{
    public partial class EditProduct : BaseWindow
    {
        #region 构造

        public EditProduct()
        {
            InitializeComponent();
        }

        #endregion

        #region 方法

        public static void AddOrEidt(Window owner, int id = 0)
        {
            if (Application.Current.IsUIThread())
            {
                EditProduct ep = new EditProduct();
                // The id is stored before ShowDialog, which blocks until the window closes.
                ep.productInfo.Id = id;
                ep.Owner = owner;
                ep.ShowDialog();
            }
            else
            {
                // Dispatcher.Invoke is synchronous, so a background caller also waits until the
                // dialog closes.
                Application.Current.Dispatcher.Invoke(new Action<Window, int>(AddOrEidt), owner, id);
            }
        }

        #endregion
    }
}
