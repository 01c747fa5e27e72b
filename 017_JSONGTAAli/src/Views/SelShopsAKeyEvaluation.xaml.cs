/*
 * Shows a dialog for choosing which Ali shops to evaluate in one pass, and remembers that choice
 * between runs. The constructor binds the supplied shops to the list control and then restores
 * earlier choices from a settings file, so AliShops must be set before ReadConfig runs. ReadConfig
 * accepts the JSON written by SaveConfig, or falls back to an older line-based text layout.
 * Confirming the dialog writes the selected shop ids and the view model's flags back to that file,
 * which GetFilePath locates for both reading and writing.
 */
namespace JSON.GTA.Ali.Views
{
    using JSON.GTA.API.Contract;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;
    using System.IO;
    using System.Linq;
    using System.Windows;

    /// <summary>
    /// SelectShopsAKeyEvaluation.xaml 的交互逻辑
    /// </summary>
    public partial class SelectShopsAKeyEvaluation : BaseWindow
    {
        /// <summary>
        /// 视图模型
        /// </summary>
        public SelectAKeyEvaluationViewModel _viewModel;

        /// <summary>
        /// 构造SelectShopsAKeyEvaluation
        /// </summary>
        /// <param name="shops">店铺列表</param>
        public SelectShopsAKeyEvaluation(OnlineShop[] shops)
        {
            InitializeComponent();
            // The view model is also the DataContext, so the checkbox values bound in XAML and the
            // values written by SaveConfig are the same object.
            this.DataContext = _viewModel = new SelectAKeyEvaluationViewModel();
            this.downloadShop.ItemsSource = this.AliShops = shops;
            // This must come after AliShops is assigned, because restoring a saved selection looks
            // up shop ids in AliShops.
            this.ReadConfig();
        }

        /// <summary>
        /// 获取阿里的店铺列表
        /// </summary>
        public OnlineShop[] AliShops { get; private set; }

        /// <summary>
        /// 获取选中的店铺列表
        /// </summary>
        public OnlineShop[] SelAliShops
        {
            get
            {
                // The list control's current selection is copied into a new array on every read,
                // so callers get a snapshot rather than a live view.
                System.Collections.Generic.List<OnlineShop> shops = new System.Collections.Generic.List<OnlineShop>();
                var enumerator = this.downloadShop.SelectedItems.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    shops.Add(enumerator.Current as OnlineShop);
                }
                return shops.ToArray();
            }
        }

        /// <summary>
        /// 点击确定事件
        /// </summary>
        /// <param name="sender">控件对象</param>
        /// <param name="e">路由事件参数</param>
        private void OK_click(object sender, RoutedEventArgs e)
        {
            // An empty selection keeps the dialog open and shows a prompt.
            if (this.downloadShop.SelectedItems == null || this.SelAliShops.Length == 0)
            {
                MessageBoxHelper.ShowMessage("请选择店铺");
                return;
            }
            this.DialogResult = true;
            // The handler keeps running after DialogResult is set, so the selection is still read
            // from the control here and saved.
            this.SaveConfig();
        }

        /// <summary>
        /// 取消关闭
        /// </summary>
        /// <param name="sender">控件对象</param>
        /// <param name="e">路由事件参数</param>
        private void Cancel_click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// 保存配置
        /// </summary>
        private void SaveConfig()
        {
            string jsonStr = string.Empty;
            // The shop ids are collected in selection order. For example, selecting shops 3 and 7
            // stores ShopId as [3, 7] before the whole view model is serialized.
            System.Collections.Generic.List<int> shopIds = new System.Collections.Generic.List<int>();
            foreach (OnlineShop shop in this.SelAliShops)
            {
                shopIds.Add(shop.ShopId);
            }
            this._viewModel.ShopId = shopIds.ToArray();
            jsonStr = _viewModel.Serialize(SerializeType.JSON);
            // The whole file is overwritten, so an older text-format file is replaced by JSON on
            // the first confirm.
            System.IO.File.WriteAllText(this.GetFilePath(), jsonStr);
        }
        #region

        /// <summary>
        /// 读取配置
        /// </summary>
        private void ReadConfig()
        {
            string settingPath = this.GetFilePath();
            if (System.IO.File.Exists(settingPath))
            {
                try
                {
                    // Any exception in this block, including a file that is not valid JSON, drops
                    // into the line-based parser in the catch branch.
                    SelectAKeyEvaluationViewModel model = settingPath.Deserialize<SelectAKeyEvaluationViewModel>(SerializeType.JSON);
                    this._viewModel.IsDownloadOrderDetail = model.IsDownloadOrderDetail;
                    this._viewModel.IsDownloadOrderID = model.IsDownloadOrderID;
                    this._viewModel.IsLoadMark = model.IsLoadMark;
                    this._viewModel.ShopId = model.ShopId;
                    // A saved selection is restored only when it holds more than one id. Saved ids
                    // with no matching shop in AliShops are silently skipped.
                    if (this._viewModel.ShopId.Length > 1)
                    {
                        System.Collections.Generic.List<OnlineShop> shopList = new System.Collections.Generic.List<OnlineShop>();
                        foreach (int shopId in this._viewModel.ShopId)
                        {
                            int selShopId = shopId;
                            shopList.AddRange(this.AliShops.Where(i => i.ShopId == selShopId));
                        }
                        this.downloadShop.SelectedItems = shopList;
                    }
                    else if (AppContext.CurrentShop.ShopType == ShopType.Ali)
                    {
                        // With a single saved id or none, the saved list is ignored and the
                        // current shop is preselected, but only if it is an Ali shop.
                        this.downloadShop.SelectedItems = new OnlineShop[] { AppContext.CurrentShop };
                    }
                }
                catch
                {
                    // In the older layout, the first line may hold comma-separated shop ids and a
                    // later line a true/false flag. String.Split always returns at least one
                    // element, so Shopcount is never zero.
                    string[] strArr = System.IO.File.ReadAllText(settingPath).Split(new string[] { "\r\n" }, System.StringSplitOptions.None);
                    var Shopcount = strArr.Count();
                    if (Shopcount > 0)
                    {
                        string[] shopids = strArr[0].Split(',');
                        //选项偏移一行
                        int yi = 0;
                        bool isDown;
                        if (shopids.Length > 1)
                        {
                            System.Collections.Generic.List<OnlineShop> shopList = new System.Collections.Generic.List<OnlineShop>();
                            foreach (var shopid in shopids)
                            {
                                if (!string.IsNullOrWhiteSpace(shopid))
                                {
                                    int shopidInt = 0;
                                    int.TryParse(shopid, out shopidInt);
                                    shopList.AddRange(this.AliShops.Where(i => i.ShopId == shopidInt));
                                }
                            }
                            this.downloadShop.SelectedItems = shopList;
                            // With a shop-id line present, the flag sits on the next line. For
                            // example, "3,7\r\nTrue" selects shops 3 and 7 and reads "True" from
                            // index 1.
                            yi = 1;
                        }
                        else if (AppContext.CurrentShop.ShopType == ShopType.Ali)
                        {
                            this.downloadShop.SelectedItems = new OnlineShop[] { AppContext.CurrentShop };
                        }
                        // A file holding only "False" has no id list, so yi stays 0 and index 0 is
                        // parsed. False sets IsDownloadOrderID instead.
                        if (bool.TryParse(strArr[yi], out isDown))
                        {
                            if (isDown)
                            {
                                this._viewModel.IsDownloadOrderDetail = isDown;
                            }
                            else
                            {
                                this._viewModel.IsDownloadOrderID = true;//设置为对款式
                            }
                        }
                        else
                        {
                            // Text that is not a boolean defaults to downloading order details.
                            this._viewModel.IsDownloadOrderDetail = true;
                        }
                    }
                }
            }
            else
            {
                // On the first run, with no settings file, order details are downloaded by
                // default.
                this._viewModel.IsDownloadOrderDetail = true;
            }
        }

        /// <summary>
        /// 获取配置文件路径
        /// </summary>
        /// <returns>配置文件路径</returns>
        private string GetFilePath()
        {
            var set = OnlineShop.GetPlatformSettingPath(ShopType.Ali);
            // Reading and saving both use this one path, so the file name must stay identical for
            // them.
            return Path.Combine(set, "SelectShopsAkeyEvalution.txt");
        }

        private void ChkIsLoadMark_Click(object sender, RoutedEventArgs e)
        {
            // An indeterminate checkbox counts as false. The value reaches the file only through
            // SaveConfig on OK.
            this._viewModel.IsLoadMark = chkIsLoadMark.IsChecked ?? false;
        }
        #endregion
    }
}
