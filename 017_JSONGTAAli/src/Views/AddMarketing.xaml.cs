/*
 * Code-behind for the promotion dialog. The constructor fills a private view model from an
 * existing promotion and loads its products through ThreadProxy.Execute with a result callback; a
 * new promotion uses the template products or an empty set. Save calls MarketingBLL.Create the
 * same way, passing whether an existing promotion is being edited, and closes the dialog with
 * DialogResult true only when Create returns true. Multiple checks the schedule inputs and opens
 * MultipleMarketingInfo with them. The view model's Message carries progress text while a
 * background call runs.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 新建或编辑营销活动：活动名称、时间和活动商品的折扣、限购（营销活动管理的“创建活动”、“编辑”和营销产品模板）。
    /// promotion 不为空时编辑该活动（其商品从线上读取）；products 为模板生成的商品设置。
    /// </summary>
    public partial class AddMarketing
    {
        private readonly ViewModel _viewModel;
        /// <summary>
        /// Non-null means edit mode; it only decides the flag passed to Create, since all other
        /// values come from the view model.
        /// </summary>
        private readonly MarketingPromotion _promotion;

        public AddMarketing(MarketingBLL marketingBLL, MarketingPromotion promotion, PromotionProduct products)
        {
            InitializeComponent();
            _promotion = promotion;
            DataContext = _viewModel = new ViewModel(marketingBLL);
            if (promotion != null)
            {
                _viewModel.MarketName = promotion.PromotionName;
                _viewModel.StartTime = promotion.StartTime;
                _viewModel.EndTime = promotion.EndTime;
                _viewModel.Message = "正在读取活动产品...";
                // Products stays null until this callback runs; on error the error text replaces
                // the progress note and Products is left unset.
                ThreadProxy.Execute(marketingBLL.GetPromotionProducts, promotion, result =>
                {
                    _viewModel.Message = result.HasError ? result.Error.Message : string.Empty;
                    if (!result.HasError)
                        _viewModel.Products = (PromotionProduct)result.Result;
                });
            }
            else
            {
                // A new promotion gets the template products, or an empty PromotionProduct so the
                // bindings have a collection.
                _viewModel.Products = products ?? new PromotionProduct { ProductObjects = new ObservableCollection<StorePromProduct>() };
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            var vm = _viewModel;
            vm.Message = "正在保存活动...";
            ThreadProxy.Execute(() =>
            {
                long? promotionId;
                // Start or end times left empty fall back to the current time at the moment of
                // saving.
                return vm.MarketingBLL.Create(vm.MarketName, vm.StartTime ?? DateTime.Now, vm.EndTime ?? DateTime.Now, _promotion != null, vm.Products, out promotionId);
            }, result =>
            {
                vm.Message = string.Empty;
                if (result.HasError)
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                else if ((bool)result.Result)
                    DialogResult = true;
                else
                    MessageBoxHelper.ShowMessage("活动创建失败");
            });
        }

        private void Multiple_Click(object sender, RoutedEventArgs e)
        {
            var vm = _viewModel;
            // Requires a positive count and duration and both times; IntervalTime may be zero.
            if (vm.ActivitiesNumber <= 0 || vm.OnceActivitiesDuration <= 0 || vm.StartTime == null || vm.EndTime == null)
            {
                MessageBoxHelper.ShowMessage("请填写活动时间、活动次数和每次时长");
                return;
            }
            var view = new MultipleMarketingInfo(vm.MarketingBLL, vm.StartTime.Value, vm.EndTime.Value, vm.MarketName, vm.ActivitiesNumber, vm.OnceActivitiesDuration, vm.IntervalTime, vm.Products);
            // Owner ties the new window to this dialog; ShowDialog blocks until it closes, and its
            // result is not read.
            view.Owner = this;
            view.ShowDialog();
        }

        private class ViewModel : INotifyPropertyChanged
        {
            private PromotionProduct _products;
            private string _message;

            public ViewModel(MarketingBLL marketingBLL)
            {
                MarketingBLL = marketingBLL;
                // Defaults to a seven-day window starting at the moment the dialog opens.
                StartTime = DateTime.Now;
                EndTime = DateTime.Now.AddDays(7);
            }

            public MarketingBLL MarketingBLL { get; private set; }
            /// <summary>
            /// Only Products and Message raise PropertyChanged; these plain auto-properties do not.
            /// </summary>
            public string MarketName { get; set; }
            public DateTime? StartTime { get; set; }
            public DateTime? EndTime { get; set; }
            public int ActivitiesNumber { get; set; }
            public double OnceActivitiesDuration { get; set; }
            public double IntervalTime { get; set; }

            public PromotionProduct Products
            {
                get { return _products; }
                set { _products = value; OnPropertyChanged("Products"); }
            }

            public string Message
            {
                get { return _message; }
                set { _message = value; OnPropertyChanged("Message"); }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void OnPropertyChanged(string name)
            {
                // Copying the handler to a local before the null check means an unsubscribe
                // between the check and the call cannot null it.
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
