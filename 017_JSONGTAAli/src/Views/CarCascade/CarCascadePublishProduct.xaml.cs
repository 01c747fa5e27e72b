/*
 * Window that adds or removes a set of selected car model IDs on a batch of products and shows the
 * result for each product. The nested ViewModel turns each AliProductItem into a PublishProduct
 * and at once runs UpdateProduct through ThreadProxy, leaving each product's Message as the
 * success text or an error. OnPublishResult then counts both outcomes and shows the window's
 * _nextStep element when anything failed, and Retry_Click reruns only the failed products. The
 * success text "发布成功" is the only marker shared by UpdateProduct and OnPublishResult, so both must
 * use the same string.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views.CarCascade
{
    /// <summary>
    /// CarCascadePublishProduct.xaml 的交互逻辑
    /// </summary>
    public partial class CarCascadePublishProduct : BaseWindow
    {
        ViewModel viewModel;

        public CarCascadePublishProduct(bool isDelete, AliProductItem[] aliProductItems, ObservableCollection<NewNavigation> yearNavigations, OnlineShop shop)
        {
            InitializeComponent();
            DataContext = viewModel = new ViewModel(isDelete, aliProductItems, yearNavigations, shop, this);
        }

        /// <summary>
        /// Both copy handlers put the clicked control's Tag text on the clipboard and then show a
        /// confirmation.
        /// </summary>
        void Copy_Click(object sender, RoutedEventArgs e)
        {
            ClipboardUtility.SetText((sender as ImageButton).Tag.ToString());
            MessageBoxHelper.ShowMessage("复制成功");
        }

        void MouseLeftButtonDown_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ClipboardUtility.SetText((sender as TextBlock).Tag.ToString());
            MessageBoxHelper.ShowMessage("复制成功");
        }

        void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        void Retry_Click(object sender, RoutedEventArgs e)
        {
            // IsWaiting is set before WaitMessage because turning waiting on leaves the message
            // alone, while turning it off clears it. After the rerun, the counts and _nextStep
            // visibility are refreshed even when an error is shown.
            viewModel.IsWaiting = true;
            viewModel.WaitMessage = "仅重试发布失败的产品";

            ThreadProxy.Execute<bool>(viewModel.UpdateProduct, true, o =>
            {
                viewModel.IsWaiting = false;
                viewModel.OnPublishResult();
                if (o.HasError)
                {
                    JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(o.Error.Message);
                };
            });
        }

        class ViewModel : INotifyPropertyChanged
        {
            bool _isWaiting;
            /// <summary>
            /// 是等待标识
            /// </summary>
            public bool IsWaiting
            {
                get { return _isWaiting; }
                // Switching off also sets WaitMessage to null, so callers set the message only
                // after switching on.
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                        if (!_isWaiting)
                        {
                            WaitMessage = null;
                        }
                    }
                }
            }

            string _waitMessage;
            /// <summary>
            /// 是等待消息
            /// </summary>
            public string WaitMessage
            {
                get { return _waitMessage; }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// 当属性改变时触发
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// 触发当属性改变的事件
            /// </summary>
            /// <param name="propertyName">属性名</param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            List<PublishProduct> _PublishProduct;
            public List<PublishProduct> PublishProducts
            {
                get { return _PublishProduct; }
                set
                {
                    if (_PublishProduct != value)
                    {
                        _PublishProduct = value;
                        OnPropertyChanged("PublishProducts");
                    }
                }
            }

            /// <summary>
            /// Holds the car model selections. UpdateProduct reads the IsSelected items at the time
            /// it runs, so a retry uses the current selection.
            /// </summary>
            public ObservableCollection<NewNavigation> YearNavigations;
            int _failingCount;
            public int FailingCount
            {
                get { return _failingCount; }
                set
                {
                    if (_failingCount != value)
                    {
                        _failingCount = value;
                        OnPropertyChanged("FailingCount");
                    }
                }
            }

            int _succeedCount;
            public int SucceedCount
            {
                get { return _succeedCount; }
                set
                {
                    if (_succeedCount != value)
                    {
                        _succeedCount = value;
                        OnPropertyChanged("SucceedCount");
                    }
                }
            }
            bool IsDelete;
            ProductCategory2BLL carmodelBLL;
            IProductDAL productDAL;
            /// <summary>
            /// Reference back to the window, used only by OnPublishResult to reach _nextStep.
            /// </summary>
            CarCascadePublishProduct Car;
            /// <summary>
            /// Items are copied into PublishProduct rows in their original order, and each item's
            /// ID is kept as LocalId for the local store. The first run starts before the
            /// constructor returns, with isRetry false, so every product is processed; its callback
            /// refreshes the counts.
            /// </summary>
            public ViewModel(bool isDelete,AliProductItem[]  aliProductItems, ObservableCollection<NewNavigation> yearNavigations, OnlineShop shop, CarCascadePublishProduct car)
            {
                Car = car;
                this.carmodelBLL = ProductCategory2BLL.CreateInstance(shop);
                IsDelete = isDelete;
                this.YearNavigations = yearNavigations;
                List<PublishProduct> publishProducts = new List<PublishProduct>();
                foreach (var item in aliProductItems)
                {
                    publishProducts.Add(new PublishProduct(item.Image, item.ID, item.ProductId,item.Subject,item.LocalState));
                }
                this.productDAL = DAL.DALFactory.EnsureInstance.CreateProductDAL(shop);
                this.PublishProducts = publishProducts;
                IsWaiting = true;
                ThreadProxy.Execute<bool>(UpdateProduct, false, o =>
                {
                    IsWaiting = false;
                    this.OnPublishResult();
                    if (o.HasError)
                    {
                        JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(o.Error.Message);
                    };
                });
            }


            /// <summary>
            /// Collects the Afid of every selected item across all year navigations, then processes
            /// each product in turn; an empty selection still sends empty arrays. With isRetry
            /// true, products whose Message is already the success text are skipped, so 5 products
            /// with 2 failures send only 2 updates.
            /// </summary>
            public void UpdateProduct(bool isRetry)
            {

                List<string> check_carmodellist_id = new List<string>();
                foreach (var item1 in YearNavigations)
                {

                    foreach (var item2 in item1.DataSourceLists)
                    {
                        if (item2.IsSelected == true)
                        {
                            check_carmodellist_id.Add(item2.Afid);
                        }
                    }
                }
                foreach (var item in this.PublishProducts)
                {
                    if (isRetry == false || (isRetry == true && item.Message != "发布成功"))
                    {
                        // Clearing Message first means a product whose update throws shows only
                        // the new error, never an old result.
                        item.Message = null;
                        try
                        {
                            // The same ID list goes in the second argument when adding and in the
                            // third when deleting, with null in the other slot.
                            if (this.IsDelete)
                            {
                                carmodelBLL.CarmodelUpdateProductCarInfo(item.ProductId, null, check_carmodellist_id.ToArray());
                            }
                            else
                            {
                                carmodelBLL.CarmodelUpdateProductCarInfo(item.ProductId, check_carmodellist_id.ToArray(), null);
                            }
                            // Success is marked before the car model list is read back and saved
                            // locally. If either of those steps throws, the catch overwrites the
                            // message, so the product counts as failed and a retry sends the
                            // remote update again.
                            item.Message = "发布成功";
                            // A null ProductId becomes 0 through GetValueOrDefault for this
                            // lookup.
                            ReadOnlyCollection<CarCascadeData> carmodelProductInfo = carmodelBLL.CarmodelFindListByProductId(item.ProductId.GetValueOrDefault());
                            productDAL.UpdateCarCascadeDatas(item.LocalId, carmodelProductInfo.ToArray());
                        }
                        catch (Exception e)
                        {
                            // Each product's error is kept on its own row and the loop goes on
                            // with the next product, so one failure does not stop the batch.
                            item.Message = e.Message;
                        }
                    }
                }
            }
            /// <summary>
            /// Any Message other than the success text, including null, counts as a failure, so the
            /// two counts always add up to the number of products. For example, 5 products with 2
            /// errors give SucceedCount 3 and FailingCount 2 and show _nextStep; a fully successful
            /// retry gives 5 and 0 and hides it.
            /// </summary>
            public void OnPublishResult()
            {
                this.SucceedCount = this.PublishProducts.Where(o => { return o.Message == "发布成功"; }).Count();
                this.FailingCount = this.PublishProducts.Where(o => { return o.Message != "发布成功"; }).Count();             

                if (FailingCount> 0)
                {
                    Car._nextStep.Visibility = Visibility.Visible;
                }
                else
                {
                    // Hidden keeps the element's layout space, unlike Collapsed.
                    Car._nextStep.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// One row of the result list. Everything but Message is fixed at construction, and only
        /// Message raises PropertyChanged, so bound views see each result as it is set.
        /// </summary>
        class PublishProduct : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// 当属性改变时触发
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// 触发当属性改变的事件
            /// </summary>
            /// <param name="propertyName">属性名</param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public string ImageUrl { get; private set; }
            public int LocalId { get; private set; }
            public long? ProductId { get; private set; }
            public string Title { get; private set; }
            public LocalState LocalState { get; private set; }

            string _message;
            public string Message
            {
                get { return _message; }
                set
                {
                    if (_message != value)
                    {
                        _message = value;
                        OnPropertyChanged("Message");
                    }
                }
            }

            public PublishProduct(string imageUrl, int localId, long? productId, string title, LocalState localState)
            {
                ImageUrl = imageUrl;
                LocalId = localId;
                ProductId = productId;
                Title = title;
                LocalState = localState;
            }
        }
    }
}
