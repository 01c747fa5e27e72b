/*
 * Dialog for editing inventory categories. The nested InventoryCategoryViewModel loads categories
 * from InventoryCategoryBLL.Current into Data, leaving out the one named "未分类", and keeps the full
 * list as OldData for change detection. Rows with Id 0 exist only in the dialog until saved.
 * Deleting a stored row goes to the BLL at once, while SaveAll checks names, sends edits for rows
 * that differ from OldData, adds the Id 0 rows, and closes with a true result on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// InventoryCategory.xaml 的交互逻辑
    /// </summary>
    public partial class InventoryCategory
    {
        private readonly InventoryCategoryViewModel _viewModel;
        #region 事件绑定
        public InventoryCategory()
        {
            InitializeComponent();
            this.DataContext = _viewModel = new InventoryCategoryViewModel();
        }
        /// <summary>
        /// Names must be unique: the count of all rows is compared with the count of distinct names
        /// other than "未分类". Example: A, B, A gives 3 against 2 and is rejected. A row renamed to
        /// "未分类" is rejected too, because it drops out of the distinct count.
        /// </summary>
        private void SaveAll_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Data.Count() != _viewModel.Data.Where(m => m.Name != "未分类").Select(m => m.Name).Distinct().Count())
            {
                MessageBoxHelper.ShowMessage("分类名不能重复");
                return;
            }
            if (!_viewModel.ValidateData())
            {
                MessageBoxHelper.ShowMessage("分类名不能为空");
                return;
            }
            // Edits are sent first and inserts second. If an exception occurs, the message shows
            // and the dialog stays open.
            try
            {
                _viewModel.IsWaiting = true;
                _viewModel.WaitMessage = "正在保存...";
                _viewModel.UpdateAllCategory();
                _viewModel.AddCategory(_viewModel.Data.Where(m => m.Id == 0).ToList());
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowMessage("保存失败...[" + ex.Message + "]");
                return;
            }
            MessageBoxHelper.ShowMessage("保存成功！");
            _viewModel.IsWaiting = false;
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// Id 0 marks a row not yet stored. SaveAll adds such rows through AddCategory.
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Data.Add(new Category(0, "未命名"));
        }

        /// <summary>
        /// The Hyperlink's Tag carries the row's Category. Unsaved rows are simply removed from
        /// Data. Stored rows need confirmation and are deleted through the BLL straight away, not
        /// at SaveAll.
        /// </summary>
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var link = e.Source as Hyperlink;
            if (link != null)
            {
                var catedate = (Category)link.Tag;
                if (catedate.Id == 0)
                {
                    _viewModel.Data.Remove(catedate);
                }
                else
                {
                    if (MessageBoxHelper.ConfirmYesNo("是否删除" + catedate.Name + "分类", null))
                    {
                        _viewModel.DeleteCategory(catedate);
                    }
                }
            }
        }
        #endregion
        #region 数据绑定
        public class InventoryCategoryViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Fetched from InventoryCategoryBLL.Current on every access instead of being held in a
            /// field.
            /// </summary>
            public InventoryCategoryBLL InventoryCategoryBll
            {
                get { return InventoryCategoryBLL.Current; }
            }

            /// <summary>
            /// Snapshot of the stored categories, including "未分类", that UpdateAllCategory uses to
            /// skip unchanged rows. AddCategory reloads it after each insert.
            /// </summary>
            public List<Category> OldData { get; set; }

            /// <summary>
            /// True when no name is null, empty or whitespace.
            /// </summary>
            public bool ValidateData()
            {
                return Data.Where(m => string.IsNullOrWhiteSpace(m.Name)).Count() > 0 ? false : true;
            }

            /// <summary>
            /// Fetches the list twice: once filtered and ordered by Sort for editing, and once
            /// unfiltered for OldData.
            /// </summary>
            public InventoryCategoryViewModel()
            {
                var list = InventoryCategoryBll.GetCategoriesList().Where(m => m.Name != "未分类").OrderBy(p => p.Sort).ToList();
                OldData = InventoryCategoryBll.GetCategoriesList().ToList();
                Data = new ObservableCollection<Category>(list);
            }

            /// <summary>
            /// The row leaves Data only after the BLL delete returns. Any exception leaves Data
            /// unchanged and returns false.
            /// </summary>
            public bool DeleteCategory(Category cate)
            {
                try
                {
                    InventoryCategoryBll.DelCategory(cate.Id);
                    Data.Remove(cate);
                }
                catch
                {
                    return false;
                }

                return true;
            }
            /// <summary>
            /// A null Sort is sent as 9999. OldData is reloaded after each insert.
            /// </summary>
            public void AddCategory(List<Category> addData)
            {
                foreach (var d in addData)
                {
                    InventoryCategoryBll.AddCategory(d.Name, d.Sort ?? 9999);
                    OldData = InventoryCategoryBll.GetCategoriesList().ToList();
                }
            }
            /// <summary>
            /// Sends an edit for each stored row unless OldData has a row with the same Id, Name
            /// and Sort. Whenever OldData has any entry, Id 0 rows match the second branch of the
            /// predicate, so they are skipped here and left to AddCategory. A null Sort is sent as
            /// 9999.
            /// </summary>
            public void UpdateAllCategory()
            {
                foreach (var item in Data)
                {
                    if (!OldData.Any(m => (m.Id == item.Id && m.Name == item.Name && m.Sort == item.Sort && item.Id != 0) || item.Id == 0))
                    {
                        InventoryCategoryBll.EditCategory(item.Id, item.Name, item.Sort ?? 9999);
                    }
                }
            }
            #region 属性
            private ObservableCollection<Category> _data;
            public ObservableCollection<Category> Data
            {
                get { return _data; }
                set
                {
                    if (_data != value)
                    {
                        _data = value;
                        OnPropertyChanged("Data");
                    }
                }
            }

            private bool _isWaiting;

            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }
            private string _waitMessage;
            public string WaitMessage
            {
                get
                {
                    return _waitMessage;
                }
                set
                {
                    if (_waitMessage != value)
                    {
                        _waitMessage = value;
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }
            #endregion
            #region INotifyPropertyChanged
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    _propertyChanged += value;
                }
                remove
                {
                    _propertyChanged -= value;
                }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion
        }
        #endregion

        
    }
}
