/*
 * Dialog for editing or deleting one inventory category. The nested view model holds the category
 * and calls the inventory category business logic. Save and Delete run those calls through
 * ThreadProxy, and the shared callback shows either the error or the returned text. After success
 * the dialog closes with DialogResult false, the same value Cancel gives, so the caller cannot
 * tell from it whether anything changed.
 */
using System;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// UpdateInventoryCategory.xaml 的交互逻辑
    /// </summary>
    public partial class UpdateInventoryCategory : BaseWindow
    {
        public UpdateInventoryCategory(JSON.GTA.API.Contract.Category category)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new ViewModel(category);
        }

        ViewModel _viewModel;

        class ViewModel : System.ComponentModel.INotifyPropertyChanged
        {
            public JSON.GTA.BLL.InventoryCategoryBLL _inventoryCategoryBLL;
            public ViewModel(JSON.GTA.API.Contract.Category category)
            {
                _inventoryCategoryBLL = JSON.GTA.BLL.InventoryCategoryBLL.Current;
                this.SelectCategory = category;
            }

            /// <summary>
            /// The fixed success text is returned only after DelCategory comes back without
            /// throwing.
            /// </summary>
            public string DeleteCategory()
            {
                _inventoryCategoryBLL.DelCategory(this.SelectCategory.Id);
                return "删除成功";
            }
            /// <summary>
            /// Sends the Id, Name and Sort that SelectCategory holds at the moment of the click, so
            /// edits made to that object are what gets saved.
            /// </summary>
            public string SaveCatetory()
            {
                _inventoryCategoryBLL.EditCategory(this.SelectCategory.Id, this.SelectCategory.Name, this.SelectCategory.Sort);
                return "修改成功";
            }

            JSON.GTA.API.Contract.Category _selectCategory;

            public JSON.GTA.API.Contract.Category SelectCategory
            {
                get { return _selectCategory; }
                set
                {
                    if (_selectCategory != value)
                    {
                        _selectCategory = value;
                        OnPropertyChanged("SelectCategory");
                    }
                }
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            protected void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The delete runs only when the user confirms.
            if (MessageBoxHelper.ConfirmYesNo("确定删除该类目?"))
            {
                JSON.GTA.Utilities.ThreadProxy.Execute<string>(_viewModel.DeleteCategory, PublicDatasCallback);
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.Utilities.ThreadProxy.Execute<string>(_viewModel.SaveCatetory, PublicDatasCallback);
        }
        private void PublicDatasCallback(JSON.GTA.Utilities.ThreadProxyCallbackResult result)
        {
            // On error the message is shown and the dialog stays open, so the user can retry or
            // cancel.
            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
                return;
            }
            MessageBoxHelper.ShowMessage(result.Result.ToString());
            // Closing after the message means the user sees the result first.
            DialogResult = false;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
