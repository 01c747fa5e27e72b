/*
 * Drives a WPF dialog that edits a virtual SKU linkage: a SKU code, a remark, extra SKU names and
 * rows that each pair a selectable primary SKU with a conversion ratio. The window builds an
 * InventoryLinkageViewModel, which loads every primary SKU page by page and then the existing
 * linkage rows on a BackgroundWorker. The window forwards button and text-box events to it. The
 * view model keeps a snapshot of the rows as loaded, and IsUpdate compares the current state
 * against it. The window uses IsUpdate to ask whether to save on close, and the view model's
 * OnClose event lets it end the dialog with a result.
 */
using System.Collections.ObjectModel;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// InventoryLinkage.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryLinkage : BaseWindow
    {

        /// <summary>
        /// View model that is also the DataContext, so every binding and every click handler below
        /// goes through this one instance.
        /// </summary>
        private InventoryLinkageViewModel _viewModel;
        /// <summary>
        /// Stays true until a close is requested on purpose, through a finished save or OnClose.
        /// While true, the Closing handler may prompt to save; after it turns false, setting
        /// DialogResult closes the window without a second prompt.
        /// </summary>
        private bool IsClose = true;
        public InventoryLinkage(Product product, VirtualSku sku = null,bool isCopy=false)
        {
            InitializeComponent();
            // A null sku means a new linkage; isCopy makes IsUpdate always report changes.
            this.DataContext = _viewModel = new InventoryLinkageViewModel(product, sku,isCopy);
            _viewModel.OnClose += new EventHandler(_viewModel_OnClose);
            this.Closing += new System.ComponentModel.CancelEventHandler(InventoryLinkage_Closing);
        }

        /// <summary>
        /// Runs on every close attempt, including cancel_Click. Answering yes cancels this close
        /// and starts a save, and CloseSaveCallback closes the window again once the save succeeds.
        /// Answering no lets the window close without saving.
        /// </summary>
        private void InventoryLinkage_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (IsClose)
            {
                if (_viewModel?.IsUpdate ?? false)
                {
                    if (MessageBoxHelper.ConfirmYesNo("是否保存当前数据？"))
                    {
                        _viewModel.Save(CloseSaveCallback);
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// On failure the window stays open and shows the error; on success IsClose is cleared
        /// first so that setting DialogResult does not re-enter the save prompt.
        /// </summary>
        private void CloseSaveCallback(ThreadProxyCallbackResult e)
        {
            _viewModel.IsWaiting = false;
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
            else
            {
                IsClose = false;
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// The view model raises OnClose with a boxed bool as sender, true after a successful save
        /// and false when the product code has no linkage, and that value becomes the dialog
        /// result.
        /// </summary>
        private void _viewModel_OnClose(object sender, EventArgs e)
        {
            IsClose = false;
            this.DialogResult = (bool)sender;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Save(null);
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Each row's delete link carries its ItemDataInfo in Tag; the view model asks for
        /// confirmation before removing it.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as Hyperlink).Tag as ItemDataInfo;
            if (item != null)
            {
                _viewModel.Delete(item);
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Add();
        }

        /// <summary>
        /// Removes the first extra SKU with the clicked entry's name, then assigns a new list
        /// instance to MoreSku instead of leaving only the mutated list in place.
        /// </summary>
        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            MoreSkuInfo msi = button.CommandParameter as MoreSkuInfo;
            var sf = _viewModel.SkuInfo.MoreSku.FirstOrDefault(s => s.SkuName == msi.SkuName);
            if (sf != null)
            {
                _viewModel.SkuInfo.MoreSku.Remove(sf);
                _viewModel.SkuInfo.MoreSku = new List<MoreSkuInfo>(_viewModel.SkuInfo.MoreSku);
            }
        }

        /// <summary>
        /// Merges names typed one per line into MoreSku. Existing entries are kept, lines are
        /// de-duplicated, and blank lines or names already present are skipped. For example,
        /// existing [A] with text "A, B, B, blank" on separate lines gives [A, B]. The box is then
        /// cleared, so its text is consumed each time focus leaves.
        /// </summary>
        private void _textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            List<MoreSkuInfo> mList = new List<MoreSkuInfo>();
            if (_viewModel.SkuInfo.MoreSku.IsEmptyAndGreaterThanZero())
            {
                mList.AddRange(_viewModel.SkuInfo.MoreSku);
            }
            var moreSku = _textBox.Text.SplitExt(Environment.NewLine)?.Distinct();
            if (moreSku.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in moreSku)
                {
                    if (!string.IsNullOrWhiteSpace(item))
                    {
                        if (_viewModel.SkuInfo.MoreSku?.Contains(s => s.SkuName == item) != true)
                        {
                            mList.Add(new MoreSkuInfo() { SkuName = item });
                        }
                    }
                }
            }
            _viewModel.SkuInfo.MoreSku = new List<MoreSkuInfo>(mList);
            this._textBox.Text = string.Empty;
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        public partial class InventoryLinkageViewModel : System.ComponentModel.INotifyPropertyChanged
        {
            private IInventory _api = null;
            /// <summary>
            /// When set, a SKU found by code is not adopted into SkuInfo during loading, and
            /// IsUpdate always reports changes.
            /// </summary>
            private Boolean IsCopy { get; set; }
            /// <summary>
            /// The SKU as passed in, kept unchanged as the baseline for IsUpdate; edits go to the
            /// separate SkuInfo object built in the constructor.
            /// </summary>
            private VirtualSku _sku;
            public InventoryLinkageViewModel(Product product, VirtualSku sku,bool isCopy)
            {
                // An empty entry is added before the loaded SKUs, so the candidate list always
                // starts with a blank choice.
                CbxSkus.Add(new InventorySkuInfo());
                IsCopy = isCopy;
                _itemsList = new List<ItemDataInfo>();
                _sku = sku;
                this.ProductInfo = product;
                if (sku == null)
                {
                    this.SkuInfo = new VirtualSku()
                    {
                        ProductId = product?.Id ?? 0
                    };
                }
                else
                {
                    this.SkuInfo = new VirtualSku()
                    {
                        ProductId = sku.ProductId,
                        Sku = sku.Sku,
                        Remark = sku.Remark,
                        Id = sku.Id,
                        MemberId = sku.MemberId,
                        MoreSku = sku.MoreSku
                    };
                }
                _api = ApiClient.GetInventoryClient();
                // Starts the background load, so Datas and the SKU list fill in after the
                // constructor returns.
                LoadDatas();
            }
            public Product ProductInfo { get; set; }

            /// <summary>
            /// The attribute targets the event's backing field, so subscribed handlers are not
            /// serialized along with the object.
            /// </summary>
            [field: NonSerialized]
            event PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            VirtualSku _skuInfo;
            ObservableCollection<ItemDataInfo> _datas;
            public VirtualSku SkuInfo
            {
                get
                {
                    return _skuInfo;
                }
                set
                {
                    if (_skuInfo != value)
                    {
                        _skuInfo = value;
                        OnPropertyChanged("SkuInfo");
                    }
                }
            }
            public ObservableCollection<ItemDataInfo> Datas
            {
                get
                {
                    return _datas;
                }
                set
                {
                    if (_datas != value)
                    {
                        _datas = value;
                        OnPropertyChanged("Datas");
                    }
                }
            }
            /// <summary>
            /// Candidate primary SKUs for the row selectors. LoadData resolves each row's SelectSku
            /// from this list by ProductId, which is why it must be filled first.
            /// </summary>
            private ObservableCollection<InventorySkuInfo> _cbxSkus = new ObservableCollection<InventorySkuInfo>();
            public ObservableCollection<InventorySkuInfo> CbxSkus
            {
                get
                {
                    return _cbxSkus;
                }
                set
                {
                    if (_cbxSkus != value)
                    {
                        _cbxSkus = value;
                        OnPropertyChanged("CbxSkus");
                    }
                }
            }
            /// <summary>
            /// Doubles as the busy flag that stops LoadDatas from starting a second load while one
            /// is running.
            /// </summary>
            bool _isWaiting;
            public bool IsWaiting
            {
                get
                {
                    return _isWaiting;
                }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }
            string _waiting;
            public string Waiting
            {
                get
                {
                    return _waiting;
                }
                set
                {
                    if (_waiting != value)
                    {
                        _waiting = value;
                        OnPropertyChanged("Waiting");
                    }
                }
            }
            BackgroundWorker _background;
            /// <summary>
            /// Does nothing while a load is in progress. Otherwise it marks the model busy, sets
            /// the loading text and runs LoadSkus then LoadData on a BackgroundWorker.
            /// </summary>
            public void LoadDatas()
            {
                if (this.IsWaiting)
                {
                    return;
                }
                this.IsWaiting = true;

                this.Waiting = "数据加载中.....";
                _background = new BackgroundWorker();
                _background.DoWork += new DoWorkEventHandler(_background_DoWork);
                _background.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_background_RunWorkerCompleted);
                _background.RunWorkerAsync();
            }

            /// <summary>
            /// Detaches and disposes the worker, then reports any exception thrown by the load. The
            /// message "000001" is the one LoadData throws when no linkage rows were found; the
            /// user is told the product code does not exist and the dialog is closed with false.
            /// </summary>
            void _background_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                _background.DoWork -= new DoWorkEventHandler(_background_DoWork);
                _background.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(_background_RunWorkerCompleted);
                _background.Dispose();
                _background = null;
                if (e.Error != null)
                {
                    if (e.Error.Message == "000001")
                    {
                        MessageBoxHelper.ShowMessage("该商品编码不存在");
                        OnClose(false, null);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage(e.Error.Message);
                    }
                }
                this.IsWaiting = false;
            }

            public event EventHandler OnClose;

            /// <summary>
            /// The order matters: LoadData looks up rows in CbxSkus, so LoadSkus must finish first.
            /// Both run on the worker thread.
            /// </summary>
            void _background_DoWork(object sender, DoWorkEventArgs e)
            {
                LoadSkus();
                LoadData();

            }
            /// <summary>
            /// Snapshot of the rows as loaded, with codes and ratios only, that IsUpdate compares
            /// Datas against.
            /// </summary>
            List<ItemDataInfo> _itemsList;
            void LoadData()
            {
                // Existing linkages load by SkuInfo.Id. Combination products with no Id load by
                // the product's own Sku code, and if that finds results outside copy mode, the
                // first result's Id, Remark and MoreSku are adopted into SkuInfo.
                if ((SkuInfo?.Id > 0 || this.ProductInfo?.IsCombinationSku == true) && this.SkuInfo != null)
                {
                    Datas = new ObservableCollection<ItemDataInfo>();
                    var skus = new VirtualSku[] { };
                    if (SkuInfo.Id > 0)
                    {
                        skus = _api.FindMixSkus(SkuInfo.Id);
                    }
                    else if (!string.IsNullOrWhiteSpace(this.ProductInfo.Sku))
                    {
                        skus = _api.FindMixSkusBySku(this.ProductInfo.Sku);
                        if (skus != null && skus.Any() && !IsCopy)
                        {
                            SkuInfo.Id = skus.FirstOrDefault().Id;
                            SkuInfo.Remark = skus.FirstOrDefault().Remark;
                            SkuInfo.MoreSku = skus.FirstOrDefault().MoreSku;
                            SkuInfo.Sku = this.ProductInfo.Sku;
                        }
                    }
                    // Each returned SKU becomes one row and one snapshot entry with its conversion
                    // ratio. Its selector entry is matched by ProductId; if no candidate has that
                    // product, SelectSku stays null.
                    if (skus != null && skus.Any())
                    {
                        foreach (var item in skus)
                        {
                            InventorySkuInfo isi = CbxSkus.FirstOrDefaultForThread(d => d.ProductId == item.ProductId);
                            Datas.AddForThread(new ItemDataInfo()
                            {
                                IsUpdate = false,
                                ConversionRatio = item.ConversionRatio,
                                SelectSku = isi
                            });
                            _itemsList.Add(new ItemDataInfo()
                            {
                                ConversionRatio = item.ConversionRatio,
                                SelectSku = isi
                            });
                        }
                    }
                    // For example, a combination product with Id 0 and an empty Sku code leaves
                    // skus as the empty array, so no rows exist and this exception ends the load.
                    if (Datas.Count == 0)
                    {
                        throw new Exception("000001");
                    }
                }
                else
                {
                    // Otherwise starts a fresh linkage with one editable row for the product
                    // itself at ratio 1, recorded in the snapshot as well.
                    var pinfo = CbxSkus.FirstOrDefault(s => s.ProductId == this.ProductInfo?.Id);

                    Datas = new ObservableCollection<ItemDataInfo>(new ItemDataInfo[] {
                        new ItemDataInfo()
                        {
                            ConversionRatio=1,
                            IsUpdate=true,
                            SelectSku=pinfo
                        } });
                    _itemsList.Add(new ItemDataInfo() { ConversionRatio = 1, SelectSku = pinfo });
                }
            }
            /// <summary>
            /// Requests pages of 1000 starting at page 1. total starts at 1, so at least one
            /// request is made, and it is raised to PageCount only when a page returns items. With
            /// PageCount 3, pages 1 to 3 are fetched; an empty first page stops after one request.
            /// The results are added to CbxSkus sorted by Sku code, after the blank entry.
            /// </summary>
            void LoadSkus()
            {
                Skus = new List<VirtualSku>();
                int page = 1;
                int total = 1;
                do
                {
                    var skus = _api.GetPrimarySkus(page, 1000);
                    if (skus != null && skus.Items.Length > 0)
                    {
                        Skus.AddRange(skus.Items);
                        total = skus.PageCount;
                    }
                    page++;
                } while (page<=total);
                foreach (var item in Skus.OrderBy(d => d.Sku).ToList())
                {
                    CbxSkus.AddForThread(new InventorySkuInfo()
                    {
                        Id = item.Id,
                        Sku = item.Sku,
                        ImageUrl = item.ImageUrl,
                        ProductId = item.ProductId
                    });
                }
            }

            public List<VirtualSku> Skus { get; private set; }

            /// <summary>
            /// Removes a row only after the user confirms; a null row is ignored.
            /// </summary>
            public void Delete(ItemDataInfo product)
            {
                if (product != null)
                {
                    if (MessageBoxHelper.ConfirmYesNo("删除提示", "确定删除这条关联产品？"))
                    {
                        Datas.RemoveForThread(product);
                    }
                }
            }

            /// <summary>
            /// New rows start with ratio 1 and no selected SKU.
            /// </summary>
            public void Add()
            {

                this.Datas.AddForThread(new ItemDataInfo()
                {
                    ConversionRatio = 1,
                    SelectSku = null
                });
            }

            /// <summary>
            /// On a true result the dialog is closed with true through OnClose. A false result or
            /// an error leaves it open with a message.
            /// </summary>
            void SaveCallback(ThreadProxyCallbackResult e)
            {
                this.IsWaiting = false;
                if (e.HasError)
                {
                    MessageBoxHelper.ShowMessage(e.Error.Message);
                }
                else
                {
                    if ((bool)e.Result)
                    {
                        OnClose(true, null);
                    }
                    else
                    {
                        MessageBoxHelper.ShowMessage("保存失败！");
                    }
                }
            }

            /// <summary>
            /// Dirty check used before closing. For a new linkage, it reports a change only when
            /// there is more than one row or a SKU code was entered, so a single row whose ratio
            /// was edited counts as unchanged. For an existing one, it compares the code, the
            /// remark and the row count, then matches each row to the snapshot by selected SKU
            /// code. For example, a snapshot of A:2, B:1 against current A:3, B:1 differs on A's
            /// ratio and returns true; a row whose code is not in the snapshot also returns true.
            /// </summary>
            public bool IsUpdate
            {
                get
                {
                    if (this.IsCopy)
                    {
                        return true;
                    }
                    if (_sku == null)
                    {
                        if (this.Datas != null && this.Datas.Count > 1)
                        {
                            return true;
                        }
                        else if (!string.IsNullOrWhiteSpace(this.SkuInfo.Sku))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (this.SkuInfo.Sku != _sku.Sku)
                        {
                            return true;
                        }
                        else if (this.SkuInfo.Remark != _sku.Remark)
                        {
                            return true;
                        }
                        else if (_itemsList?.Count != Datas?.Count)
                        {
                            return true;
                        }
                        else
                        {
                            foreach (var item in this.Datas)
                            {
                                var citem = _itemsList.FirstOrDefault(i => i.SelectSku?.Sku == item.SelectSku?.Sku);
                                if (citem != null)
                                {
                                    if (citem.ConversionRatio != item.ConversionRatio)
                                    {
                                        return true;
                                    }
                                }
                                else
                                {
                                    return true;
                                }
                            }
                        }
                    }
                    return false;
                }
            }
        }

        /// <summary>
        /// One linkage row: the chosen primary SKU and how many units of it the linkage represents,
        /// with change notification for binding.
        /// </summary>
        public class ItemDataInfo : INotifyPropertyChanged
        {
            /// <summary>
            /// Defaults to true for rows created here; rows loaded from an existing linkage set it
            /// to false.
            /// </summary>
            bool _isUpdate = true;
            public bool IsUpdate
            {
                get
                {
                    return _isUpdate;
                }
                set
                {
                    if (_isUpdate != value)
                    {
                        _isUpdate = value;
                        OnPropertyChanged("IsUpdate");
                    }
                }
            }
            [field: NonSerialized]
            event PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (this._propertyChanged != null)
                    this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            private InventorySkuInfo _selectSku;
            public InventorySkuInfo SelectSku
            {
                get
                {
                    return _selectSku;
                }
                set
                {
                    if (_selectSku != value)
                    {
                        _selectSku = value;
                        OnPropertyChanged("SelectSku");
                    }
                }
            }
            private int _conversionRatio;
            public int ConversionRatio
            {
                get
                {
                    return _conversionRatio;
                }
                set
                {
                    if (_conversionRatio != value)
                    {
                        _conversionRatio = value;
                        OnPropertyChanged("ConversionRatio");
                    }
                }
            }
        }
    }
}
