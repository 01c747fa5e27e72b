/*
 * Lets the user choose one of three ways to download products: by status, by product group, or by
 * a list of product IDs. The window creates a private ViewModel from the shared
 * ProductsManageViewModel and makes it its DataContext. It shows the input panel that matches the
 * chosen mode. On OK it checks the ViewModel's Error, asks for confirmation when local state would
 * be overwritten, and calls DownProduct. DownProduct either queues download tasks on TaskEngine or
 * passes the parsed IDs to the shared view model.
 */
namespace JSON.GTA.Ali.Views
{
  using JSON.GTA.Ali.Entity;
  using JSON.GTA.Ali.ViewModels;
  using JSON.GTA.ControlLibrary;


  using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

  /// <summary>
  ///   DownloadProductByConditions.xaml 的交互逻辑
  /// </summary>
  public partial class DownloadProductByConditions: BaseWindow
  {
    #region Fields
    /// <summary>
    /// Same instance as the DataContext, so the handlers read the selections the window is bound to
    /// through this field rather than from the controls.
    /// </summary>
    private ViewModel viewModel;
    #endregion
    #region Constructors

    public DownloadProductByConditions(ProductsManageViewModel productViewModel)
    {
      InitializeComponent();
      // ItemsSource is the raw enum values, so the selected item is itself a DownProType value.
      this.cmbType.ItemsSource = Enum.GetValues(typeof (DownProType));
      // DataContext and the field are assigned the same ViewModel in one expression, so Ok_Click
      // validates and sends the same state the window displays.
      this.DataContext = this.viewModel = new ViewModel(productViewModel);
    }

    #endregion
    #region Methods Event

    private void Ok_Click(object sender, RoutedEventArgs e)
    {
      // Only a null, empty or whitespace Error starts a download; any other text is shown and the
      // dialog stays open.
      if(string.IsNullOrWhiteSpace(this.viewModel.Error))
      {
        // By-ID downloads need no confirmation; the false passed here is never used, because
        // DownProduct does not forward isConver on the ID path.
        if (this.viewModel.SelectProType == DownProType.按产品ID)
        {
          this.viewModel.DownProduct(false);
        }
        else
        {
          var requestInfo = this.viewModel.SelectProType == DownProType.按分组
                            ? "产品分组"
                            : "产品状态";
          // Group and status downloads overwrite local product status, so they run with isConver
          // true and only after the user answers yes.
          if (MessageBoxHelper.ConfirmYesNo("确定同步线上" + requestInfo + "，并覆盖本地产品状态信息！"))
          {
            this.viewModel.DownProduct(true);
          }
        }
        // DialogResult is set after either branch, so the window closes with true even when the
        // confirmation is declined.
        this.DialogResult = true;
        return;
      }

      MessageBoxHelper.ShowMessage(this.viewModel.Error);
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
    }
    #endregion

    #region Methods Private

    private void cmbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Exactly one of the three panels is visible for each mode; 按状态 is handled by the final
      // else.
      if(this.viewModel.SelectProType == DownProType.按产品ID)
      {
        this.grGroup.Visibility = Visibility.Collapsed;
        this.grStatus.Visibility = Visibility.Collapsed;
        this.grIds.Visibility = Visibility.Visible;
      }
      else if(this.viewModel.SelectProType == DownProType.按分组)
      {
        this.grGroup.Visibility = Visibility.Visible;
        this.grStatus.Visibility = Visibility.Collapsed;
        this.grIds.Visibility = Visibility.Collapsed;
      }
      else
      {
        this.grGroup.Visibility = Visibility.Collapsed;
        this.grStatus.Visibility = Visibility.Visible;
        this.grIds.Visibility = Visibility.Collapsed;
      }
    }

    #endregion
    #region Nested type: DownProType

    /// <summary>
    /// 按状态 is the first member and therefore has the value 0, the default of _selectProType, so a
    /// new dialog starts in status mode.
    /// </summary>
    private enum DownProType
    {
      按状态,
       按分组,
       按产品ID
    }

    #endregion
    #region Nested type: ViewModel

    private class ViewModel: INotifyPropertyChanged, IDataErrorInfo
    {
      #region Fields

      /// <summary>
      /// The event is declared with explicit accessors over this field so that the NonSerialized
      /// attribute can be applied to a field.
      /// </summary>
      [NonSerialized]
      private PropertyChangedEventHandler _propertyChanged;

      /// <summary>
      /// In status mode, onSelling and offline start out selected.
      /// </summary>
      private IEnumerable _selectProductStatus = new[]
                                                          {
                                                            ProductOnlineState.onSelling,
                                                            ProductOnlineState.offline
                                                          };

      private ProductsManageViewModel ProViewModel;
      private DownProType _selectProType;
      private string _productIds;
      private ProductGroupInfos _selectGroup;
      #endregion
      #region Constructors

      /// <summary>
      /// Flattens the group tree into Groups: each top-level group is added at level 1, followed
      /// directly by its children at level 2. Groups below the second level are not walked.
      /// </summary>
      public ViewModel(ProductsManageViewModel proViewModel)
      {
        this.ProViewModel = proViewModel;
        this.Groups =     new List<ProductGroupInfos>();
        proViewModel.GroupBLL.Datas.ToList().ForEach(
          b =>
          {
            // IsChild uses the same check that decides whether this group's children are added
            // just below it.
            this.Groups.Add(new ProductGroupInfos(1, b.Id, b.Name)
                            {
                                IsChild = b.ChildGroups.IsEmptyAndGreaterThanZero()
                            });
            if(b.ChildGroups.IsEmptyAndGreaterThanZero())
            {
              foreach(var group in b.ChildGroups)
              {
                this.Groups.Add(new ProductGroupInfos(2, group.Id, group.Name));
              }
            }
          });
      }

      #endregion
      #region Events

      public event PropertyChangedEventHandler PropertyChanged
      {
        add
        {
          this._propertyChanged += value;
        }
        remove
        {
          this._propertyChanged -= value;
        }
      }

      protected virtual void OnPropertyChanged(string propertyName)
      {
        if(this._propertyChanged != null)
        {
          this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
      }

      #endregion
      #region Properties Interface

      /// <summary>
      /// Builds a new array on every read, holding the five states offered for selection, including
      /// draft_box.
      /// </summary>
      public ProductOnlineState[] OnlineStates
      {
        get
        {
          return new[]
                 {
                   ProductOnlineState.onSelling,
                    ProductOnlineState.offline,
                    ProductOnlineState.auditing,
                    ProductOnlineState.editingRequired,
                    ProductOnlineState.draft_box
                 };
        }
      }

      public IEnumerable SelectProductStatus
      {
        get
        {
          return this._selectProductStatus;
        }
        set
        {
          // IEnumerable is compared by reference, so assigning a different collection raises the
          // notification even when it holds the same states.
          if(this._selectProductStatus != value)
          {
            this._selectProductStatus = value;
            this.OnPropertyChanged("SelectProductStatus");
          }
        }
      }

      public List<ProductGroupInfos> Groups { get; private set; }

      public DownProType SelectProType
      {
        get
        {
          return this._selectProType;
        }
        set
        {
          if(this._selectProType != value)
          {
            this._selectProType = value;
            this.OnPropertyChanged("SelectProType");
          }
        }
      }

      public string ProductIds
      {
        get
        {
          return this._productIds;
        }
        set
        {
          if(this._productIds != value)
          {
            this._productIds = value;
            this.OnPropertyChanged("ProductIds");
          }
        }
      }

      public ProductGroupInfos SelectGroup
      {
        get
        {
          return this._selectGroup;
        }
        set
        {
          if(this._selectGroup != value)
          {
            this._selectGroup = value;
            this.OnPropertyChanged("SelectGroup");
          }
        }
      }

      #endregion
      #region Methods Interface

      /// <summary>
      /// Example: in status mode with {onSelling, draft_box} selected, this queues a draft-box
      /// task, then calls DownStatusPro with [onSelling] for all groups (id 0).
      /// </summary>
      public void DownProduct(bool isConver)
      {
        if(this.SelectProType == DownProType.按产品ID)
        {
          this.DownLoadByProductIds();
        }
        else if(this.SelectProType == DownProType.按状态)
        {
          var statusList = this.SelectProductStatus?.Cast<ProductOnlineState>()?.ToList();
          // draft_box is not sent through DownloadAll: it is removed from the list and queued as a
          // separate task through Download1688Product.
          if (statusList.Contains(ProductOnlineState.draft_box))
          {
            statusList.Remove(ProductOnlineState.draft_box);
            this.DownDraftBoxPro();
          }
          this.DownStatusPro(statusList.ToArray(),
                             new AliProductGroup(0, "全部分组", null), isConver);
        }
        else
        {
          // Group mode always uses these four states, without draft_box, and limits them to the
          // selected group's id and name.
          this.DownStatusPro(new[]
                             {
                               ProductOnlineState.onSelling,
                                ProductOnlineState.offline,
                                ProductOnlineState.editingRequired,
                                ProductOnlineState.auditing
                             },
                             new AliProductGroup(this.SelectGroup.GroupId, this.SelectGroup.GroupName, null), isConver);
        }
      }

      private void DownStatusPro(ProductOnlineState[] onlineStates, AliProductGroup group, bool isConver)
      {
        // isConver, onlineStates and group follow the two true flags and line up with
        // DownloadAll's first three parameters. The task is queued on TaskEngine rather than run
        // here.
        var itask = new JSON.GTA.Tasks.GTATask("同步" + this.ProViewModel.CurrentShop + "店铺产品",
          new Action<bool, ProductOnlineState[] ,AliProductGroup , JSON.GTA.Tasks.GTATask>(this.ProViewModel.ProductBLL.DownloadAll),
          true, true, isConver, onlineStates, group);
        JSON.GTA.Tasks.TaskEngine.AddTask(itask);
      }

      private void DownDraftBoxPro()
      {
        var itask =
          new JSON.GTA.Tasks.GTATask(string.Format("{0}同步速卖通的铺货数据", this.ProViewModel.CurrentShop),
                                     new Action<ProductOnlineState?, JSON.GTA.Tasks.GTATask>(
                                                this.ProViewModel.ProductBLL.Download1688Product), true, true, ProductOnlineState.draft_box);
        JSON.GTA.Tasks.TaskEngine.AddTask(itask);
      }

      private void DownLoadByProductIds()
      {
        // IDs may be separated by line breaks or commas. Example: "123,abc\r\n-5,456" gives 123
        // and 456; tokens that are not numbers or not positive are dropped without notice.
        var ids = this.ProductIds.Split(new[] { '\r', '\n' , ','}, StringSplitOptions.RemoveEmptyEntries);
        List<long> tempIds = new List<long>();
        long isVal;
        foreach (var id in ids)
        {
          if (long.TryParse(id, out isVal) && isVal > 0)
          {
            tempIds.Add(isVal);
          }
        }

        // The user sees a message only when every token is rejected; input that is partly valid
        // downloads just the valid IDs.
        if (tempIds.Count > 0)
        {
          this.ProViewModel.DownloadByProductIds(tempIds.ToArray());
        }
        else
        {
          MessageBoxHelper.ShowMessage("请输入正确的产品Id");
        }
      }
      #endregion
      #region Implement IDataErrorInfo
      /// <summary>
      /// Each rule applies only in its own mode, so fields on hidden panels never report errors.
      /// Any other column name returns an empty string.
      /// </summary>
      public string this[string columnName]
      {
        get
        {
          switch(columnName)
          {
            case "SelectGroup":
              if(this.SelectProType == DownProType.按分组 && this.SelectGroup == null)
              {
                return "请选择要同步的产品分组！";
              }
              break;
            case "SelectProductStatus":
              if(this.SelectProType == DownProType.按状态 && SelectProductStatus.Cast<ProductOnlineState>().ToArray().Length==0)
              {
                return "请选择要同步的产品状态！";
              }
              break;
            case "ProductIds":
              if (this.SelectProType == DownProType.按产品ID && string.IsNullOrWhiteSpace(this.ProductIds))
              {
                return "请选择要同步的产品ID！";
              }
              break;
          }
          return string.Empty;
      }
      }
      #endregion

      #region Properties Implement ID

      /// <summary>
      /// Delegates to GetError(); Ok_Click treats a null or whitespace result as valid.
      /// </summary>
      public string Error
      {
        get
        {
          return this.GetError();
        }
      }
      #endregion
    }
    #endregion
  }
}
