/*
 * A window for entering category names, machine-translating them into Chinese and uploading the
 * pairs. The button handlers change the ObservableCollection through the AddForThread,
 * RemoveForThread and ClearForThread helpers. Translation and upload run through
 * ThreadProxy.Execute: the progress bar is shown before each starts and hidden in its completion
 * callback. The nested ViewModel holds the rows and the selected ShopSite, and it uses
 * IDataErrorInfo so that a missing selection blocks Upload.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;


namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// categoryTranslate.xaml 的交互逻辑
    /// </summary>
    public partial class CategoryTranslate : BaseWindow
    {
        private ViewModel _viewModel;
        public CategoryTranslate()
        {
            InitializeComponent();
            // The ShopSite values also serve as the source language. Translate_Click converts the
            // chosen one to LanguagesEnum.
            this.cmbLanguage.ItemsSource = Enum.GetValues(typeof(ShopSite));//要发布的区域
            this.DataContext = _viewModel = new ViewModel();
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button's Tag holds its row. The as-cast yields null when the Tag is
            // anything else.
            var temp = ((ImageButton)sender).Tag as ChineseCategory;
            _viewModel.Datas.RemoveForThread(temp);
        }
        private void AddItem_Click(object sender, RoutedEventArgs e)
        {
            string txt = string.Empty;
            if (InputDialog.ShowInputDialog("请输入，每个请单独一行", true, ref txt) == true)
            {
                // Splitting on both \r and \n leaves empty pieces for CRLF, and the whitespace
                // filter drops them. Input " shoes\r\nhats\r\nshoes" adds "shoes" and "hats".
                // Distinct applies only within this input, so names already in the list can be
                // added again.
                foreach (var item in txt.Split('\r', '\n').Where(tmp => !string.IsNullOrWhiteSpace(tmp)).Select(tmp => tmp.Trim()).Distinct().ToArray())
                {
                    _viewModel.Datas.AddForThread(new ChineseCategory
                    {
                        CategoryName = item.Trim(),
                    });
                }
            }
        }

        private void DelAllItem_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.Datas.ClearForThread();
        }

        private void Upload_Click(object sender, RoutedEventArgs e)
        {
            // The bar is shown on the calling thread before Upload starts and hidden in the
            // completion callback.
            this.ProgressBar.IsShow = true;
            ThreadProxy.Execute(() =>
                {
                    _viewModel.Upload();
                },
                (result) =>
                {
                    this.ProgressBar.IsShow = false;
                });
        }

        private void Translate_Click(object sender, RoutedEventArgs e)
        {
            this.ProgressBar.IsShow = true;
            ThreadProxy.Execute(() =>
            {
                var bll = new TranslatorBLL();
                foreach (var item in _viewModel.Datas)//太快有可能返回的时间不同导致name不会到对的数据上
                {
                    // Items are translated one at a time. ToEmun receives LanguagesEnum.None as
                    // its fallback argument, and the result overwrites CategoryCnName.
                    item.CategoryCnName = bll.Translate(item.CategoryName,
                         _viewModel.SelectLanguage.ToEmun(LanguagesEnum.None),
                         LanguagesEnum.Chinese);
                }
            },
              (result) =>
              {
                  this.ProgressBar.IsShow = false;
              }
              );
        }
        class ViewModel : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// The attribute targets the compiler-generated backing field, so the handler list is
            /// left out of serialization.
            /// </summary>
            [field: NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }
            protected virtual void OnPropertyChanged(string propertyName)
            {
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public ViewModel()
            {
                this.Datas = new ObservableCollection<ChineseCategory>();
            }

            private ShopSite? _selectLanguage;
            public ShopSite? SelectLanguage
            {
                get { return _selectLanguage; }
                set
                {
                    if (_selectLanguage != value)
                    {
                        _selectLanguage = value;
                        this.OnPropertyChanged("SelectLanguage");
                    }
                }
            }

            private ObservableCollection<ChineseCategory> _datas;

            public ObservableCollection<ChineseCategory> Datas
            {
                get { return _datas; }
                set
                {
                    if (_datas != value)
                    {
                        this._datas = value;
                        this.OnPropertyChanged("Datas");
                    }
                }
            }

            public void Upload()
            {
                // Error is non-empty when no site is selected. The message is then shown and
                // nothing is uploaded.
                if (!string.IsNullOrWhiteSpace(this.Error))
                {
                    MessageBoxHelper.ShowMessage(this.Error);
                    return;
                }
                foreach (var item in Datas)
                {
                    // Every row gets the selected site, with ShopSite.en passed to ToEmun as the
                    // fallback.
                    item.Language = this.SelectLanguage.ToEmun(ShopSite.en);
                    item.CategoryName = item.CategoryName.Trim();
                    // Only rows with both names non-blank are sent. Skipped rows keep their
                    // previous IsUploadSuccess.
                    if (!string.IsNullOrWhiteSpace(item.CategoryCnName) && !string.IsNullOrWhiteSpace(item.CategoryName))
                        item.IsUploadSuccess = ApiClient.GetPmsProductClient().RepetrChineseCategory(item);

                }
            }

            public string Error
            {
                get
                {
                    // Gathers the messages from the indexer. SelectLanguage is the only column
                    // checked, so Error is either empty or that single message.
                    return string.Join(Environment.NewLine, new[] { this["SelectLanguage"] }.Where(s => !string.IsNullOrWhiteSpace(s)));
                }
            }
            public string this[string columnName]
            {
                get
                {
                    if (columnName == "SelectLanguage")
                    {
                        // Returns the message only while SelectLanguage is null. Every other
                        // column name yields an empty string.
                        if (!(this.SelectLanguage != null))
                        {
                            return "请选择类目";
                        }
                    }
                    return string.Empty;
                }
            }
        }
    }
}
