/*
 * Collects a category name and sort number, checks them, and adds the category through the
 * InventoryCategoryBLL the caller passes in. Save_Click validates the input, then hands
 * AddCatagory to ThreadProxy, and DefaultCallBack closes the dialog with DialogResult true on
 * success.
 */
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JSON.GTA.API.Contract;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// AddInventoryCategory.xaml 的交互逻辑
    /// </summary>
    public partial class AddInventoryCategory : BaseWindow
    {
        private InventoryCategoryBLL _bll;

        public AddInventoryCategory(InventoryCategoryBLL bll)
        {
            InitializeComponent();

            _bll = bll;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            string value = this.txtCategoryName.Text;

            string value1 = this.txtCategorySort.Text;

            int number = 0;

            // Only int.TryParse gates the sort text: "12" passes as 12, while "" or "1a" show the
            // message and return.
            if (!int.TryParse(value1, out number)) {

                MessageBoxHelper.ShowMessage("排序只能输入数字0-9999"); 

                return;
            }

            // The name must be non-blank and at most 60 characters. The sort is checked first, so
            // a bad sort is reported even when the name is blank.
            if (!string.IsNullOrWhiteSpace(value))
            {
                if (value.Length > 60)
                {
                    MessageBoxHelper.ShowMessage("分类名称长度不能超过60！");

                    return;
                }

                ThreadProxy.Execute<string, int?, bool>(AddCatagory, value, number, DefaultCallBack);
            }
            else
            {
                MessageBoxHelper.ShowMessage("请输入分类名称！");
            }
        }

        private void DefaultCallBack(ThreadProxyCallbackResult result)
        {
            if (result != null)
            {
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                }
                else
                {
                    // A false result from a duplicate name leaves the window open for another try.
                    if ((bool)result.Result)
                    {
                        this.DialogResult = true;
                    }
                }
            }
        }

        private bool AddCatagory(string categoryName, int? sort)
        {
            try
            {
                // Matches names exactly and case-sensitively against the categories already loaded
                // in _bll.
                var category = _bll.Categories.FirstOrDefault(p => p.Name == categoryName);

                if (category != null)
                {
                    MessageBoxHelper.ShowMessage(lang.InventoryProductExist);

                    return false;
                }
                else
                {
                    _bll.AddCategory(categoryName, sort);

                    return true;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
