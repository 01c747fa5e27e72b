/*
 * Loads the product variants of every enabled shop into the list on a background worker when the
 * window opens. It lets the user pick rows and enter stock amounts, then sends changed variant
 * stock to the platform on a second background worker. The window is only built when the current
 * shop's ShopBLL has at least one enabled shop; the nested ViewModels then becomes the DataContext
 * and owns both workers. IsWaiting and WaitMessage drive the wait display in both phases. A
 * non-null m_BackgroundWorker tells the Closing handler that a submission is running and the
 * window must stay open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using JSON.GTA.BasicLibrary;
using JSON.GTA.ControlLibrary;
using System.ComponentModel;
using System.Windows.Threading;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// BatchSkuStock.xaml 的交互逻辑
    /// </summary>
    public partial class BatchSkuStock : BaseWindow
    {
        /// <summary>
        /// Stays null when the constructor skipped setup because no shop was enabled; otherwise it
        /// is set once and never replaced.
        /// </summary>
        private readonly ViewModels _viewModel;

        public BatchSkuStock()
        {
            ShopBLL spb = JSON.GTA.Wish.BLL.ShopBLL.CreateInstance(AppContext.CurrentShop);
            // InitializeComponent and the view model are created only when EnableShop is non-null
            // and non-empty; with no enabled shop the window has no content and _viewModel stays
            // null.
            if (spb.EnableShop != null && spb.EnableShop.Count > 0)
            {
                InitializeComponent();
                this.DataContext = _viewModel = new ViewModels(this, spb);
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing with true treats both false and the
            // indeterminate null state as unchecked.
            if (((CheckBox)sender).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }



        /// <summary>
        /// 验证是否有选中项
        /// </summary>
        /// <returns></returns>
        private bool CheckIsSelected()
        {
            // A null SelectedItem means no row is selected; callers stop and the user sees the
            // no-selection message.
            if (listView.SelectedItem == null)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectOption);
                return false;
            }
            return true;
        }

        private void AddSelect_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                int k = 0;
                // k starts at 0 and is filled through ref only when the dialog returns true; a
                // cancelled dialog leaves the selection untouched.
                if (InputDialog.ShowInputDialog("增加选中库存：", ref k))
                {
                    ListBoxExt.GetSelectedItems<WishProductVariants>(listView);
                }
            }
        }

        private void SubtractSelect_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                int k = 0;
                if (InputDialog.ShowInputDialog("减少选中库存：", ref k))
                {
                    ListBoxExt.GetSelectedItems<WishProductVariants>(listView);
                }
            }
        }

        private void ReplaceSelect_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelected())
            {
                int k = 0;
                if (InputDialog.ShowInputDialog("替换选中库存：", ref k))
                {
                    ListBoxExt.GetSelectedItems<WishProductVariants>(listView);
                }
            }
        }
        private void AutoReplenishment_Click(object sender, RoutedEventArgs e)
        {

        }



        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            // The view model shows a message when there is nothing to submit, and otherwise asks
            // for confirmation before starting the upload worker.
            _viewModel.SubmitChanged();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BaseWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The empty catch lets the close go ahead if this check throws, for example when
            // _viewModel was never created because no shop was enabled.
            try
            {
                // m_BackgroundWorker is non-null from the start of the upload until CompletedWork
                // clears it, so closing is blocked only while stock is being uploaded, not during
                // the initial download.
                if (_viewModel.m_BackgroundWorker != null)
                {
                    MessageBoxHelper.ShowMessage("不能关闭窗体，正在修改产品库存，请完成修改后再关闭窗体");
                    e.Cancel = true;
                }
            }
            catch { }
        }

        /// <summary>
        /// Bound as the DataContext; raises PropertyChanged for IsWaiting, WaitMessage and Datas so
        /// the view follows the wait state and the loaded variant list.
        /// </summary>
        private class ViewModels : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            /// <summary>
            /// Explicit accessors keep handlers in the NonSerialized field, so the subscriber list
            /// is left out of binary serialization of this object.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                // Checks for subscribers first because invoking a null delegate would throw.
                if (this._propertyChanged != null)
                {
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            private readonly BatchSkuStock _owner;
            private ModifyInventory _modifyInventory;
            private BackgroundWorker _backgroundWorker;
            private ShopBLL sp;
            public ViewModels(BatchSkuStock owner, ShopBLL spb)
            {
                _owner = owner;
                sp = spb;
                // Subscribing here ties the download start to Loaded and cancellation to Closed,
                // so the view model must exist before the window loads, which the constructor
                // ensures.
                _owner.Closed += Owner_Closed;
                _owner.Loaded += Owner_Loaded;
            }
            private void Owner_Loaded(object sender, RoutedEventArgs e)
            {
                // A fresh worker is created for each load and disposed in the completion handler;
                // cancellation support lets Owner_Closed call CancelAsync if the window closes
                // mid-download.
                _backgroundWorker = new BackgroundWorker();
                _backgroundWorker.WorkerSupportsCancellation = true;
                _backgroundWorker.WorkerReportsProgress = true;
                _backgroundWorker.DoWork += _backgroundWorkder_DoWork;
                _backgroundWorker.ProgressChanged += _backgroundWorkder_ProgressChanged;
                _backgroundWorker.RunWorkerCompleted += _backgroundWorkder_RunWorkerCompleted;

                IsWaiting = true;
                WaitMessage = "正在获取产品……";
                // RunWorkerAsync is called on the UI thread, so ProgressChanged and
                // RunWorkerCompleted run back on that thread and can set bound properties
                // directly.
                _backgroundWorker.RunWorkerAsync();
            }
            private void _backgroundWorkder_DoWork(object sender, DoWorkEventArgs e)
            {
                _modifyInventory = new ModifyInventory();
                // Runs on a pool thread and reads only sp; it passes the worker so the download
                // can report progress, and the returned list becomes e.Result for the completion
                // handler.
                e.Result = _modifyInventory.DownloadProducts(sp.EnableShop.ToArray(), _backgroundWorker);
            }
            private void _backgroundWorkder_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                WaitMessage = string.Empty;
                IsWaiting = false;

                // Handlers are detached and the field nulled so the finished worker can be
                // collected and Owner_Closed no longer tries to cancel it.
                _backgroundWorker.DoWork -= _backgroundWorkder_DoWork;
                _backgroundWorker.ProgressChanged -= _backgroundWorkder_ProgressChanged;
                _backgroundWorker.RunWorkerCompleted -= _backgroundWorkder_RunWorkerCompleted;
                _backgroundWorker.Dispose();
                _backgroundWorker = null;

                // On success the result is cast back to the list type and assigned to Datas, which
                // notifies the bound list; on error the message is shown modally and the window
                // closes, since there is nothing to edit.
                if (e.Error == null)
                {
                    Datas = (List<WishProductVariants>)e.Result;
                }
                else
                {
                    MessageBoxHelper.ShowDialogMessage(e.Error.Message, null);
                    _owner.Close();
                }
            }
            private void _backgroundWorkder_ProgressChanged(object sender, ProgressChangedEventArgs e)
            {
                // ProgressPercentage is used as a running product count, not a percentage, so a
                // report of 120 shows as 120 products fetched.
                WaitMessage = string.Format("已经获取{0}个产品……", e.ProgressPercentage);
            }
            private void Owner_Closed(object sender, EventArgs e)
            {
                this._owner.Closed -= this.Owner_Closed;
                this._owner.Loaded -= this.Owner_Closed;
                // CancelAsync only sets a cancellation request; the download stops early only if
                // DownloadProducts checks it.
                if (_backgroundWorker != null) _backgroundWorker.CancelAsync();
            }

            private bool _isWaiting;
            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    // The change check keeps repeated assignments of the same value from raising
                    // PropertyChanged.
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }
            private string _waitMessage;
            public string WaitMessage
            {
                get { return _waitMessage; }
                private set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            private List<WishProductVariants> _datas;
            public List<WishProductVariants> Datas
            {
                get { return _datas; }
                set
                {
                    // Reference comparison means only assigning a different list instance raises
                    // the notification; edits made inside the same list are not announced through
                    // Datas.
                    if (!object.ReferenceEquals(_datas, value))
                    {
                        _datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }

            #region 执行修改
            /// <summary>
            /// 变更库存的子对象数量
            /// </summary>
            public int _changedOptions;
            /// <summary>
            /// Null except while a submission runs; the window's Closing handler reads it to decide
            /// whether closing is allowed.
            /// </summary>
            public BackgroundWorker m_BackgroundWorker;

            private WishProductVariants[] changedOptions;
            /// <summary>
            /// These counters are written on the worker thread and read in CompletedWork, which
            /// resets both to 0 so the next submission starts from zero.
            /// </summary>
            private int ModifyOk = 0;
            private int ModifyFail = 0;
            /// <summary>
            /// 提交变更的库存到wish
            /// </summary>
            internal void SubmitChanged()
            {
                // changedOptions must hold the variants to upload before this runs; its length
                // becomes _changedOptions, the total shown in progress messages.
                if (changedOptions.Length == 0)
                {
                    MessageBoxHelper.ShowDialogMessage("没有要修改库存的产品！", null);
                }
                else
                {
                    // Declining the confirmation returns before any worker is created, leaving
                    // IsWaiting unchanged.
                    if (!MessageBoxHelper.Confirm("提示", string.Format("确定修改选中的{0}个产品的库存吗？", changedOptions.Length))) return;
                    _changedOptions = changedOptions.Length;
                    IsWaiting = true;
                    m_BackgroundWorker = new BackgroundWorker();
                    m_BackgroundWorker.WorkerReportsProgress = true;
                    m_BackgroundWorker.WorkerSupportsCancellation = true;
                    m_BackgroundWorker.DoWork += ModifyInventoryCount;
                    m_BackgroundWorker.RunWorkerCompleted += CompletedWork;
                    m_BackgroundWorker.ProgressChanged += UpdateProgress;
                    // CompletedWork disposes this worker and clears the field, which lets the
                    // window close again.
                    m_BackgroundWorker.RunWorkerAsync();
                }
            }
            /// <summary>
            /// 修改每个产品的库存数量
            /// </summary>
            private void ModifyInventoryCount(object sender, DoWorkEventArgs e)
            {
                BackgroundWorker bg = sender as BackgroundWorker;
                _modifyInventory = new ModifyInventory();

                foreach (WishProductVariants item in changedOptions)
                {
                    // A variant with an Error string is not sent; it counts as a failure and gets
                    // a message saying its sellable stock must be between 0 and 999999.
                    if (string.IsNullOrWhiteSpace(item.Error))
                    {
                        // Each variant is updated against its owning product's shop, so one batch
                        // can span several enabled shops.
                        if (_modifyInventory.UpdateInventory(item, item.OwnerProduct.Shop))
                        {
                            // The post-increment reports the count before this success: the first
                            // success reports 0 and the second reports 1.
                            bg.ReportProgress(ModifyOk++);
                            item.VariantsErrorMessage = lang.ModifyInventorySuccess;
                        }
                        else
                        {
                            // A false return only increments ModifyFail; VariantsErrorMessage is
                            // not changed here.
                            ModifyFail++;
                        }
                    }
                    else
                    {
                        ModifyFail++;
                        item.VariantsErrorMessage = "请检查单个SKU的可售库存（ipmSkuStock参考数）必须在0-999999之间。";
                    }
                }
            }
            /// <summary>
            /// 修改库存后任务
            /// </summary>
            private void CompletedWork(object sender, RunWorkerCompletedEventArgs e)
            {
                IsWaiting = false;
                // e.Error is set when ModifyInventoryCount threw; the loop stopped at that item,
                // and the exception message is shown instead of the success or failure summary.
                if (e.Error != null)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
                else
                {
                    if (ModifyFail == 0)
                    {
                        MessageBoxHelper.ShowMessage("库存已经全部修改成功");
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(string.Format("有{0}个产品修改库存时出错，请查看每个产品的失败原因", ModifyFail));
                    }
                }
                ModifyOk = 0;
                ModifyFail = 0;
                // Disposing and nulling m_BackgroundWorker marks the submission finished, which
                // lets the window close again.
                m_BackgroundWorker.Dispose();
                m_BackgroundWorker = null;
            }
            /// <summary>
            /// 更新修改库存的进度。
            /// </summary>
            private void UpdateProgress(object sender, ProgressChangedEventArgs e)
            {
                var i = e.ProgressPercentage;
                // Shows progress as done out of total, with the total taken from _changedOptions
                // set in SubmitChanged.
                WaitMessage = string.Format("已经修改好{0}个产品的库存，共要修改{1}个产品", i, this._changedOptions);
            }
            #endregion
        }
    }
}
