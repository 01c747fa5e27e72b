/*
 * Shows a list of name and HS code pairs, filters it by search text, and copies a code from a
 * hyperlink. The window creates HsCodeViewModels from the given list; Datas holds the full list
 * and DatasDisplay holds the bound result, which Convert replaces on each search.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.Translators;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// HsCodeShowDialog.xaml 的交互逻辑
    /// </summary>
    public partial class HsCodeShowDialog : BaseWindow
    {
        private HsCodeViewModels viewModels;
        public HsCodeShowDialog(List<CommonModel> data)
        {
            InitializeComponent();
            DataContext = viewModels = new HsCodeViewModels(data);
        }
        void Search_Click(object sender, RoutedEventArgs e)
        {
            viewModels.Convert();
        }
        void Copy_Click(object sender, RoutedEventArgs e)
        {
            // The value to copy comes from the hyperlink's Tag, so each link needs its Tag set; a
            // null Tag throws here.
            ClipboardUtility.SetText((sender as System.Windows.Documents.Hyperlink).Tag.ToString());
            MessageBoxHelper.ShowMessage("复制成功");
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace((sender as TextBox).Text))
            {
                viewModels.SearchText = (sender as TextBox).Text;
                viewModels.Convert();
            }
        }
    }
    public class HsCodeViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// Full, unfiltered list; DatasDisplay starts as the same reference.
        /// </summary>
        private List<CommonModel> Datas;
        public HsCodeViewModels(List<CommonModel> data)
        {
            DatasDisplay = Datas = data;
        }

        public void ConvertDatas(string data)
        {
            List<CommonModel> result = new List<CommonModel>();
            JArray arr = JArray.Parse(data);
            foreach (var item in arr)
            {
                result.Add(new CommonModel(item.Value<string>("Keyword"), item.Value<string>("HsCode")));
            }
        }

        /// <summary>
        /// Keeps items whose Name or Value contains SearchText, case-sensitively; for "85", a Value
        /// of "8517" matches. Blank text restores the full list. Filtering always creates a new
        /// list, so the DatasDisplay setter raises its change notice.
        /// </summary>
        public void Convert()
        {
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                DatasDisplay = Datas.Where(o => o.Name.Contains(SearchText) || o.Value.Contains(SearchText)).ToList();
            }
            else
            {
                DatasDisplay = Datas;
            }
        }

        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
            set
            {
                if (_searchText != value)
                {
                    _searchText = value;
                    OnPropertyChanged("SearchText");
                }
            }
        }

        private List<CommonModel> _datasDisplay;

        /// <summary>
        /// Notifies only when the reference changes, so assigning the same list again does not
        /// refresh the binding.
        /// </summary>
        public List<CommonModel> DatasDisplay
        {
            get { return _datasDisplay; }
            set
            {
                if (_datasDisplay != value)
                {
                    _datasDisplay = value;
                    OnPropertyChanged("DatasDisplay");
                }
            }
        }
    }
}
