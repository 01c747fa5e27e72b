/*
 * Lets the user schedule a batch of products to go online or offline at one time. The nested
 * ViewModel holds the product rows and two mutually exclusive up/down flags that also set
 * UpDownHandle. It also holds a date-time whose hour is driven by Hour, and it reports validation
 * through IDataErrorInfo. It converts itself into a ProductUpOrDown plan, or into an
 * SmtProductOnlineOrOffline record with one detail per product. One window constructor starts a
 * new schedule from a product list, and the other edits an existing ViewModel. OK_Click checks
 * Error first, then runs work on a background delegate and closes the dialog with a true result on
 * success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using System.ComponentModel;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;

namespace JSON.GTA.ControlLibrary
{
    public partial class ProductUpOrDownSetView : BaseWindow
    {
        /// <summary>
        /// Clone gives a separate ViewModel whose new row collection still holds the same
        /// ProductInfoUOD objects.
        /// </summary>
        public class ViewModel : PropertyChangedObject, ICloneable, IDataErrorInfo
        {
            /// <summary>
            /// The parameterless constructor sets this to -1. It becomes the SeqId of both
            /// converted objects and the parent id of every detail.
            /// </summary>
            public int SeqId { get; set; }

            private int _index;

            public int Index
            {
                get { return _index; }
                set
                {
                    if (this._index != value)
                    {
                        this._index = value;
                        this.OnPropertyChanged(nameof(Index));
                    }
                }
            }

            private bool _isSetUp;

            /// <summary>
            /// Setting this true forces IsSetDown to false and UpDownHandle to Up. Setting it false
            /// leaves IsSetDown alone, so both flags can end up false with UpDownHandle unchanged.
            /// The two setters cannot recurse endlessly because each reacts only when its own value
            /// becomes true.
            /// </summary>
            public bool IsSetUp
            {
                get { return _isSetUp; }
                set
                {
                    if (this._isSetUp != value)
                    {
                        this._isSetUp = value;
                        this.OnPropertyChanged(nameof(IsSetUp));
                        if (_isSetUp)
                        {
                            IsSetDown = !_isSetUp;
                            UpDownHandle = ExecuteType.Up;
                        }
                    }
                }
            }

            private bool _isSetDown;

            public bool IsSetDown
            {
                get { return _isSetDown; }
                set
                {
                    if (this._isSetDown != value)
                    {
                        this._isSetDown = value;
                        this.OnPropertyChanged(nameof(IsSetDown));
                        // Mirrors IsSetUp. Becoming true clears IsSetUp, whose setter then does
                        // nothing further because it only reacts to true, and selects Down.
                        if (_isSetDown)
                        {
                            IsSetUp = !_isSetDown;
                            UpDownHandle = ExecuteType.Down;
                        }
                    }
                }
            }

            private int _hour;

            public int Hour
            {
                get { return _hour; }
                set
                {
                    if (this._hour != value)
                    {
                        this._hour = value;
                        this.OnPropertyChanged(nameof(Hour));
                        // Rewrites the time to midnight of the same date plus the hour, dropping
                        // minutes and seconds; for example, 14:37 with Hour 16 becomes 16:00 that
                        // day. The date never moves. When no time is set, only Hour changes.
                        if (this.UpOrDownTime.HasValue)
                        {
                            this.UpOrDownTime = this.UpOrDownTime.Value.Date.AddHours(_hour);
                        }
                    }
                }
            }

            private DateTime? _upOrDownTime;

            public DateTime? UpOrDownTime
            {
                get { return _upOrDownTime; }
                set
                {
                    if (this._upOrDownTime != value)
                    {
                        this._upOrDownTime = value;
                        this.OnPropertyChanged(nameof(UpOrDownTime));
                    }
                }
            }

            private int _productCount;

            public int ProductCount
            {
                get { return _productCount; }
                set
                {
                    if (this._productCount != value)
                    {
                        this._productCount = value;
                        this.OnPropertyChanged(nameof(ProductCount));
                    }
                }
            }

            /// <summary>
            /// Joins the non-blank messages for UpOrDownTime and Hour with newlines, so an empty
            /// string means valid, which OK_Click tests through Length. Hour never yields a message
            /// because the indexer checks only UpOrDownTime.
            /// </summary>
            public string Error
            {
                get
                {
                    var array = new List<string>();
                    array.Add(this["UpOrDownTime"]);
                    array.Add(this["Hour"]);
                    return string.Join(Environment.NewLine, array.Where(e => !string.IsNullOrWhiteSpace(e)));
                }
            }

            public string this[string columnName]
            {
                get
                {
                    if (columnName == nameof(UpOrDownTime))
                    {
                        if (!this.UpOrDownTime.HasValue)
                        {
                            return "请先填写上/下架时间！";
                        }
                        // A time equal to now also fails; for example, 10:00 checked at 10:00:00
                        // or later is rejected.
                        if (DateTime.Now >= UpOrDownTime)
                        {
                            return "上下架时间不能在当前时间之前";
                        }
                    }

                    return string.Empty;
                }
            }

            private ExecuteType _upDownHandle;

            public ExecuteType UpDownHandle
            {
                get { return _upDownHandle; }
                set
                {
                    if (this._upDownHandle != value)
                    {
                        this._upDownHandle = value;
                        this.OnPropertyChanged(nameof(UpDownHandle));
                    }
                }
            }

            /// <summary>
            /// Chains to the parameterless constructor first, so SeqId starts at -1. The count is
            /// written straight to the field, so no change notification is raised for it.
            /// </summary>
            public ViewModel(List<ProductInfoUOD> productList) : this()
            {
                productList.ForEach(p => this.ProductInfoUODs.Add(p));
                this._productCount = ProductInfoUODs.Count;
            }
            public ObservableCollection<ProductInfoUOD> ProductInfoUODs { get; private set; } = new ObservableCollection<ProductInfoUOD>();

            public ViewModel()
            {
                this.SeqId = -1;
            }

            /// <para>产品上下架(发布需设置定时上下架)   </para>
            /// <summary>
            /// 方法说明 : 克隆对象
            /// </summary>
            public object Clone()
            {
                // IsSetDown is copied before IsSetUp, and each setter only clears the other flag
                // when set true, so the copy ends with the source's flags. UpDownHandle is copied
                // afterwards, overriding whatever the flag setters chose. Hour is not copied; it
                // stays 0 until the editing constructor derives it from UpOrDownTime.
                var productUpOrDownViewModel = new ViewModel();
                productUpOrDownViewModel.IsSetDown = this.IsSetDown;
                productUpOrDownViewModel.IsSetUp = this.IsSetUp;
                productUpOrDownViewModel.UpOrDownTime = this.UpOrDownTime;
                productUpOrDownViewModel.Index = this.Index;
                productUpOrDownViewModel.ProductCount = this.ProductCount;
                productUpOrDownViewModel.UpDownHandle = this.UpDownHandle;
                productUpOrDownViewModel.ProductInfoUODs = new ObservableCollection<ProductInfoUOD>();
                this.ProductInfoUODs.ToList().ForEach(p => productUpOrDownViewModel.ProductInfoUODs.Add(p));
                productUpOrDownViewModel.SeqId = this.SeqId;
                return productUpOrDownViewModel;
            }

            /// <para>产品上下架(发布需设置定时上下架)   </para>
            /// <summary>
            /// 方法说明 : 转换为计划信息
            /// </summary>
            public ProductUpOrDown ConvertToProductUpOrDown()
            {
                // Only the field matching the selected flag receives the time; if neither flag is
                // set, UpTime and DownTime are both null. Product ids are sent as strings.
                return new ProductUpOrDown()
                {
                    ProductIds = this.ProductInfoUODs.Select(p => p.ProductId.ToString()).ToList(),
                    DownTime = this.IsSetDown ? this.UpOrDownTime : null,
                    SeqId = this.SeqId,
                    ShopId = AppContext.CurrentShop.ShopId,
                    UpdateTime = DateTime.Now,
                    UpTime = this.IsSetUp ? this.UpOrDownTime : null
                };
            }

            /// <para>产品上下架(发布需设置定时上下架)   </para>
            /// <summary>
            /// 方法说明 : 转换为详细信息
            /// </summary>
            public SmtProductOnlineOrOffline ConvertToOnlineOrOffline()
            {
                // A new record starts in waiting status W with zero successes, and its product
                // count is taken from the current rows.
                return new SmtProductOnlineOrOffline()
                {
                    CreateTime = DateTime.Now,
                    ExecuteStatus = ExecuteStatus.W,
                    ExecuteTime = this.UpOrDownTime,
                    ExecuteType = this.UpDownHandle,
                    ProductQtd = this.ProductInfoUODs.Count,
                    SeqId = this.SeqId,
                    ShopId = AppContext.CurrentShop.ShopId,
                    SuccessQtd = 0,
                    SmtProductOnlineOrOfflineDetails = ConverterToDetail()
                };
            }

            /// <para>产品上下架(发布需设置定时上下架)   </para>
            /// <summary>
            /// 方法说明 : 转换产品列表到详细信息表
            /// </summary>
            private List<SmtProductOnlineOrOfflineDetail> ConverterToDetail()
            {
                var detailList = new List<SmtProductOnlineOrOfflineDetail>();
                foreach (var product in ProductInfoUODs)
                {
                    SmtProductOnlineOrOfflineDetail smtProductOnlineOrOfflineDetail = new SmtProductOnlineOrOfflineDetail();
                    smtProductOnlineOrOfflineDetail.ExecuteStatus = ExecuteStatus.W;
                    // Needs UpOrDownTime to be set, since Value throws InvalidOperationException
                    // on null. The UpOrDownTime check in Error reports a missing time before
                    // OK_Click goes on.
                    smtProductOnlineOrOfflineDetail.ExecuteTime = this.UpOrDownTime.Value;
                    smtProductOnlineOrOfflineDetail.ProductId = product.ProductId.ToString();
                    smtProductOnlineOrOfflineDetail.smtProductOnlineOrOfflineId = this.SeqId;
                    detailList.Add(smtProductOnlineOrOfflineDetail);
                }
                return detailList;
            }
        }

        private ViewModel _viewModel;

        public ProductUpOrDownSetView(IList<ProductInfoUOD> productList)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new ViewModel(productList.ToList());
            // This also sets UpDownHandle to Up, so a new schedule defaults to going online.
            this._viewModel.IsSetUp = true;
            this._viewModel.UpOrDownTime = DateTime.Now;
            int[] hours = new int[24];
            // Choices 0 to 23 for the hour box.
            for (int i = 0; i < 24; i++) { hours[i] = i; }
            cmbHourNew.ItemsSource = hours;

            // This must follow the UpOrDownTime assignment, because Hour only rewrites an existing
            // time. At 09:25 the hour becomes 11 and the time 11:00 today. At 23:10 the hour
            // becomes 1 and the time 01:00 today, which the past-time check rejects until a later
            // hour is picked.
            _viewModel.Hour = DateTime.Now.AddHours(2).Hour;
        }

        public ProductUpOrDownSetView(ViewModel viewModel)
        {
            InitializeComponent();
            this._viewModel = viewModel;
            int[] hours = new int[24];
            for (int i = 0; i < 24; i++) { hours[i] = i; }
            cmbHourNew.ItemsSource = hours;
            // The passed view model must have a time, or Value throws. Setting Hour trims that
            // time's minutes and seconds. If _hour already equals the hour, the setter does
            // nothing and the minutes stay.
            _viewModel.Hour = _viewModel.UpOrDownTime.Value.Hour;
            // The DataContext is assigned only once the window has loaded, not in this
            // constructor.
            this.Loaded += ProductUpOrDownSetView_Loaded;
        }

        void ProductUpOrDownSetView_Loaded(object sender, RoutedEventArgs e)
        {
            this.DataContext = _viewModel;
        }

        private void DeleteSingel_Click(object sender, RoutedEventArgs e)
        {
            // The last remaining row cannot be removed. Otherwise deletion asks for confirmation
            // and finds the row through the button's Tag.
            if (_viewModel.ProductInfoUODs.Count == 1)
            {
                MessageBoxHelper.ShowMessage("至少保留一个产品");
                return;
            }
            if (MessageBoxHelper.ConfirmYesNo("删除产品", "是否删除选中产品", this))
            {
                var itemProduct = (sender as Button).Tag as ProductInfoUOD;
                _viewModel.ProductInfoUODs.Remove(itemProduct);
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is nullable, so only true selects everything; false or indeterminate
            // clears the selection.
            if ((sender as CheckBox).IsChecked == true)
            {
                listView.SelectAll();
            }
            else
            {
                listView.UnselectAll();
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Any validation message blocks saving and is shown as it is.
            if (_viewModel.Error.Length > 0)
            {
                MessageBoxHelper.ShowDialogMessage(_viewModel.Error);
                return;
            }
            IsShowProgressBar = true;
            this.ProgressMessage = "正在更新……";
            var asyncFunc = new Func<bool>(() =>
            {
                try
                {
                    var seqId = this._viewModel.SeqId;
                    return true;
                }
                catch (ErrorMsgException e)
                {
                    try
                    {
                        if (e.Detail.Type == ErrorType.ErrorInsert)
                        {
                            //该时间段下该产品已存在设置
                            List<int> IndexList = new List<int>();
                            // For an ErrorInsert error, the message is read as comma-separated
                            // product ids, and the Index of each matching row is collected. For
                            // example, "11,12" matching rows with Index 3 and 5 lists 3、5. A
                            // non-numeric id makes long.Parse throw, and the inner handler shows
                            // that instead.
                            foreach (var productId in e.Message.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                            {
                                _viewModel.ProductInfoUODs.ToList().ForEach(t =>
                                {
                                    if (t.ProductId == long.Parse(productId))
                                    {
                                        IndexList.Add(t.Index);
                                    }
                                });
                            }
                            MessageBoxHelper.ShowDialogMessage("提示信息!", $"序号：{string.Join("、", IndexList.ToArray())}在{_viewModel.UpOrDownTime}时间段已经被设置，请勿重复设置！");
                        }
                        else
                        {
                            MessageBoxHelper.ShowDialogMessage(e.ToString());
                        }
                    }
                    catch (Exception error)
                    {
                        MessageBoxHelper.ShowDialogMessage(error.Message);
                    }

                    return false;
                }
                catch (Exception exception)
                {
                    MessageBoxHelper.ShowDialogMessage(exception.ToString());
                    return false;
                }
            });
            // BeginInvoke runs the delegate on a thread-pool thread. The callback calls EndInvoke
            // to get the bool, then goes through Dispatcher.Invoke because the progress flag and
            // DialogResult belong to the UI thread.
            asyncFunc.BeginInvoke(result =>
            {
                var bResult = asyncFunc.EndInvoke(result);
                this.Dispatcher.Invoke(new Action(() =>
                {
                    IsShowProgressBar = false;
                    if (bResult)
                    {
                        // Setting DialogResult closes a window shown with ShowDialog. A false
                        // result leaves the dialog open.
                        this.DialogResult = bResult;
                        MessageBoxHelper.ShowDialogMessage("添加上下架计划成功！");
                    }
                }), null);
            }, null);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Closing with false tells the caller nothing was saved.
            this.DialogResult = false;
        }
    }
}
