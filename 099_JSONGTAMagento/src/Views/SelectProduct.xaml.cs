/*
 * Modal product picker whose constructor is private, so it is opened only through the static
 * ShowDialog. It lists products from a business object created for the given shop, narrowed by an
 * optional predicate, and returns the selected products or null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Magento.BLL;
using JSON.GTA.Magento.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;

namespace JSON.GTA.Magento.Views
{
  /// <summary>
  /// SelectProduct.xaml 的交互逻辑
  /// </summary>
  public partial class SelectProduct : BaseWindow
  {
    private readonly Predicate<MgtSimpleProduct> _filter;

    SelectProduct(ONLINE_SHOP currentShop, Predicate<MgtSimpleProduct> filter)
    {
      InitializeComponent();
      this.DataContext = MgtProductBll.CreateInstance((OnlineShop)currentShop);
      _filter = filter;
    }

    void productList_Filter(object sender, FilterEventArgs e)
    {
      var p = e.Item as MgtSimpleProduct;
      if (p != null)
      {
        // With no predicate, e.Accepted is left as it came in.
        if (_filter != null)
        {
          e.Accepted = _filter(p);
        }
      }
      else e.Accepted = false;
    }

    void OK_Click(object sender, RoutedEventArgs e)
    {
      // OK closes the dialog only when something is selected; otherwise a message is shown and the
      // dialog stays open.
      if (this.productList.IsSelected)
      {
        this.DialogResult = true;
      }
      else MessageBoxHelper.ShowMessage(lang.NoSelectProductMessage);
    }

    void Cancel_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
    }

    public static MgtSimpleProduct[] ShowDialog(string title, ONLINE_SHOP currentShop, Predicate<MgtSimpleProduct> filter, Window owner)
    {
      var w = new SelectProduct(currentShop, filter);
      // The caller's title is appended to the window's own title.
      w.Title = w.Title + " —— " + title;
      w.Owner = owner;
      var result = w.ShowDialog();
      // A cancel or a close without OK returns null instead of an empty array.
      if (result == true && result.HasValue)
      {
        return w.productList.SelectedItems;
      }
      else return null;
    }
  }
}
