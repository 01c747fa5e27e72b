/*
 * Collects car models into YearNavigations, grouped under a "Make Model" parent and then a year
 * node, and lets the user tick the ones to use. Models come from the caller, as ticked ones, or
 * are loaded in the background from online product IDs, unticked. Every addition goes through
 * AddModels, which skips any Afid already listed and then reapplies the current search. On OK, at
 * least one model must be ticked. In batch mode the window then hands off to
 * CarCascadePublishProduct; in edit mode it simply closes with true.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Ali.Views.CarCascade
{
    /// <summary>
    /// 车型确认：勾选要添加或删除的车型（品牌 车系 >> 年份 分组，可按引擎、车型搜索）。
    /// 产品管理的批量添加/删除车型确认后交给 CarCascadePublishProduct 提交；产品编辑的车型属性读取
    /// CarmodelFindbytecids 中勾选的车型。可选的车型：传入的车型（已勾选）、所选线上产品现有的车型
    /// （删除时），以及按产品ID读取的某个线上产品的车型。
    /// </summary>
    public partial class CarCascadeConfirm : BaseWindow
    {
        private readonly bool _isDelete;
        /// <summary>
        /// Null in edit mode. OK_Click uses this to decide whether to open the publish window.
        /// </summary>
        private readonly AliProductItem[] _aliProductItems;
        private readonly OnlineShop _shop;

        /// <summary>
        /// 产品管理：isDelete 为删除所选车型，否则添加；aliProductItems 为所选中的线上、类目支持车型库的产品
        /// </summary>
        public CarCascadeConfirm(bool isDelete, AliProductItem[] selectedItems, AliProductItem[] aliProductItems, OnlineShop shop)
            : this(shop)
        {
            _isDelete = isDelete;
            _aliProductItems = aliProductItems;
            Title = isDelete ? "批量删除车型" : "批量添加车型";
            Summary = string.Format("已选择 {0} 个产品，其中 {1} 个为线上产品且类目支持车型库，将{2}勾选的车型。",
                selectedItems.Length, aliProductItems.Length, isDelete ? "删除" : "添加");
            if (isDelete)
            {
                // 删除时列出这些产品现有的车型
                Load(aliProductItems.Where(p => p.ProductId.HasValue).Select(p => p.ProductId.Value).ToArray(), false);
            }
        }

        /// <summary>
        /// 产品编辑：carCascadeDatas 为已选的车型
        /// </summary>
        public CarCascadeConfirm(CarCascadeData[] carCascadeDatas, OnlineShop shop)
            : this(shop)
        {
            Summary = "勾选产品适用的车型。";
            // In edit mode, the models passed in start out ticked.
            AddModels(carCascadeDatas, true);
        }

        private CarCascadeConfirm(OnlineShop shop)
        {
            InitializeComponent();
            _shop = shop;
            // Binds Summary and YearNavigations in the XAML to this window.
            DataContext = this;
        }

        public string Summary { get; private set; }

        /// <summary>
        /// 车型，按 品牌 车系 >> 年份 分组
        /// </summary>
        public ObservableCollection<NewNavigation> YearNavigations { get; } = new ObservableCollection<NewNavigation>();

        /// <summary>
        /// 列出的全部车型（IsSelected 为勾选的）
        /// </summary>
        public CarmodelFindbytecidsDataSourceList[] CarmodelFindbytecids
        {
            // Rebuilt on every read, so it always matches the current year nodes.
            get { return YearNavigations.SelectMany(n => n.DataSourceLists).ToArray(); }
        }

        /// <summary>
        /// 加入车型：同一车型（Afid）只列一次，已列出的保持原勾选
        /// </summary>
        private void AddModels(IEnumerable<CarCascadeData> datas, bool isSelected)
        {
            if (datas == null) return;
            // HashSet.Add returns false for an Afid already seen, so the filter skips both models
            // already listed and repeats within datas.
            var listed = new HashSet<string>(CarmodelFindbytecids.Select(r => r.Afid));
            foreach (var data in datas.Where(d => d != null && listed.Add(d.Afid)))
            {
                // string.Format turns a null Model into an empty string, so "Ford" with no model
                // groups under "Ford".
                string group = string.Format("{0} {1}", data.Make, data.Model).Trim();
                var year = YearNavigations.FirstOrDefault(n => n.Parent.Title == group && n.Title == data.Year);
                if (year == null)
                {
                    // Reuses an existing parent with the same title, so all years of one make and
                    // model share one parent node.
                    var parent = YearNavigations.Select(n => n.Parent).FirstOrDefault(p => p.Title == group) ?? new NewNavigation { Title = group };
                    year = new NewNavigation { Parent = parent, Title = data.Year, DataSourceLists = new CarmodelFindbytecidsDataSourceList[0] };
                    YearNavigations.Add(year);
                }
                var row = new CarmodelFindbytecidsDataSourceList
                {
                    Afid = data.Afid,
                    CarType = data.CarType,
                    Country = data.Country,
                    Engine = data.Engine,
                    Make = data.Make,
                    Model = data.Model,
                    Trim = data.Trim,
                    Year = data.Year,
                    IsSelected = isSelected,
                    Parent = year,
                };
                // The array is rebuilt with each new row, and the year's Count follows its length.
                year.DataSourceLists = year.DataSourceLists.Concat(new[] { row }).ToArray();
                year.Count = year.DataSourceLists.Length;
                // The parent's count is the sum over its years: for example, 2018 with 3 models
                // and 2019 with 2 gives 5.
                year.Parent.Count = YearNavigations.Where(n => n.Parent == year.Parent).Sum(n => n.Count);
                year.OnPropertyChanged();
            }
            // Reapplies the current search text, so new rows follow the active filter.
            Search();
        }

        /// <summary>
        /// 读取线上产品的车型
        /// </summary>
        private void Load(long[] productIds, bool isSelected)
        {
            // With no IDs there is no background call, and the buttons stay enabled.
            if (productIds.Length == 0) return;
            IsWaiting(true);
            ThreadProxy.Execute<long[], CarCascadeData[]>(ids =>
            {
                var categoryBLL = ProductCategory2BLL.CreateInstance(_shop);
                // Fetches each product's models one after another and joins them into one array.
                return ids.SelectMany(id => categoryBLL.CarmodelFindListByProductId(id)).ToArray();
            }, productIds, result =>
            {
                IsWaiting(false);
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                // If the result is not a CarCascadeData array, AddModels receives null and adds
                // nothing.
                AddModels(result.Result as CarCascadeData[], isSelected);
            });
        }

        private void IsWaiting(bool waiting)
        {
            // Load and OK stay disabled while a fetch runs.
            loadButton.IsEnabled = okButton.IsEnabled = !waiting;
            waitText.Visibility = waiting ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Search()
        {
            // Splits on spaces, ASCII commas and full-width commas. An empty box gives no terms.
            string[] terms = (searchBox.Text ?? string.Empty).Split(new[] { ' ', ',', '，' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var navigation in YearNavigations)
            {
                navigation.Search(terms, true);
            }
        }

        private void Search_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private void LoadFromProduct_Click(object sender, RoutedEventArgs e)
        {
            long productId;
            // An empty or non-numeric ID is rejected before any load.
            if (!long.TryParse(productIdBox.Text?.Trim(), out productId))
            {
                MessageBoxHelper.ShowMessage("请输入线上产品ID");
                return;
            }
            Load(new[] { productId }, false);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (!CarmodelFindbytecids.Any(r => r.IsSelected))
            {
                MessageBoxHelper.ShowMessage("请勾选车型");
                return;
            }
            if (_aliProductItems != null)
            {
                // The window is hidden, not closed, while the publish dialog runs with the same
                // owner. DialogResult is set to true after that dialog closes, whatever its own
                // result was.
                Hide();
                new CarCascadePublishProduct(_isDelete, _aliProductItems, YearNavigations, _shop) { Owner = Owner }.ShowDialog();
            }
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
