/*
 * A WPF window for batch-editing the SKUs of products in a shop, backed by a BatchSkuViewModel
 * that is also its DataContext. Whenever the view model reports a non-null selected category, the
 * list's columns are rebuilt: fixed selection, picture and title columns, then one column per
 * distinct SKU attribute found in that category's products, then update and SKU columns. The edit
 * buttons run view-model work on a background thread through ThreadProxy. Their callbacks clear
 * the wait state, report errors, and may open a dialog that starts a second background run.
 * Actions on selected rows require at least one selected row.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModel;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace JSON.GTA.Ali.Views
{
    public partial class BatchSKUSub : JSON.GTA.ControlLibrary.BaseWindow
    {
        /// <summary>
        /// Lets UpdateVeiwColumns pass itself to Dispatcher.Invoke when it is called off the UI
        /// thread.
        /// </summary>
        private delegate void UpdateVeiwColumnsHandl();

        private readonly BatchSkuViewModel _viewModel;

        public BatchSKUSub(OnlineShop currentShop, AliProduct[] productList)
        {
            InitializeComponent();
            // The handler is attached only after the view model is built, so a category selected
            // inside its constructor does not rebuild the columns.
            this.DataContext = _viewModel = new BatchSkuViewModel(currentShop, productList);
            _viewModel.SelectedCategoryChange += new EventHandler(_viewModel_SelectedCategoryChange);
        }

        void _viewModel_SelectedCategoryChange(object sender, EventArgs e)
        {
            // A null category leaves the existing columns and items untouched.
            if (this._viewModel.SelectedCategory != null)
            {
                UpdateVeiwColumns();
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread; from any other thread it re-invokes itself through
        /// Dispatcher.Invoke and waits for that call to finish.
        /// </summary>
        private void UpdateVeiwColumns()
        {
            if (Application.Current.IsUIThread())
            {
                //先清空原列头，再重绘列头
                gridView.Columns.Clear();
                gridView.Columns.Add(SelectColumn);
                gridView.Columns.Add(colPicture);
                gridView.Columns.Add(colTitle);

                //添加动态列头
                Dictionary<long, string> skuNameList = new Dictionary<long, string>();
                foreach (ProductSku item in this._viewModel.SelectedCategory.Datas)
                {
                    if (item.Product.SkuPropertyList != null)
                    {
                        foreach (AliProductSkuProperty attr in item.Product.SkuPropertyList)
                        {
                            if (!skuNameList.Keys.Contains<long>(attr.AttrId))
                            {
                                // Attr must be an AliProductAttribute2, otherwise this cast throws
                                // InvalidCastException.
                                skuNameList.Add(attr.AttrId, ((AliProductAttribute2)attr.Attr).DisplayName);
                            }
                        }
                    }
                }

                long[] skuList = new long[skuNameList.Keys.Count];
                int i = 0;
                // The i-th attribute (from 0) binds to property SkuProperty(i+1). After the column
                // for i = 10 is added, i becomes 11 and the loop stops, so there are at most 11
                // dynamic columns, SkuProperty1 to SkuProperty11.
                foreach (KeyValuePair<long, string> item in skuNameList)
                {
                    skuList[i] = item.Key;
                    gridView.Columns.Add(new MultiFonctionGridViewColumn()
                    {
                        Header = item.Value,
                        FilterField = "SkuProperty" + (i + 1),
                        FilterType = FilterType.其他,
                        SortFields = setSkuPropertyForSort(i, skuNameList),
                        DisplayMemberBinding = new Binding("SkuProperty" + (i + 1))
                    });
                    i++;
                    if (i > 10)
                    {
                        break;
                    }
                }

                // Receives every collected attribute ID, not only those that were given a column.
                this._viewModel.SelectedCategory.SetSkuProperty(skuNameList.Keys.ToArray());

                //添加更新列头
                gridView.Columns.Add(colUpdate);
                //添加SKU列头
                gridView.Columns.Add(colSku);

                // Reassigning the source makes the list rebind its items to the new column set.
                listView.ItemsSource = _viewModel.SelectedCategory.Datas;
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new UpdateVeiwColumnsHandl(UpdateVeiwColumns), new object[0]);
            }
        }

        /// <summary>
        /// Builds a comma-separated sort list that starts with this column's own field and
        /// continues with every other field in ascending order. For example, index 1 with 3
        /// attributes gives "SkuProperty2,SkuProperty1,SkuProperty3". The count covers all
        /// attributes, including any beyond the column limit.
        /// </summary>
        private string setSkuPropertyForSort(int index, Dictionary<long, string> value)
        {
            int count = value.Count();
            List<string> result = new List<string>();
            result.Add(string.Format("SkuProperty{0}", index + 1));
            for (int i = 1; i <= count; i++)
            {
                if (i != index + 1)
                {
                    result.Add(string.Format("SkuProperty{0}", i));
                }
            }

            return string.Join(",", result);
        }

        #region 操作前台

        /// <summary>
        /// 保存修改信息
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SubmitChanged();
        }

        /// <summary>
        /// 取消修改
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 批量编辑SKU
        /// </summary>
        private void BatchEditSku_Click(object sender, RoutedEventArgs e)
        {
            if (this._viewModel.SelectedCategory != null && this._viewModel.SelectedCategory.Datas != null &&
                this._viewModel.SelectedCategory.Datas.Count() > 0)
            {
                // Runs InitSetProductProperList in the background and passes its ProductSku[]
                // result to EditSkuCallBack.
                ThreadProxy.Execute<ProductSku[]>(_viewModel.InitSetProductProperList, EditSkuCallBack, null);
            }
        }

        /// <summary>
        /// Shared by the whole-category and selected-rows paths. It opens BatchEditSku on the same
        /// view model, and starts the background BatchEditSku run only if the dialog returns true
        /// and SkuFormat is not blank.
        /// </summary>
        private void EditSkuCallBack(ThreadProxyCallbackResult result)
        {
            this._viewModel.IsWaiting = false;
            this._viewModel.WaitMessage = string.Empty;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
            else if (result.Result != null && result.Result is ProductSku[])
            {
                ProductSku[] productList = result.Result as ProductSku[];
                BatchEditSku win = new BatchEditSku(_viewModel);
                win.Owner = Window.GetWindow(this);
                // Set before the dialog opens, so the dialog and the later run can read the
                // category being edited.
                _viewModel.RecordCategoryId = _viewModel.SelectedCategory.Category.ID;

                if (win.ShowDialog() == true && !string.IsNullOrWhiteSpace(_viewModel.SkuFormat))
                {
                    this._viewModel.IsWaiting = true;
                    // WaitMessage is set again here because the start of this method cleared it.
                    this._viewModel.WaitMessage = "正在生成商家编码...";

                    ThreadProxy.Execute<ProductSku[]>(_viewModel.BatchEditSku, productList, DefaultCallBack, null);
                }
            }
        }

        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            // Only IsWaiting is reset here; WaitMessage keeps the text set before the run.
            this._viewModel.IsWaiting = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }

        /// <summary>
        /// 批量编辑选择产品的SKU
        /// </summary>
        private void BatchEditSelectSku_Click(object sender, RoutedEventArgs e)
        {
            if (CheckIsSelect())
            {
                // SelectItem is read here on the UI thread at click time, and that snapshot is
                // passed to the background work.
                ThreadProxy.Execute<ProductSku[], ProductSku[]>(_viewModel.SetSelectProductProperList, SelectItem, EditSkuCallBack, null);
            }
        }

        /// <summary>
        /// 是否选择产品
        /// </summary>
        private bool CheckIsSelect()
        {
            if (this.listView.SelectedItems != null && this.listView.SelectedItems.Count > 0)
            {
                return true;
            }
            // Shows a prompt and returns false when nothing is selected.
            MessageBoxHelper.ShowMessage("请选择产品！");
            return false;
        }

        public ProductSku[] SelectItem
        {
            get
            {
                return this.listView.GetSelectedItems<ProductSku>();
            }
        }

        /// <summary>
        /// 批量修改选择产品的SKU
        /// </summary>
        private void BatchModifyingSelectSku_Click(object sender, RoutedEventArgs e)
        {
            if (this.CheckIsSelect())
            {
                // The dialog is told how many rows are selected. Its contentText values are then
                // applied synchronously to the selected rows.
                JSON.GTA.ControlLibrary.BatchModifying batch = new JSON.GTA.ControlLibrary.BatchModifying(this.listView.SelectedItems.Count);
                if (batch.ShowDialog() == true)
                {
                    string[] updateValue = batch.contentText;
                    _viewModel.BatchModifyingSku(this.SelectItem, updateValue);
                }
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a bool?, so a null (indeterminate) state unselects all rows.
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        #endregion
    }
}
