/*
 * Lets a user create or edit a marketing module in a dialog. The user picks a display style, sets
 * a title, a name and a product list, adjusts prices and discounts, and then saves. The window
 * binds to a view model that holds the module being edited. Handlers write into its Marketing
 * object and switch between two panels: _one, where a style is chosen, and _tow, where the module
 * is edited. Slow work (random draw, style loading, product refresh and save) goes through
 * ThreadProxy.Execute, with IsWaiting set before the call and cleared in its callback. The three
 * delegate fields are supplied by the code that opens the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Text.RegularExpressions;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.Utilities;
using JSON.GTA.Entity;
using JSON.GTA.API.Contract;
using ComboBox = System.Windows.Controls.ComboBox;

namespace JSON.GTA.ControlLibrary.MarketingModuleNew
{
    /// <summary>
    /// AddModuleNew.xaml 的交互逻辑
    /// </summary>
    public partial class AddModuleNew : BaseWindow
    {
        /// <summary>
        ///ViewModel
        /// </summary>
        private AddModuleNewViewModel viewModel;

        /// <summary>
        /// 是否自动更新折扣标志位
        /// </summary>
        bool IsUpdate = true;

        #region 参数

        /// <summary>
        /// 随机抽取产品
        /// </summary>
        public Func<int, MarketingProductNew[], List<MarketingProductNew>> RandomProduct;

        /// <summary>
        /// 模拟选品
        /// </summary>
        public Func<int, MarketingProductNew[], List<MarketingProductNew>> SelectProduct;

        /// <summary>
        /// 获取产品库数据
        /// </summary>
        public Func<MarketingProductNew[]> GetProductDatas;

        #endregion

        #region 初始化

        /// <summary>
        /// 新增构造
        /// </summary>
        /// <param name="onlineShop">线上店铺</param>
        /// <param name="moduleInfo">模块工具类</param>
        /// <param name="marketingModuleNew">营销模块</param>
        public AddModuleNew(OnlineShop onlineShop, MarketingModuleInfo moduleInfo, JSON.GTA.API.Contract.MarketingModuleNew marketingModuleNew = null)
        {
            InitializeComponent();
            // A null marketingModuleNew puts the view model in add mode. The window then stays on
            // the style-choice panel.
            this.DataContext = this.viewModel = new AddModuleNewViewModel(onlineShop, moduleInfo, marketingModuleNew);
            // In edit mode the style already exists, so the editing panel is shown at once and the
            // style choice is skipped.
            if (marketingModuleNew != null)
            {
                this.Title = "编辑 - 营销模块";
                this._one.Visibility = Visibility.Hidden;
                this._tow.Visibility = Visibility.Visible;
            }
        }

        #endregion

        #region 事件

        /// <summary>
        /// 随机抽取选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RandomProduct_Selected(object sender, SelectionChangedEventArgs e)
        {
            // A null SelectedItem means the selection was cleared, so nothing is drawn.
            if ((e.Source as ComboBox).SelectedItem != null)
            {
                int count = (int)randomProduct.SelectedValue;
                // A selected value of zero or less draws nothing. This also covers the reset to
                // index 0 done by SelectProduct_Click.
                if (count <= 0) return;
                viewModel.IsWaiting = true;
                viewModel.WaitMessage = "生成模块产品...";
                // The combo stays disabled until RandomProductCallbackMethod runs, so a second
                // draw cannot start while one is pending.
                randomProduct.IsEnabled = false;
                ThreadProxy.Execute(RandomProduct, count, viewModel.Marketing.MarketingProduct, RandomProductCallbackMethod);
            }
        }

        #region 随机抽取回调
        /// <summary>
        /// 随机抽取回调
        /// </summary>
        /// <param name="obj"></param>
        private void RandomProductCallbackMethod(ThreadProxyCallbackResult obj)
        {
            // The wait state and the combo are restored before the error check, so the window is
            // usable again whether or not the draw failed.
            viewModel.IsWaiting = false;
            randomProduct.IsEnabled = true;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            List<MarketingProductNew> result = obj.Result as List<MarketingProductNew>;
            // The whole array is replaced with a new one rather than changed in place.
            viewModel.Marketing.MarketingProduct = result.ToArray();
        }
        #endregion

        /// <summary>
        /// 模拟选品
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectProduct_Click(object sender, RoutedEventArgs e)
        {
            if (SelectProduct != null)
            {
                // Only a result for which IsEmptyAndGreaterThanZero holds replaces the products.
                // Any other result leaves the list as it was.
                var result = SelectProduct(viewModel.Marketing.JsonContent.RowShowNumber, viewModel.Marketing.MarketingProduct);
                if (result.IsEmptyAndGreaterThanZero())
                {
                    viewModel.Marketing.MarketingProduct = result.ToArray();
                    // Resetting the combo to the first item means choosing the same count again
                    // later still raises SelectionChanged.
                    randomProduct.SelectedIndex = 0;
                    return;
                }
            }
            else
            {
                // The dialog gets the product source, the per-row count and the current products.
                // Its Products are taken only when it closes with true.
                NewRelatedProduct view = new NewRelatedProduct(GetProductDatas, viewModel.Marketing.JsonContent.RowShowNumber, viewModel.Marketing.MarketingProduct);
                if (view.ShowDialog() == true)
                {
                    viewModel.Marketing.MarketingProduct = view.Products;
                    randomProduct.SelectedIndex = 0;
                }
            }
        }

        #region 更新产品回调
        /// <summary>
        /// 更新产品回调
        /// </summary>
        /// <param name="result"></param>
        private void UpdateProCallBack(ThreadProxyCallbackResult result)
        {
            // Serves as the completion callback for RefreshProByLocal. It reports either the error
            // message or a success message.
            viewModel.IsWaiting = false;
            viewModel.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage("更新成功");
        }
        #endregion

        /// <summary>
        /// 取消按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        /// <summary>
        /// 汇率按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            // The usage record is written before the exchange-rate window opens.
            FunctionRecord.Current.Record(GtaFunctions.Marketing_Add_ExchangeRate_OpenWindow);
            ExchangeRate exchangeRate = new ExchangeRate();
            // Setting Owner ties the modal window to this dialog.
            exchangeRate.Owner = this;
            exchangeRate.ShowDialog();
        }

        /// <summary>
        /// 添加或编辑的回调方法
        /// </summary>
        /// <param name="obj">回调的结果</param>
        private void saveOrEditCallback(Utilities.ThreadProxyCallbackResult obj)
        {
            this.viewModel.IsWaiting = false;
            if (obj.HasError)
            {
                // Only the first line of the error text, split on CRLF, is shown to the user.
                MessageBoxHelper.ShowMessage( System.Linq.Enumerable.First(obj.Error.Message.SplitExt("\r\n")));
            }
            else
            {
                // The dialog closes with true only after the save succeeds. On error it stays open
                // and keeps the user's edits.
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// 点击ok按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // A non-empty validation message on Marketing blocks saving and is shown as is.
            if (!string.IsNullOrWhiteSpace(this.viewModel.Marketing.Error))
            {
                MessageBoxHelper.ShowMessage(this.viewModel.Marketing.Error);
                return;
            }

            // Matches any single character in the CJK ideograph range U+4E00 to U+9FA5.
            Regex regex = new Regex("[\u4e00-\u9fa5]");

            // A title containing even one such character is rejected before any other check runs.
            if (this.viewModel.Marketing.JsonContent.TitleProperties.TextBlock.Text != null &&
                regex.IsMatch(this.viewModel.Marketing.JsonContent.TitleProperties.TextBlock.Text))
            {
                MessageBoxHelper.ShowMessage("标题内容不支持文字");
                return;
            }

            // The product count must be a whole multiple of RowShowNumber so that every row is
            // full.
            if (this.viewModel.Marketing.MarketingProduct.Count() % this.viewModel.Marketing.JsonContent.RowShowNumber > 0)
            {
                // The number missing from the last row. For example, with RowShowNumber 4 and 10
                // products: 10 % 4 = 2, so i = 4 - 2 = 2.
                int i = this.viewModel.Marketing.JsonContent.RowShowNumber - this.viewModel.Marketing.MarketingProduct.Count() % this.viewModel.Marketing.JsonContent.RowShowNumber;
                MessageBoxHelper.ShowDialogMessage(string.Format("当前活动产品最后一行缺少{0}个产品，请修改后在保存", i), null);
                return;
            }

            // When other modules reference this one, saving pushes changes to them, so the user
            // must confirm first. Answering no cancels the save.
            if (this.viewModel.Marketing.ProductRelation != null && this.viewModel.Marketing.ProductRelation.Count() > 0)
            {
                if (!MessageBoxHelper.ConfirmYesNo(string.Format("请确认是否修改模块？{0}当前模块已引用 {1} 次,更新将自动同步至引用模块的产品.{0}更新结果请在任务详情查看",Environment.NewLine,this.viewModel.Marketing.ProductRelation.Count())))
                    return;
            }            

            this.viewModel.IsWaiting = true;
            this.viewModel.WaitMessage = "保存模块图片...";

            // SaveOrEdit runs on a worker thread. saveOrEditCallback then clears the wait state
            // and closes the dialog or shows the error.
            JSON.GTA.Utilities.ThreadProxy.Execute(this.viewModel.SaveOrEdit, saveOrEditCallback);
        }

        /// <summary>
        /// 选中模块的样式并显示出来
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SelectModule_Click(object sender, RoutedEventArgs e)
        {
            // Each style button carries its MarketingModuleStyle in Tag.
            MarketingModuleStyle data = (sender as Button).Tag as MarketingModuleStyle;
            viewModel.ChooseData = data;
            viewModel.WaitMessage = "正在加载样式....";
            viewModel.IsWaiting = true;

            #region 使用线程修改，更新模块引用的产品数量更新，不是用线程会出现 该程序将在此框架中更改 WpfGraphicsDevice ，直到数据模板更改完成后。
            // Only UpdateModuleStyleCount runs on the worker. Everything inside the callback below
            // updates the view model after it finishes.
            ThreadProxy.Execute(viewModel.UpdateModuleStyleCount, data.DataTemplateKey, obj =>
            {
                viewModel.WaitMessage = "";
                viewModel.IsWaiting = false;

                if (obj.HasError)
                {
                    MessageBoxHelper.ShowMessage(obj.Error.Message);
                    return;
                }

                this._one.Visibility = Visibility.Hidden;
                this._tow.Visibility = Visibility.Visible;

                // The title and row count already entered are captured here so they survive
                // switching to a new style.
                string oldTitle = viewModel.Title;
                int oldRowShowNumber = viewModel.RowShowNumber;

                //样式实体json
                this.viewModel.Marketing.JsonContent = this.viewModel.ChooseData.JsonContent;
                // The style's content fields are copied into the module being edited.
                this.viewModel.Marketing.Content = this.viewModel.ChooseData.Content;
                this.viewModel.Marketing.FirstContent = this.viewModel.ChooseData.FirstContent;
                this.viewModel.Marketing.FirstDescribeContent = this.viewModel.ChooseData.FirstDescribeJsonContent;
                //添加随机抽取
                this.viewModel.AddLoaderRandomProduct();

                // Everything after this line writes to the object Clone returns, not to the
                // Marketing object filled above.
                this.viewModel.Marketing = this.viewModel.Clone(this.viewModel.Marketing);

                // A non-empty earlier title overrides the style's title. Otherwise the style's
                // default title is copied back into viewModel.Title.
                if(!string.IsNullOrWhiteSpace(oldTitle))
                {
                    viewModel.Marketing.JsonContent.TitleProperties.TextBlock.Text = oldTitle;
                }else
                {
                    viewModel.Title = viewModel.Marketing.JsonContent.TitleProperties.TextBlock.Text;
                }

                // The same rule applies to the row count: a positive earlier value wins, otherwise
                // the style's value is adopted.
                if (oldRowShowNumber >0)
                {
                    this.viewModel.Marketing.JsonContent.RowShowNumber = oldRowShowNumber;
                }
                else
                {
                    this.viewModel.RowShowNumber = this.viewModel.Marketing.JsonContent.RowShowNumber;
                }


                // The display switches follow the newly chosen style and do not keep any earlier
                // setting.
                this.viewModel.IsDisplayDiscount = this.viewModel.Marketing.JsonContent.IsDisplayDiscount;
                this.viewModel.IsDisplayPrice = this.viewModel.Marketing.JsonContent.IsDisplayPrice;

                // With no products, DefaultRowShowNumber placeholder items are created so the
                // preview has content. For example, a default of 4 gives four items, each with
                // price and discount price 10000.
                if(!this.viewModel.Marketing.MarketingProduct.IsEmptyAndGreaterThanZero())
                {
                    List<MarketingProductNew> marketingProductNews = new List<MarketingProductNew>();

                    for (int i = 0; i < viewModel.Marketing.JsonContent.DefaultRowShowNumber; i++)
                    {
                        MarketingProductNew marketingProductNew = new MarketingProductNew();
                        marketingProductNew.Title = "test01";
                        marketingProductNew.Price = 1e4;
                        marketingProductNew.DiscountPrice = 1e4;
                        marketingProductNew.ImageUrl = "http://images.example/Data/Images/productImage.png";
                        marketingProductNews.Add(marketingProductNew);
                    }

                    this.viewModel.Marketing.MarketingProduct = marketingProductNews.ToArray();
                }

                // The kept title and row count are also applied to FirstRowJsonContent, so the
                // first row matches the rest of the module.
                if (!string.IsNullOrWhiteSpace(oldTitle))
                {
                    this.viewModel.Marketing.FirstRowJsonContent.TitleProperties.TextBlock.Text = oldTitle;
                }

                if (oldRowShowNumber > 0)
                {
                    this.viewModel.Marketing.FirstRowJsonContent.RowShowNumber = oldRowShowNumber;
                }

            }); 
            #endregion          
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Goes back to the style-choice panel. The view model keeps the current edits, and
            // picking a style runs SelectModule_Click again.
            this._one.Visibility = Visibility.Visible;
            this._tow.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 批量折扣
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void batchDiscount_Click(object sender, RoutedEventArgs e)
        {
            BatchDiscounts batchDiscounts = new BatchDiscounts();

            // Products get a discount only if the dialog returns true and products exist.
            if(batchDiscounts.ShowDialog()==true && this.viewModel.Marketing.MarketingProduct.IsEmptyAndGreaterThanZero())
            {
                foreach (var item in this.viewModel.Marketing.MarketingProduct)
                {
                    // Each product gets the same Discount. DiscountPrice is not recalculated in
                    // this loop.
                    item.Discount = batchDiscounts.Discount;
                }
            }
        }

        /// <summary>
        /// 标题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // The title is written on every keystroke, so OK_Click checks the latest text.
            this.viewModel.Marketing.JsonContent.TitleProperties.TextBlock.Text = textBox.Text;
        }

        /// <summary>
        /// 折后价格自动计算折扣
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Tag holds the product row that this price box belongs to.
            MarketingProductNew model = textBox.Tag as MarketingProductNew;

            if(!string.IsNullOrWhiteSpace(textBox.Text))
            {
                double result = 0;
                if (double.TryParse(textBox.Text ,out result))
                {
                    model.DiscountPrice = result;
                    if(model.DiscountPrice >0)
                    {
                        if(model.Price > 0)
                        {
                            if (IsUpdate)
                            {
                                IsUpdate = false;
                                // The discount is the truncated percent off. For example, Price
                                // 300 and DiscountPrice 200 give 100 - 66.67 = 33.33, which
                                // becomes 33.
                                model.Discount = (int)(100 - ((model.DiscountPrice * 100) / model.Price)).Value;
                                IsUpdate = true;
                            }
                        }
                    }
                }
            }else
            {
                // Clearing the box sets DiscountPrice to null and leaves Discount unchanged.
                model.DiscountPrice = null;
            }
            


        }

        /// <summary>
        /// 价格自动修改折后价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged_2(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            MarketingProductNew model = textBox.Tag as MarketingProductNew;

            if (!string.IsNullOrWhiteSpace(textBox.Text))
            {
                double result = 0;
                if (double.TryParse(textBox.Text, out result))
                {
                    // Price is stored even when no discounted price exists yet. In that case
                    // nothing else changes.
                    model.Price = result;
                    if (model.DiscountPrice > 0)
                    {
                        if (model.Price > 0)
                        {
                            if (IsUpdate)
                            {
                                IsUpdate = false;
                                // DiscountPrice is recomputed from the kept Discount and rounded
                                // to 2 places. For example, Price 199 and Discount 15 give 199 *
                                // 85 / 100 = 169.15.
                                model.DiscountPrice = Math.Round((model.Price * (100-model.Discount)/100).GetValueOrDefault(),2);
                                IsUpdate = true;
                            }
                        }
                    }
                }
            }else
            {
                // Clearing the box sets Price to null, and DiscountPrice keeps its last value.
                model.Price = null;
            }
            

        }

        /// <summary>
        /// 折扣自动修改折后价格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged_3(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            MarketingProductNew model = textBox.Tag as MarketingProductNew;
            if (!string.IsNullOrWhiteSpace(textBox.Text))
            {
                int result = 0;
                if (int.TryParse(textBox.Text, out result))
                {
                    // A non-integer entry is ignored, so the previous Discount stays.
                    model.Discount = result;
                    if (model.Price > 0)
                    {
                        if (IsUpdate)
                        {
                            IsUpdate = false;

                            // For example, Price 80 and Discount 25 give DiscountPrice 80 * 75 /
                            // 100 = 60.
                            model.DiscountPrice = Math.Round((model.Price * (100 - model.Discount) / 100).GetValueOrDefault(), 2);

                            IsUpdate = true;
                        }
                    }
                }
            }else
            {
                // Clearing the discount sets it to 0 without recalculating DiscountPrice.
                model.Discount = 0;
            }
            

        }

        /// <summary>
        /// 从产品库提取数据是刷新产品基本数据
        /// </summary>
        private void RefreshProByLocal()
        {
            // GetProductInfo refreshes each product and adds any product it could not refresh to
            // errors. Those products are dropped afterwards.
            List<MarketingProductNew> errors = new List<MarketingProductNew>();

            for (int i = 0; i < viewModel.Marketing.MarketingProduct.Count(); i++)
            {
                // The progress counter is one-based, for example "3/10" while the third of ten
                // products is handled.
                this.viewModel.WaitMessage = string.Format("正在更新产品请稍后...{0}/{1}", i + 1, viewModel.Marketing.MarketingProduct.Count());
                var item = this.viewModel.Marketing.MarketingProduct[i];
                this.viewModel.ModuleInfo.GetProductInfo(item, errors);
            }

            if(errors.IsEmptyAndGreaterThanZero())
            {
                // A list copy is used because the array cannot shrink. Remove matches items
                // through their Equals.
                var temp = this.viewModel.Marketing.MarketingProduct.ToList();
                foreach (var item in errors)
                {
                    temp.Remove(item);
                }
                // A new, shorter array replaces the old one only when some products failed.
                this.viewModel.Marketing.MarketingProduct = temp.ToArray();
            }
        }

        /// <summary>
        /// 刷新产品信息按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RefreshProByLocal_Click(object sender, RoutedEventArgs e)
        {
            // The refresh runs only when the module has products. Otherwise the user is told no
            // data is selected.
            if(this.viewModel.Marketing.MarketingProduct.IsEmptyAndGreaterThanZero())
            {
                this.viewModel.IsWaiting = true;
                this.viewModel.WaitMessage = "正在从线上更新产品请稍后...";
                // RefreshProByLocal runs on a worker thread. UpdateProCallBack clears the wait
                // state and reports the result.
                JSON.GTA.Utilities.ThreadProxy.Execute(RefreshProByLocal, UpdateProCallBack);
            }else
            {
                MessageBoxHelper.ShowMessage("当前模版没有选择数据！");
            }
        }

        /// <summary>
        /// 模块名称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBoxName_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // The module name is written on every keystroke straight into Marketing.
            this.viewModel.Marketing.ModuleName = textBox.Text;
        }
        #endregion
    }
}
