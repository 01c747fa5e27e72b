/*
 * A WPF window loads Alibaba products, or the products found in orders, into rows whose customs
 * declaration data the user edits, bulk-adjusts, fills from other sources and saves. The private
 * ViewModel builds the DataInfo rows through ThreadProxy.Execute and exposes them as Datas, with
 * IsWaiting and WaitMessage for a busy overlay. Save, GetRefrenceFromServer and AutoFillForOnline
 * loop over rows, update the progress text and stop once IsClosed is set. The window's handlers
 * check that rows are selected, run Verify where saving is involved, and route results to
 * callbacks that clear IsWaiting. Closing may first prompt the user and save before it reopens the
 * close.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// ProductCustomInfo.xaml 的交互逻辑
    /// </summary>
    public partial class ProductCustomInfo : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// ViewModel
        /// </summary>
        private class ViewModel : System.ComponentModel.INotifyPropertyChanged
        {
            #region Private fields...
            /// <summary>
            /// Message callback taken by the constructors; the members shown here report errors
            /// through MessageBoxHelper directly instead of through this field.
            /// </summary>
            private System.Action<string> _showMessage;
            #endregion //Private fields...
            #region Public events...
            /// <summary>
            /// Backing delegate for the explicit PropertyChanged accessors; it is a field so that
            /// NonSerialized can apply to it and keep subscribers out of serialization.
            /// </summary>
            [System.NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            #endregion //Public events...
            /// <summary>
            /// Backing fields for IsWaiting and WaitMessage, which the window binds to show
            /// progress while background work runs.
            /// </summary>
            private bool _isWaiting;
            private string _waitMessage;
            #region Private methods...
            /// <summary>
            /// 
            /// </summary>
            /// <param name="currentShop"></param>
            /// <param name="showMessage"></param>
            private ViewModel(JSON.GTA.Entity.OnlineShop currentShop, System.Action<string> showMessage)
            {
                // Shared setup for the two constructors that take a shop: both arguments must be
                // non-null, and IsClosed starts false so the save and fill loops run until the
                // window closes.
                if (currentShop == null)
                    throw new System.ArgumentNullException("productBLL");
                if (showMessage == null)
                    throw new System.ArgumentNullException("showMessage");
                this.CurrentShop = currentShop;
                this._showMessage = showMessage;
                this.IsClosed = false;
            }
            #endregion //Private methods...
            #region Public methods...
            /// <summary>
            /// Product path: the array must hold at least one item, and its rows are built by
            /// DataInfo.CreateInstances for the given shop.
            /// </summary>
            public ViewModel(JSON.GTA.Ali.Entity.AliProductItem[] products, JSON.GTA.Entity.OnlineShop currentShop, System.Action<string> showMessage)
                : this(currentShop, showMessage)
            {
                if (products == null || products.Length == 0)
                    throw new System.ArgumentNullException("products");
                if (currentShop == null)
                    throw new System.ArgumentNullException("products");

                // Waiting is switched on before the load starts; LoadCallback switches it off
                // whether the load succeeds or fails.
                this.IsWaiting = true;
                this.WaitMessage = lang.LoadingDatas;
                // The product array and shop go to DataInfo.CreateInstances through
                // ThreadProxy.Execute; the returned DataInfo array or error reaches LoadCallback.
                JSON.GTA.Utilities.ThreadProxy.Execute<JSON.GTA.Ali.Entity.AliProductItem[], JSON.GTA.Entity.OnlineShop, ProductCustomInfo.DataInfo[]>(DataInfo.CreateInstances, products, currentShop, this.LoadCallback);
            }
            /// <summary>
            /// Order path for orders that all belong to one shop; every product row gets
            /// currentShop, whatever shop each order itself carries.
            /// </summary>
            public ViewModel(JSON.GTA.Ali.Entity.AliOrder[] orders, JSON.GTA.Entity.OnlineShop currentShop, System.Action<string> showMessage)
                : this(currentShop, showMessage)
            {
                if (orders == null || orders.Length == 0)
                    throw new System.ArgumentNullException("products");
                if (currentShop == null)
                    throw new System.ArgumentNullException("products");

                this.IsWaiting = true;
                this.WaitMessage = lang.LoadingDatas;
                JSON.GTA.Utilities.ThreadProxy.Execute<JSON.GTA.Ali.Entity.AliOrder[], JSON.GTA.Entity.OnlineShop, ProductCustomInfo.DataInfo[]>(DataInfo.CreateInstances, orders,currentShop, this.LoadCallback);
            }
            /// <summary>
            /// Order path without a shop: it skips the private constructor, so CurrentShop stays
            /// null and each row takes its shop from its own order through LoadOrders.
            /// </summary>
            public ViewModel(JSON.GTA.Ali.Entity.AliOrder[] orders, System.Action<string> showMessage)
            {
                if (orders == null || orders.Length == 0)
                    throw new System.ArgumentNullException("AliOrders");

                this._showMessage = showMessage;
                this.IsClosed = false;

                this.IsWaiting = true;
                this.WaitMessage = lang.LoadingDatas;
                // LoadOrders runs in place of CreateInstances so orders from several shops can be
                // split by shop before their rows are built.
                JSON.GTA.Utilities.ThreadProxy.Execute<JSON.GTA.Ali.Entity.AliOrder[], ProductCustomInfo.DataInfo[]>(this.LoadOrders, orders, this.LoadCallback);
            }
            /// <summary>
            /// Groups the orders by their CurrentShop and builds rows one shop at a time, so each
            /// product's reference is looked up for the shop its order came from. For orders from
            /// shops A, B, A, CreateInstances runs twice: once with the two A orders and once with
            /// the B order. Duplicate product ids are removed only inside one group, so a product
            /// sold by both shops yields two rows.
            /// </summary>
            private ProductCustomInfo.DataInfo[] LoadOrders(JSON.GTA.Ali.Entity.AliOrder[] orders)
            {
                System.Collections.Generic.List<ProductCustomInfo.DataInfo> result = new System.Collections.Generic.List<ProductCustomInfo.DataInfo>();
                // ToDictionary turns each group into a shop-to-orders pair; since the keys come
                // from GroupBy they are already unique.
                foreach (var pair in orders.GroupBy(o => o.CurrentShop).ToDictionary(x => x.Key, x => x.ToArray()))
                {
                    result.AddRange(DataInfo.CreateInstances(pair.Value,pair.Key));
                }
                return result.ToArray();
            }
            /// <summary>
            /// Set true by the window's OnClosed; the save and fill loops check it before each row
            /// and return early, so work stops soon after the window is gone.
            /// </summary>
            public bool IsClosed { get; set; }
            /// <summary>
            /// Completion handler for every load path: it clears the busy state first, then either
            /// shows the error and leaves Datas unset, or publishes the loaded rows.
            /// </summary>
            private void LoadCallback(JSON.GTA.Utilities.ThreadProxyCallbackResult result)
            {
                this.IsWaiting = false;
                if (result.HasError)
                {
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                // The cast relies on each load function returning DataInfo[]; both CreateInstances
                // overloads and LoadOrders do.
                this.Datas = (DataInfo[])result.Result;
            }
            /// <summary>
            /// Occurs when a property value changes.
            /// </summary>
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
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
            /// <summary>
            /// Raises the <see cref="E:PropertyChanged"/> event.
            /// </summary>
            /// <param name="propertyName">Name of the property.</param>
            protected void OnPropertyChanged(string propertyName)
            {
                // Copies nothing and raises only when at least one handler is attached; the sender
                // is this view model.
                if (this._propertyChanged != null)
                    this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
            #endregion //Public methods...
            #region Public properties...
            public JSON.GTA.Entity.OnlineShop CurrentShop { get; private set; }
            private DataInfo[] _datas;
            /// <summary>
            /// The rows the list shows and that Save, Verify and the window's handlers read. Its
            /// setter is private, so only LoadCallback replaces it.
            /// </summary>
            public DataInfo[] Datas
            {
                get
                {
                    return this._datas;
                }
                private set
                {
                    // The check compares array references, so assigning any new array raises the
                    // notification even if its rows match the old ones.
                    if (this._datas != value)
                    {
                        this._datas = value;
                        this.OnPropertyChanged(@"Datas");
                    }
                }
            }
            /// <summary>
            /// Bound to the busy overlay; the window sets it true before each background call, and
            /// the callbacks set it false.
            /// </summary>
            public bool IsWaiting
            {
                get
                {
                    return this._isWaiting;
                }
                set
                {
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        this.OnPropertyChanged(@"IsWaiting");
                    }
                }
            }
            public string WaitMessage
            {
                get
                {
                    return this._waitMessage;
                }
                set
                {
                    if (this._waitMessage != value)
                    {
                        this._waitMessage = value;
                        this.OnPropertyChanged(@"WaitMessage");
                    }
                }
            }
            #endregion //Public properties...

            #region Callback Actions...

            /// <summary>
            /// Saves each row's Info through Product.SaveRefrence, uploading too when isUpload is
            /// true. Nothing here catches errors, so a failing row ends the loop and its exception
            /// reaches the callback; rows handled before it have already gone through SaveRefrence.
            /// </summary>
            public void Save(DataInfo[] datas, bool isUpload)
            {
                for (int i = 0; i < datas.Length; i++)
                {
                    // Closing the window stops the loop before the next row, so later rows are not
                    // saved.
                    if (this.IsClosed)
                        return;
                    // The percentage is taken before the row is saved: with 4 rows the messages
                    // show 0, 25, 50 and 75, and no 100 appears inside the loop.
                    this.WaitMessage = string.Format(isUpload ? lang.SaveAndUploadProductCustomInfoProcessMessage : lang.SaveProductCustomInfoProcessMessage, (i * 100d) / datas.Length);
                    JSON.GTA.Ali.BLL.Product.SaveRefrence(datas[i].CurrentShop,datas[i].ProductId, datas[i].Info, isUpload);
                }
            }
            /// <summary>
            /// Fills each row's Info from the server with Product.GetRefrenceFromServer, writing
            /// into the existing Info object. The progress text reuses the online auto-fill
            /// message.
            /// </summary>
            public void GetRefrenceFromServer(DataInfo[] datas)
            {
                for (int i = 0; i < datas.Length; i++)
                {
                    if (this.IsClosed)
                        return;
                    this.WaitMessage = string.Format(lang.AutoFillProductCustomForOnlineProcessMessage, (i * 100d) / datas.Length);
                    // An error on one row is swallowed so the remaining rows are still filled; a
                    // row that failed keeps whatever values it had.
                    try
                    {
                        JSON.GTA.Ali.BLL.Product.GetRefrenceFromServer(datas[i].CurrentShop, datas[i].ProductId, datas[i].Info);
                    }
                    catch { }
                }
            }
            /// <summary>
            /// Same loop as GetRefrenceFromServer but calls Product.GetRefrenceFromOnline, again
            /// swallowing per-row errors and stopping once IsClosed is set.
            /// </summary>
            public void AutoFillForOnline(DataInfo[] datas)
            {
                for (int i = 0; i < datas.Length; i++)
                {
                    if (this.IsClosed)
                        return;
                    this.WaitMessage = string.Format(lang.AutoFillProductCustomForOnlineProcessMessage, (i * 100d) / datas.Length);
                    try
                    {
                        JSON.GTA.Ali.BLL.Product.GetRefrenceFromOnline(datas[i].CurrentShop, datas[i].ProductId, datas[i].Info);
                    }
                    catch { }
                }
            }
            #endregion //Callback Actions...
            
        };
        /// <summary>
        /// One row in the list: a product's id, name, image and shop, plus the editable customs
        /// reference Info that the bulk handlers and Verify read and change. Rows are created only
        /// through the two CreateInstances methods.
        /// </summary>
        public class DataInfo : System.ComponentModel.INotifyPropertyChanged
        {
            #region Public events...
            [System.NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            #endregion //Public events...
            #region Public methods...
            /// <summary>
            /// Occurs when a property value changes.
            /// </summary>
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged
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
            /// <summary>
            /// Raises the <see cref="E:PropertyChanged"/> event.
            /// </summary>
            /// <param name="propertyName">Name of the property.</param>
            protected void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                    this._propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
            #endregion //Public methods...
            #region Internal functions...
            /// <summary>
            /// Private, so rows come only from CreateInstances.
            /// </summary>
            private DataInfo(long productId, string productName, string productImage, Ali.Entity.AliProductRefrence info, JSON.GTA.Entity.OnlineShop currentShop)
            {
                this.ProductId = productId;
                this.ProductName = productName;
                this.ProductImage = productImage;
                // A missing reference becomes an empty one, so bindings, the bulk handlers and
                // Verify can read Info without a null check.
                if (info == null)
                    this.Info = new JSON.GTA.Ali.Entity.AliProductRefrence();
                else this.Info = info;
                this.CurrentShop = currentShop;
            }
            #endregion //Internal functions...
            #region Public properties...
            public JSON.GTA.Entity.OnlineShop CurrentShop { get; private set; }
            public long ProductId { get; private set; }
            public string ProductName { get; private set; }
            public string ProductImage { get; private set; }
            public JSON.GTA.Ali.Entity.AliProductRefrence Info { get; private set; }
            #endregion //Public properties...
            /// <summary>
            /// Builds one row per product, fetching its stored reference for the shop with
            /// GetRefrence and true as the last argument.
            /// </summary>
            public static DataInfo[] CreateInstances(JSON.GTA.Ali.Entity.AliProductItem[] products, JSON.GTA.Entity.OnlineShop currentShop)
            {
                System.Collections.Generic.List<DataInfo> result = new System.Collections.Generic.List<DataInfo>();
                foreach (var product in products)
                {
                    // ProductId is nullable: null or non-positive ids fail this test, so those
                    // products get no row.
                    if (product.ProductId > 0)
                        result.Add(new DataInfo(product.ProductId.Value, product.Subject, product.Image, JSON.GTA.Ali.BLL.Product.GetRefrence(product.ProductId.Value, currentShop, true), currentShop));
                }
                return result.ToArray();
            }
            /// <summary>
            /// Builds rows from the products inside the given orders, fetching each reference with
            /// false as GetRefrence's last argument. A product listed in several orders gets a
            /// single row.
            /// </summary>
            public static DataInfo[] CreateInstances(JSON.GTA.Ali.Entity.AliOrder[] orders, JSON.GTA.Entity.OnlineShop currentShop)
            {
                System.Collections.Generic.List<DataInfo> result = new System.Collections.Generic.List<DataInfo>();
                foreach (var order in orders)
                {
                    foreach (var product in order.OrderProducts)
                    {
                        // Skips any product whose id already has a row in this call, so the first
                        // order that lists a product decides its name and image.
                        if (result.Contains(tmp => tmp.ProductId == product.ProductID))
                            continue;
                        // A product id of 0 gets no row.
                        if (product.ProductID != 0)
                            result.Add(new DataInfo(product.ProductID, product.ProductName, product.ProductAbsoluteImagePath, JSON.GTA.Ali.BLL.Product.GetRefrence(product.ProductID, currentShop, false), currentShop));
                    }
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// Set in the constructor outside design mode; every handler below reads Datas, IsWaiting
        /// and the work methods through it.
        /// </summary>
        private ViewModel _viewModel;

        /// <summary>
        /// True means closing asks the user whether to save first; the save callbacks set it false
        /// before calling Close so that close goes through without a second prompt.
        /// </summary>
        private bool _isConfirmColse = true;
        /// <summary>
        /// The public constructors differ only in which ViewModel constructor they call, and so in
        /// how the rows are loaded.
        /// </summary>
        private ProductCustomInfo(ViewModel viewModel)
        {
            InitializeComponent();
            // In the designer no view model is attached, so no load starts there and the window
            // has no DataContext.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                this.DataContext = this._viewModel = viewModel;
            }
        }
        public ProductCustomInfo(JSON.GTA.Ali.Entity.AliProductItem[] products, JSON.GTA.Entity.OnlineShop currentShop)
            : this(new ViewModel(products, currentShop, JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage))
        {

        }
        public ProductCustomInfo(JSON.GTA.Ali.Entity.AliOrder[] orders, JSON.GTA.Entity.OnlineShop currentShop)
            : this(new ViewModel(orders, currentShop, JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage))
        {

        }
        /// <summary>
        /// For orders that may come from several shops; rows take their shop from each order.
        /// </summary>
        public ProductCustomInfo(JSON.GTA.Ali.Entity.AliOrder[] orders)
            : this(new ViewModel(orders, JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage))
        {

        }
        /// <summary>
        /// With the prompt enabled, Yes means save, then close; No closes without saving; Cancel
        /// keeps the window open. The save path cancels this close and closes again from
        /// SavedCloseCallback after the save succeeds.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (this._isConfirmColse)
            {
                // ConfirmYesNoCancel returns true for Yes, false for No and null for Cancel, as
                // the branches below read it.
                bool? bresult = JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNoCancel(JSON.GTA.Ali.lang.ConfirmIsSavedExit);

                if (bresult.HasValue)
                {
                    if ((bool)bresult)
                    {
                        // The close is cancelled even when Verify fails, so a row with an error
                        // keeps the window open and is selected by Verify.
                        e.Cancel = true;
                        if (this.Verify())
                        {
                            this._viewModel.IsWaiting = true;
                            // Saves all rows without uploading; SavedCloseCallback then closes the
                            // window if the save succeeded.
                            JSON.GTA.Utilities.ThreadProxy.Execute<DataInfo[], bool>(this._viewModel.Save, this._viewModel.Datas, false, this.SavedCloseCallback);

                        }
                    }
                }
                else
                {
                    // Cancel: the window stays open and nothing is saved.
                    e.Cancel = true;
                }

            }
            base.OnClosing(e);
        }
        /// <summary>
        /// The base handler runs first, then IsClosed tells any running save or fill loop to stop
        /// before its next row.
        /// </summary>
        protected override void OnClosed(System.EventArgs e)
        {
            base.OnClosed(e);
            this._viewModel.IsClosed = true;
        }
        /// <summary>
        /// A checked box selects every row; unchecked or indeterminate clears the selection.
        /// </summary>
        private void SelectAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool? bResult = ((System.Windows.Controls.CheckBox)sender).IsChecked;
            if (bResult == true)
                this.listView.SelectAll();
            else
                this.listView.UnselectAll();
        }
        /// <summary>
        /// Returns true when at least one row is selected; otherwise it tells the user and returns
        /// false, which every bulk handler uses as its guard.
        /// </summary>
        private bool CheckIsSelected()
        {
            if (this.listView.SelectedItems.Count > 0)
                return true;
            JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
            return false;
        }
        /// <summary>
        /// Callback for the fill actions: clears the busy state and shows any error. Per-row errors
        /// in the fill loops are swallowed, so only errors raised outside those try blocks arrive
        /// here.
        /// </summary>
        private void DefaultCallback(JSON.GTA.Utilities.ThreadProxyCallbackResult result)
        {
            this._viewModel.IsWaiting = false;
            if (result.HasError)
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
        }
        /// <summary>
        /// Fills only the selected rows from the online source after the user confirms.
        /// </summary>
        private void AutoFillForOnline_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                bool? bResult = JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNoCancel(lang.ConfirmAutoFillForOnline);
                // Only Cancel (null) stops the fill; both Yes and No start it.
                if (bResult != null)
                {
                    this._viewModel.IsWaiting = true;
                    JSON.GTA.Utilities.ThreadProxy.Execute<DataInfo[]>(this._viewModel.AutoFillForOnline, this.listView.GetSelectedItems<DataInfo>(), this.DefaultCallback);
                }
            }
        }
        /// <summary>
        /// After selection and a yes/no confirmation, downloads the selected rows' references from
        /// the server in the background.
        /// </summary>
        private void DownloadForServer_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CheckIsSelected() && JSON.GTA.ControlLibrary.MessageBoxHelper.Confirm(lang.ConfirmDownloadForServer))
            {
                this._viewModel.IsWaiting = true;
                JSON.GTA.Utilities.ThreadProxy.Execute<DataInfo[]>(this._viewModel.GetRefrenceFromServer, this.listView.GetSelectedItems<DataInfo>(), this.DefaultCallback);
            }
        }
        /// <summary>
        /// Saves every row, not only the selected ones, without upload; Verify must pass and the
        /// user must confirm first.
        /// </summary>
        private void Save_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Verify() && JSON.GTA.ControlLibrary.MessageBoxHelper.Confirm(lang.ConfirmSaveAll))
            {
                this._viewModel.IsWaiting = true;
                JSON.GTA.Utilities.ThreadProxy.Execute<DataInfo[], bool>(this._viewModel.Save, this._viewModel.Datas, false, this.SaveCallback);
            }
        }
        /// <summary>
        /// Clears the busy state; on error it shows the message and leaves the window open,
        /// otherwise it asks whether to close now.
        /// </summary>
        private void SaveCallback(JSON.GTA.Utilities.ThreadProxyCallbackResult result)
        {
            this._viewModel.IsWaiting = false;
            if (result.HasError)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            //添加提示，保存信息成功！是否关闭
            if (JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNo(lang.ConfirmSaveSucceedIsClosed))
            {
                // Turning the prompt off first makes this Close skip OnClosing's save question,
                // since the data was just saved.
                this._isConfirmColse = false;
                this.Close();
            }
        }
        /// <summary>
        /// Completion of the save started by OnClosing: on success it closes for real with the
        /// prompt disabled; on error the window stays open.
        /// </summary>
        private void SavedCloseCallback(JSON.GTA.Utilities.ThreadProxyCallbackResult result)
        {
            this._viewModel.IsWaiting = false;
            if (result.HasError)
            {
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }

            this._isConfirmColse = false;
            this.Close();
        }
        /// <summary>
        /// Scans the rows in order and stops at the first whose Info.Error is not blank, selecting
        /// it, scrolling to it and showing its one-based position. Returns true only when no row
        /// has an error; with no rows the loop does not run and it returns true.
        /// </summary>
        private bool Verify()
        {
            for (var i = 0; i < this._viewModel.Datas.Length; i++)
            {
                if (!string.IsNullOrWhiteSpace(this._viewModel.Datas[i].Info.Error))
                {
                    this.listView.SelectedItem = this._viewModel.Datas[i];
                    this.listView.ScrollIntoView(this._viewModel.Datas[i]);
                    // Row index 2 is reported as row 3, matching what the user counts in the list.
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(string.Format(lang.ArticleNDataFillInTheWrong,i+1));
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Same checks as Save_Click, but Save is called with isUpload true so each row is also
        /// uploaded.
        /// </summary>
        private void SaveAndUpload_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.Verify() && JSON.GTA.ControlLibrary.MessageBoxHelper.Confirm(lang.ConfirmSaveAllAndUpload))
            {
                this._viewModel.IsWaiting = true;
                JSON.GTA.Utilities.ThreadProxy.Execute<DataInfo[], bool>(this._viewModel.Save, this._viewModel.Datas, true, this.SaveCallback);
            }
        }
        /// <summary>
        /// Goes through OnClosing, so the save prompt appears while it is enabled.
        /// </summary>
        private void Exit_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// Handler for number text boxes: text that does not parse as a double is replaced by the
        /// value still held in the bound source.
        /// </summary>
        private void ValidationDouble(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.TextBox tb = (System.Windows.Controls.TextBox)sender;
            double temp;
            if (!double.TryParse(tb.Text, out temp))
            {
                // UpdateTarget reloads the box from its binding source, so typing "12a" puts back
                // the last valid value.
                tb.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateTarget();
            }
        }
        /// <summary>
        /// 调整申报价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdjustDeclarePrice_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //遍历全部选择的列，批量调整申报价格
            if (CheckIsSelected())
            {
                // The menu item's CommandParameter selects the action: "Clear" empties the field,
                // any other value names an adjustment for AdjustHelper.GetAdjustWay.
                string parameter = ((System.Windows.Controls.MenuItem)e.OriginalSource).CommandParameter.ToString();
                //清除
                if (parameter == "Clear")
                {
                    if (JSON.GTA.ControlLibrary.MessageBoxHelper.Confirm(lang.ConfirmClearDeclarePrice))
                    {
                        foreach (var temp in this.listView.GetSelectedItems<ProductCustomInfo.DataInfo>())
                        {
                            // Clearing sets the price to null on the selected rows only, and only
                            // after confirmation.
                            temp.Info.DeclarePrice = null;
                        }
                    }
                }
                //修改
                else
                {
                    // The adjustment entered starts at 0; if the dialog is cancelled no row
                    // changes.
                    JSON.GTA.Utilities.AdjustWay way = JSON.GTA.Utilities.AdjustHelper.GetAdjustWay(parameter);
                    double param = 0;
                    if (JSON.GTA.ControlLibrary.InputDialog.ShowInputDialog(string.Format(lang.InputAdjustDeclarePriceTitle, JSON.GTA.Utilities.AdjustHelper.GetAdjustWayTitle(way)), ref param))
                    {
                        foreach (var temp in this.listView.GetSelectedItems<ProductCustomInfo.DataInfo>())
                        {
                            // Each selected row's current declared price is passed to
                            // AdjustHelper.Calc with the way, the entered number and 2 as the last
                            // argument.
                            temp.Info.DeclarePrice = JSON.GTA.Utilities.AdjustHelper.Calc(temp.Info.DeclarePrice, way, param, 2);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 调整申报重量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdjustDeclareWeight_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                //参数
                string parameter = ((System.Windows.Controls.MenuItem)e.OriginalSource).CommandParameter.ToString();
                //清除
                if (parameter == "Clear")
                {
                    if (JSON.GTA.ControlLibrary.MessageBoxHelper.Confirm(lang.ConfirmClearDeclareWeight))
                    {
                        foreach (var temp in this.listView.GetSelectedItems<ProductCustomInfo.DataInfo>())
                        {
                            temp.Info.DeclareWeight = null;
                        }
                    }
                }
                //修改
                else
                {
                    JSON.GTA.Utilities.AdjustWay way = JSON.GTA.Utilities.AdjustHelper.GetAdjustWay(parameter);
                    double param = 0;
                    if (JSON.GTA.ControlLibrary.InputDialog.ShowInputDialog(string.Format(lang.InputAdjustDeclareWeightTitle, JSON.GTA.Utilities.AdjustHelper.GetAdjustWayTitle(way)), ref param))
                    {
                        foreach (var temp in this.listView.GetSelectedItems<ProductCustomInfo.DataInfo>())
                        {
                            // Same pattern for declared weight, passing 3 as Calc's last argument
                            // instead of 2.
                            temp.Info.DeclareWeight = JSON.GTA.Utilities.AdjustHelper.Calc(temp.Info.DeclareWeight, way, param, 3);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// 调整成本价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdjustCostPrice_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                string parameter = ((System.Windows.Controls.MenuItem)e.OriginalSource).CommandParameter.ToString();
                //清除
                if (parameter == "Clear")
                {
                    if (JSON.GTA.ControlLibrary.MessageBoxHelper.Confirm(lang.ConfirmClearCostPrice))
                    {
                        foreach (var temp in this.listView.GetSelectedItems<ProductCustomInfo.DataInfo>())
                        {
                            temp.Info.CostPrice = null;
                        }
                    }
                }
                //修改
                else
                {
                    JSON.GTA.Utilities.AdjustWay way = JSON.GTA.Utilities.AdjustHelper.GetAdjustWay(parameter);
                    double param = 0;
                    if (JSON.GTA.ControlLibrary.InputDialog.ShowInputDialog(string.Format(lang.InputAdjustCostPriceTitle, JSON.GTA.Utilities.AdjustHelper.GetAdjustWayTitle(way)), ref param))
                    {
                        foreach (var temp in this.listView.GetSelectedItems<ProductCustomInfo.DataInfo>())
                        {
                            // Cost price uses the Calc overload without the last argument that
                            // price and weight pass.
                            temp.Info.CostPrice = JSON.GTA.Utilities.AdjustHelper.Calc(temp.Info.CostPrice, way, param);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// 调整中文品名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdjustTradeNameCN_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                //获取通用值
                string HSCode = string.Empty;
                // On OK, every selected row gets the same TradeNameCN, including an empty string
                // if nothing was typed.
                if (JSON.GTA.ControlLibrary.InputDialog.ShowInputDialog("请输入中文品名", ref HSCode))
                {
                    //批量修改
                    foreach (var temp in this.listView.GetSelectedItems<ProductCustomInfo.DataInfo>())
                    {
                        temp.Info.TradeNameCN = HSCode;
                    }
                }
            }
        }
        /// <summary>
        /// 更改英文品名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AdjustTradeNameEN_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                //获取通用值
                string currentCode = string.Empty;
                // On OK, every selected row gets the same English TradeName, including an empty
                // string if nothing was typed.
                if (JSON.GTA.ControlLibrary.InputDialog.ShowInputDialog("请输入英文品名", ref currentCode))
                {
                    //批量修改
                    foreach (var temp in this.listView.GetSelectedItems<ProductCustomInfo.DataInfo>())
                    {
                        temp.Info.TradeName = currentCode;
                    }
                }
            }
        }
        /// <summary>
        /// 查找并替换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FindAndReplaceName_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                string parameter = ((System.Windows.Controls.MenuItem)e.OriginalSource).CommandParameter.ToString();
                List<DataInfo> productList = new List<DataInfo>();
                // The selected rows are copied into a list, which is passed with the menu
                // parameter to the find-and-replace dialog.
                foreach (DataInfo list in listView.SelectedItems)
                {
                    productList.Add(list);
                }
                // ShowDialog is modal, so this handler returns only after the dialog closes.
                CustomControls.FindAndReplaceContent FindTrageDeatil = new CustomControls.FindAndReplaceContent(productList, parameter);
                FindTrageDeatil.ShowDialog();
            }
        }

        /// <summary>
        /// 选择的数据是否包含电池
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContainTheBattery_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // Yes sets IsBattery on every selected row, No clears it, Cancel leaves the rows
                // unchanged; the window is passed as the dialog's owner.
                bool? result= JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNoCancel("是否包含电池",this);
                if (result == true)
                {
                    foreach (var temp in listView.GetSelectedItems<DataInfo>())
                    {
                        temp.Info.IsBattery = true;
                    }
                }
                else if (result != null)
                {
                    foreach (var temp in listView.GetSelectedItems<DataInfo>())
                    {
                        temp.Info.IsBattery = false;
                    }
                }
            }
        }

        /// <summary>
        /// 选择的数据是否纯电池
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PureBattery_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // Same three-way choice applied to IsPureBattery.
                bool? result = JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNoCancel("是否包含纯电池", this);
                if (result == true)
                {
                    foreach (var temp in listView.GetSelectedItems<DataInfo>())
                    {
                        temp.Info.IsPureBattery = true;
                    }
                }
                else if (result != null)
                {
                    foreach (var temp in listView.GetSelectedItems<DataInfo>())
                    {
                        temp.Info.IsPureBattery = false;
                    }
                }
            }
        }

        /// <summary>
        /// 选择的物品是否是易碎物品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Fragile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // Same three-way choice applied to IsBreakable.
                bool? result = JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNoCancel("是否包含易碎品", this);
                if (result == true)
                {
                    foreach (var temp in listView.GetSelectedItems<DataInfo>())
                    {
                        temp.Info.IsBreakable = true;
                    }
                }
                else if (result != null)
                {
                    foreach (var temp in listView.GetSelectedItems<DataInfo>())
                    {
                        temp.Info.IsBreakable = false;
                    }
                }
            }
        }

        /// <summary>
        /// 选择的数据是否特货
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SpecialCargo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // Same three-way choice applied to ContainsSpecialGoods.
                bool? result = JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNoCancel("是否包含特货", this);
                if (result == true)
                {
                    foreach (var temp in listView.GetSelectedItems<DataInfo>())
                    {
                        temp.Info.ContainsSpecialGoods = true;
                    }
                }
                else if (result != null)
                {
                    foreach (var temp in listView.GetSelectedItems<DataInfo>())
                    {
                        temp.Info.ContainsSpecialGoods = false;
                    }
                }
            }
        }

        /// <summary>
        /// 选择的数据是否化妆品（非液体）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cosmetics_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                // Same three-way choice; this action writes the IsLiquid flag on the selected
                // rows.
                bool? result = JSON.GTA.ControlLibrary.MessageBoxHelper.ConfirmYesNoCancel("是否包含化妆品(非液体)", this);
                if (result == true)
                {
                    foreach (var temp in listView.GetSelectedItems<DataInfo>())
                    {
                        temp.Info.IsLiquid = true;
                    }
                }
                else if (result != null)
                {
                    foreach (var temp in listView.GetSelectedItems<DataInfo>())
                    {
                        temp.Info.IsLiquid = false;
                    }
                }
            }
        }
    }
}
