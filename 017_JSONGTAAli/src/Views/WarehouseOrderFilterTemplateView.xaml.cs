using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Warehouse;
using LogisticsBLL = JSON.GTA.Ali.BLL.LogisticsBLL;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 快捷发货设置（旧订单页 OrderManage）：快捷发货模板的新增、修改、删除。一个模板是：哪些订单（本地保存的订单筛选）、
    /// 用哪个线上物流、包裹的属性，以及用于哪些店铺（每店一个地址设置，地址在快捷发货时选）。
    /// </summary>
    public partial class WarehouseOrderFilterTemplateView : BaseWindow
    {
        private readonly TemplateViewModel _viewModel;

        public WarehouseOrderFilterTemplateView()
        {
            InitializeComponent();
            cmbFilter.ItemsSource = CustomFilterBLL.CreateInstances().OldGetFilterDatas();
            cmbLogistics.ItemsSource = LogisticsBLL.EnsureInstance().AllLogisticses;
            cmbRefund.ItemsSource = new[] { UndeliverableDecision.Return, UndeliverableDecision.Abandon };
            DataContext = _viewModel = new TemplateViewModel();
            _viewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "SelectedTemplate")
                {
                    shopList.ItemsSource = _viewModel.Shops;
                }
            };
            _viewModel.SelectedTemplate = _viewModel.Templates.FirstOrDefault();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Add();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedTemplate == null)
            {
                MessageBoxHelper.ShowMessage(lang.NoSelectItemsMessage);
                return;
            }
            if (MessageBoxHelper.ConfirmYesNo("确定删除选中的快捷发货模板？") && !_viewModel.Delete())
            {
                MessageBoxHelper.ShowMessage("删除失败");
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            string error = _viewModel.Save();
            if (!string.IsNullOrEmpty(error))
            {
                MessageBoxHelper.ShowMessage(error);
            }
        }

        /// <summary>
        /// 模板列表与所选模板的店铺选择
        /// </summary>
        public class TemplateViewModel : PropertyChangedObject
        {
            private QuickTemplateInfo _selectedTemplate;

            public TemplateViewModel()
            {
                // a copy: a new template joins the saved ones only when it is saved
                Templates = new ObservableCollection<QuickTemplateInfo>(QuickTemplateBLL.CreateInstances().Filters);
            }

            public ObservableCollection<QuickTemplateInfo> Templates { get; private set; }

            /// <summary>
            /// 速卖通店铺，勾选的是所选模板使用的店铺
            /// </summary>
            public ShopAddress[] Shops { get; private set; }

            public QuickTemplateInfo SelectedTemplate
            {
                get { return _selectedTemplate; }
                set
                {
                    _selectedTemplate = value;
                    Shops = value == null ? new ShopAddress[0] : AppContext.AssociatedShops
                        .Where(s => s.ShopType == ShopType.Ali)
                        .Select(s => ShopAddressOf(value, s))
                        .ToArray();
                    OnPropertyChanged("SelectedTemplate");
                }
            }

            private static ShopAddress ShopAddressOf(QuickTemplateInfo template, OnlineShop shop)
            {
                var kept = template.ShopAddressInfo == null ? null : template.ShopAddressInfo.FirstOrDefault(a => a.ShopId == shop.ShopId);
                var address = new ShopAddress(shop) { IsSelected = kept != null };
                if (kept != null)
                {
                    address.SenderAddressId = kept.SenderAddressId;
                    address.PickUpAddressId = kept.PickUpAddressId;
                    address.RefundAddressId = kept.RefundAddressId;
                }
                return address;
            }

            public void Add()
            {
                var template = new QuickTemplateInfo { FileName = "新模板", IsEnable = true };
                Templates.Add(template);
                SelectedTemplate = template;
            }

            public bool Delete()
            {
                var template = SelectedTemplate;
                if (template.Id != Guid.Empty && !QuickTemplateBLL.CreateInstances().DeleteTemplate(template))
                {
                    return false;
                }
                Templates.Remove(template);
                SelectedTemplate = Templates.FirstOrDefault();
                return true;
            }

            /// <summary>
            /// 保存所选模板；名称、物流与店铺必填，返回错误消息（保存成功时为空）
            /// </summary>
            public string Save()
            {
                var template = SelectedTemplate;
                if (template == null)
                    return lang.NoSelectItemsMessage;
                if (string.IsNullOrWhiteSpace(template.FileName))
                    return "请填写模板名称";
                if (string.IsNullOrWhiteSpace(template.LogisticsServiceName))
                    return "请选择线上物流";
                var shops = Shops.Where(s => s.IsSelected).ToArray();
                if (shops.Length == 0)
                    return "请选择使用的店铺";
                var way = LogisticsBLL.EnsureInstance().AllLogisticses.FirstOrDefault(l => l.ServiceName == template.LogisticsServiceName);
                if (way != null)
                {
                    template.LogisticsServiceId = way.ServiceName;
                    template.LogisticsWayServiceId = way.SeqId;
                }
                template.ShopAddressInfo = shops;
                return QuickTemplateBLL.CreateInstances().SaveTemplate(template) ? null : "保存失败";
            }
        }
    }
}
