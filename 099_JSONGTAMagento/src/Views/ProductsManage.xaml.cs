/*
 * Binds a product management page to a business object created for the current shop and turns
 * toolbar actions into calls on it. Most actions first require a selection and a confirmation.
 * When the business object raises its filter trigger, the list is re-filtered and the restore
 * button's visibility is re-evaluated. Batch SKU and category updates hand the selected products
 * to a worker through ThreadProxy, which sorts each result into ResultData. Callback then clears
 * the running flag, reports the counts and reselects either the updated or the failed products.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Infrastructure;
using JSON.GTA.LogisticsFactory;
using JSON.GTA.Magento.BLL;
using JSON.GTA.Magento.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Plugins.ShopInteraction;
using JSON.GTA.Utilities;

namespace JSON.GTA.Magento.Views
{
  /// <summary>
  /// ProductsManage.xaml 的交互逻辑
  /// </summary>
  public partial class ProductsManage : PageBase
  {
    private readonly MgtProductBll _bll;

    public ProductsManage()
    {
      ExceptionProcessor.Start();
      // The page's DataContext and _bll are the same instance, so markup bindings see the state
      // that the handlers change.
      this.DataContext = _bll = MgtProductBll.CreateInstance(AppContext.CurrentShop);
      _bll.TriggerFilter += _bll_TriggerFilter;
      InitializeComponent();
      // The restore button comes from the markup, so this call has to come after
      // InitializeComponent.
      ResetToolButton();
    }

    /// <summary>
    /// Request, API and shop-not-logged-in exceptions are shown as a message box, and any other
    /// exception is thrown again.
    /// </summary>
    static void OnExceptioned(Exception e)
    {
      if (e is RequestWebException ||
          e is ApiException ||
          e is JSON.GTA.Security.ShopNoLoginException)
      {
        MessageBoxHelper.ShowMessage(e.Message);
      }
      else throw e;
    }

    void productList_Filter(object sender, JSON.GTA.Controls.FilterEventArgs e)
    {
      // Items that are not MgtSimpleProduct are always hidden, and products are kept or hidden by
      // _bll.Filter.
      var p = e.Item as MgtSimpleProduct;
      if (p != null)
      {
        e.Accepted = _bll.Filter(p);
      }
      else e.Accepted = false;
    }

    void _bll_TriggerFilter(object sender, EventArgs e)
    {
      RefreshItems();
    }

    void RefreshItems()
    {
      // Refresh runs productList_Filter again over every item, and the current search item may
      // have changed, so the restore button is re-evaluated too.
      productList.Refresh();
      ResetToolButton();
    }

    void ResetToolButton()
    {
      // The restore button is shown only while the current tree key is UploadFail.
      if (_bll.CurrentSearchItem.Key == MgtProductTreeKey.UploadFail)
      {
        restore.Visibility = Visibility.Visible;
      }
      else restore.Visibility = Visibility.Collapsed;
    }

    void Add_Click(object sender, RoutedEventArgs e)
    {
      EditProduct.AddOrEidt(Window.GetWindow(this));
    }

    void Download_Click(object sender, RoutedEventArgs e)
    {
      // A Tag of "All" downloads every product, and any other tag downloads only the selection.
      if (((FrameworkElement)e.OriginalSource).Tag.ToString() == "All")
      {
        var c = MessageBoxHelper.ConfirmYesNoCancel(lang.ConfirmIsCoverProductMessage, Window.GetWindow(this));
        // A null answer skips the download, while a yes or no answer is passed to Download.
        if (c != null)
        {
          _bll.Download(c.Value);
        }
      }
      else
      {
        if (CheckIsSelected())
        {
          var arr = this.productList.SelectedItems;
          if (MessageBoxHelper.Confirm(string.Format(lang.ConfirmDownloadSelecteProduct, arr.Length), Window.GetWindow(this)))
          {
            _bll.Download(arr);
          }
        }
      }
    }

    void Delete_Click(object sender, RoutedEventArgs e)
    {
      if (CheckIsSelected())
      {
        var arr = this.productList.SelectedItems;
        if (MessageBoxHelper.Confirm(string.Format(lang.ConfirmDeleteSelectedProduct, arr.Length), Window.GetWindow(this)))
        {
          _bll.Delete(arr);
        }
      }
    }

    /// <summary>
    /// Returns false after showing a message when the list has no selection.
    /// </summary>
    private bool CheckIsSelected()
    {
      if (this.productList.IsSelected)
      {
        return true;
      }
      MessageBoxHelper.ShowMessage(lang.NoSelectProductMessage);
      return false;
    }

    void Publish_Click(object sender, RoutedEventArgs e)
    {
      if (CheckIsSelected())
      {
        var arr = this.productList.SelectedItems;
        if (MessageBoxHelper.Confirm(string.Format(lang.ConfirmPublishSelectedProduct, arr.Length), Window.GetWindow(this)))
        {
          _bll.Publish(arr);
        }
      }
    }

    void Restore_Click(object sender, RoutedEventArgs e)
    {
      // The UploadFail key is checked again here as well as by the button's visibility.
      if (_bll.CurrentSearchItem.Key == MgtProductTreeKey.UploadFail && CheckIsSelected())
      {
        var arr = this.productList.SelectedItems;
        if (MessageBoxHelper.Confirm(string.Format(lang.ConfirmRestoreSelectedProduct, arr.Length), Window.GetWindow(this)))
        {
          _bll.Restore(arr);
        }
      }
    }

    void ProductList_ItemDoubleClick(object sender, Utilities.ItemEventArgs<MgtSimpleProduct> e)
    {
      EditProduct.AddOrEidt(Window.GetWindow(this), e.Item.Id);
    }

    void Import_Click(object sender, RoutedEventArgs e)
    {
      var helper = ShopInteractionPluginHelper.EnsureInstance((ONLINE_SHOP)AppContext.CurrentShop);
      // Any exception thrown by the shop interaction is caught and discarded, so nothing is shown
      // for it.
      try
      {
        helper.ExcuteInteraction((ONLINE_SHOP)AppContext.CurrentShop);
      }
      catch { }
    }

    void CreateSku_Click(object sender, RoutedEventArgs e)
    {
      if (CheckIsSelected())
      {
        var dialog = new CreateSku();
        dialog.Owner = Window.GetWindow(this);
        var result = dialog.ShowDialog();
        if (result == true && result.HasValue)
        {
          // The view model is read from the dialog before the dialog reference is dropped.
          var vm = dialog.ViewModel;
          dialog = null;
          // IsRunning stays true until Callback clears it.
          _bll.IsRunning = true;
          // For each product at index i, BuildSku(i) supplies its SKU; a null return from
          // UpdateSku counts as a failure, otherwise the returned product counts as a success. For
          // example, with 3 selected products where the second returns null, the result holds 2
          // successes and 1 failure.
          ThreadProxy.Execute<MgtSimpleProduct[], CreateSkuViewModel, ResultData>((datas, v) =>
          {
            var r = new ResultData();
            for (int i = 0; i < datas.Length; i++)
            {
              var result2 = _bll.UpdateSku(datas[i], v.BuildSku(i));
              if (result2 == null)
              {
                r.AddFail(datas[i]);
              }
              else r.AddSuccess(result2);
            }
            return r;
          }, this.productList.SelectedItems, vm, Callback);
        }
      }
    }
    /// <summary>
    /// Collects per-product outcomes of a batch; the array properties return new arrays built from
    /// the lists.
    /// </summary>
    class ResultData
    {
      readonly List<MgtSimpleProduct> _successItems = new List<MgtSimpleProduct>();
      readonly List<MgtSimpleProduct> _failItems = new List<MgtSimpleProduct>();
      public MgtSimpleProduct[] SuccessItems { get { return this._successItems.ToArray(); } }
      public MgtSimpleProduct[] FailItems { get { return this._failItems.ToArray(); } }
      public int SuccessCount { get { return this._successItems.Count; } }
      public int FailCount { get { return this._failItems.Count; } }
      public void AddSuccess(MgtSimpleProduct item)
      {
        this._successItems.Add(item);
      }
      public void AddFail(MgtSimpleProduct item)
      {
        this._failItems.Add(item);
      }
    }

    void BatchCategory_Click(object sender, RoutedEventArgs e)
    {
      if (CheckIsSelected())
      {
        var dialog = new SelectProductCategroy();
        dialog.Owner = Window.GetWindow(this);
        var result = dialog.ShowDialog();
        if (result == true && result.HasValue)
        {
          var ids = dialog.CategoryIds;
          dialog = null;
          _bll.IsRunning = true;
          // Every selected product gets the same set of category ids chosen in the dialog.
          ThreadProxy.Execute<MgtSimpleProduct[], int[], ResultData>((datas, v) =>
          {
            var r = new ResultData();
            for (int i = 0; i < datas.Length; i++)
            {
              var result2 = _bll.UpdateCategory(datas[i], v);
              if (result2 == null)
              {
                r.AddFail(datas[i]);
              }
              else r.AddSuccess(result2);
            }
            return r;
          }, this.productList.SelectedItems, ids, Callback);
        }
      }
    }

    /// <summary>
    /// IsRunning is reset before a worker error is rethrown, so the flag is cleared even on
    /// failure. For example, with 5 products of which 2 fail, the message receives 5 and 2, and
    /// only the 2 failed products stay selected.
    /// </summary>
    void Callback(ThreadProxyCallbackResult result)
    {
      _bll.IsRunning = false;
      if (result.HasError) throw result.Error;
      ResultData data = (ResultData)result.Result;
      if (data.FailCount == 0)
      {
        MessageBoxHelper.ShowMessage(string.Format(lang.AllProductProcessSuccess, data.SuccessCount));
        this.productList.SelectedItems = data.SuccessItems;
      }
      else
      {
        MessageBoxHelper.ShowMessage(string.Format(lang.ProcessCompleteButError, data.SuccessCount + data.FailCount, data.FailCount));
        this.productList.SelectedItems = data.FailItems;
      }
    }

    void SearchValue_KeyUp(object sender, KeyEventArgs e)
    {
      // Pressing Enter runs the search, and so does emptying the box, which restores the
      // unfiltered list straight away.
      if (e.Key == Key.Return || string.IsNullOrWhiteSpace(searchValue.Text))
      {
        Search();
      }
    }

    void Search_Click(object sender, RoutedEventArgs e)
    {
      Search();
    }

    void Search()
    {
      // Pushes the text box value into its bound source first, so the refreshed filter sees the
      // typed text.
      this.searchValue.GetBindingExpression(TextBox.TextProperty).UpdateSource();
      this.RefreshItems();
    }

    void UpdateOnlineIdBySelect_Click(object sender, RoutedEventArgs e)
    {
      // Marks the routed event as handled so it goes no further.
      e.Handled = true;
      if (CheckIsSelected())
      {
        _bll.UpdateOnlineIdsBySku(this.productList.SelectedItems);
      }
    }
  }
}
