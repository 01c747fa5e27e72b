/*
 * Backs the print-settings dialog for one shop type and logistics company. The view creates its
 * view model and binds to it, and closes with a true DialogResult when OK is clicked. The view
 * model starts with three empty observable collections and holds the labels the user picks.
 * PrintConfig reads the selection from PrintConfigs each time it is asked, so it reflects the
 * checkboxes as they stand when the dialog closes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.LogisticsNew.Model;
using Willv.Logistics.Sdk.Enums;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// 第三方物流商（物流 SDK 的物流公司）面单的打印设置：面单模板、报关单模板、打印内容。
    /// 模板由物流商的接口组件提供，本程序不带这些组件，列表为空，打印时按默认模板（SeqId 0）。
    /// 确定后订单页读 viewModel.SelectLabel/SelectShippingLabel 与 PrintConfig（选中的打印内容）。
    /// </summary>
    public partial class NewPrintManagerView
    {
        /// <summary>
        /// This is a public field so the caller can read the chosen labels after the dialog closes;
        /// the same object serves as the DataContext.
        /// </summary>
        public NewPrintManagerViewModel viewModel;

        public NewPrintManagerView(ShopType shopType, LogisticsCompanyEnum company)
        {
            InitializeComponent();
            DataContext = viewModel = new NewPrintManagerViewModel(shopType, company);
        }

        /// <summary>
        /// 选中的打印内容
        /// </summary>
        public NewPrintConfig[] PrintConfig
        {
            // This is evaluated on every read, and with no configs it returns an empty array
            // rather than null.
            get { return viewModel.PrintConfigs.Where(c => c.IsSelected).ToArray(); }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true closes the modal dialog and makes ShowDialog return
            // true.
            DialogResult = true;
        }
    }

    /// <summary>
    /// 物流商的一个面单模板
    /// </summary>
    public class NewPrintLabel
    {
        public int SeqId { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// 一项可选的打印内容（选中时它的配置项随面单交给物流商）
    /// </summary>
    public class NewPrintConfig
    {
        public string Name { get; set; }

        public bool IsSelected { get; set; }

        public List<LogisticsConfig> Properties { get; set; }

        public IEnumerable<LogisticsConfig> GetProperties()
        {
            // When Properties was never set, callers get an empty list instead of null and can
            // enumerate it without checking.
            return Properties ?? new List<LogisticsConfig>();
        }
    }

    public class NewPrintManagerViewModel
    {
        public NewPrintManagerViewModel(ShopType shopType, LogisticsCompanyEnum company)
        {
            ShopType = shopType;
            Company = company;
            // The collections are created once and have private setters, so bindings always see
            // the same instances.
            Labels = new ObservableCollection<NewPrintLabel>();
            ShippingLabels = new ObservableCollection<NewPrintLabel>();
            PrintConfigs = new ObservableCollection<NewPrintConfig>();
        }

        public ShopType ShopType { get; private set; }

        public LogisticsCompanyEnum Company { get; private set; }

        public string CompanyName
        {
            // The display text is the enum's description, computed again on each read.
            get { return Company.GetDescription(); }
        }

        public ObservableCollection<NewPrintLabel> Labels { get; private set; }

        public ObservableCollection<NewPrintLabel> ShippingLabels { get; private set; }

        public ObservableCollection<NewPrintConfig> PrintConfigs { get; private set; }

        public NewPrintLabel SelectLabel { get; set; }

        public NewPrintLabel SelectShippingLabel { get; set; }
    }
}
