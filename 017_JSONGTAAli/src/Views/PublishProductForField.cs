/*
 * Lets the user pick product fields, publish them for a batch of products and then see a result
 * per field. The window's ViewModel holds the product items and the chosen fields. Setting
 * SelectedFields resets every item's Results to one entry per field. Submit walks the items
 * through the product business object, reporting progress and an IsRunning flag that blocks
 * closing. A checkbox state is kept in a text file in the current shop's settings folder and
 * passed to each publish call, and menu handlers copy IDs, titles or failure causes of the
 * selected rows to the clipboard.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;

namespace JSON.GTA.Ali.Views
{
    public partial class PublishProductForField : BaseWindow
    {
        /// <summary>
        /// Also the window's DataContext, so bindings read Items, Message and IsRunning from it.
        /// </summary>
        private readonly ViewModel _viewModel;
        public PublishProductForField(JSON.GTA.Ali.BLL.Product productBLL, AliProduct[] prodcuts)
        {
            InitializeComponent();
            this.DataContext = this._viewModel = new ViewModel(productBLL, prodcuts);
            this.Loaded += PublishProductForField_Loaded;

            // The settings folder is created if it is absent, so the read below and the checkbox
            // handler's later write have a folder to use.
            string path = AppContext.CurrentShop.PlatformSettingPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            if (File.Exists(path + "TheBannedWord.txt"))
            {
                string Name = File.ReadAllText(path + "TheBannedWord.txt");
                // The file holds "0" when the checkbox was last checked, and any other content,
                // including "1", unchecks it. The same value goes into the view model so Submit
                // uses it. When the file is absent, neither the checkbox nor TheBannedWord is
                // touched.
                IsUpload.IsChecked = _viewModel.TheBannedWord = (Name == "0" ? true : false);
            }
        }

        private void PublishProductForField_Loaded(object sender, RoutedEventArgs e)
        {
            // Field selection opens on load only while no fields have been chosen yet.
            if (_viewModel.SelectedFields == null)
            {
                this.SelectedFields();
            }
        }

        private void SelectedFields()
        {
            SelectPublishFields selectWindow = new SelectPublishFields(_viewModel.Fields, _viewModel.SelectedFields)
            {
                Owner = this
            };
            // Accepting the dialog replaces the chosen fields, which also resets every item's
            // results. Cancelling keeps the earlier choice, and the window gets a false
            // DialogResult only when there was no earlier choice.
            if (selectWindow.ShowDialog() == true)
            {
                _viewModel.SelectedFields = selectWindow.SelectedFields;
            }
            else if (_viewModel.SelectedFields == null || _viewModel.SelectedFields.Length == 0)
            {
                this.DialogResult = false;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // A running Submit blocks closing. Otherwise a close without a DialogResult asks for
            // confirmation first, and declining cancels the close.
            if (_viewModel.IsRunning)
            {
                MessageBoxHelper.ShowMessage(Lang.RunningNotCloseWindow);
                e.Cancel = true;
            }
            else if (!this.DialogResult.HasValue && !MessageBoxHelper.Confirm(Confirms.CloseWindow))
            {
                e.Cancel = true;
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            if (((CheckBox)sender).IsChecked == true)
            {
                this.listView.SelectAll();
            }
            else
            {
                this.listView.UnselectAll();
            }
        }

        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(lang.ConfirmSubmitSelectProductForField))
            {
                // ViewModel.Submit is run through ThreadProxy, and its bool result or its error is
                // handed to SubmitCallback.
                JSON.GTA.Utilities.ThreadProxy.Execute<bool>(_viewModel.Submit, SubmitCallback);
            }
        }

        private void SubmitCallback(Utilities.ThreadProxyCallbackResult<bool> obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else if (obj.Result)
            {
                this.RemoveSubmitted();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void RemoveSubmitted_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxHelper.Confirm(lang.ConfirmRemoveSubmittedSelectProductForField))
            {
                this.RemoveSubmitted();
            }
        }

        private void RemoveSubmitted()
        {
            // Asks for its own confirmation, and nothing changes if the user declines.
            if (MessageBoxHelper.Confirm(Confirms.RemoveSubmitted))
            {
                List<ProductSubmitItem> list = new List<ProductSubmitItem>();
                foreach (ProductSubmitItem current in this._viewModel.Items)
                {
                    // An item whose results are all Success is collected for removal. Otherwise
                    // its Results is cut down to the non-success entries, so results Success,
                    // Failed, Success become just the Failed one.
                    SubmitResult[] array = (from r in current.Results
                                            where r.Status != SubmitStatus.Success
                                            select r).ToArray<SubmitResult>();
                    if (array.Length == 0)
                    {
                        list.Add(current);
                    }
                    else
                    {
                        // Results is reassigned only when at least one entry was dropped.
                        if (array.Length != current.Results.Length)
                        {
                            current.Results = array;
                        }
                    }
                }
                // Removal happens in a second loop because Items cannot be changed while it is
                // being enumerated.
                foreach (ProductSubmitItem current2 in list)
                {
                    this._viewModel.Items.Remove(current2);
                }
            }
        }

        private void ReselectSubmitedField_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedFields();
        }
        private void NoBannedWordClick(object sender, RoutedEventArgs e)
        {
            string path = AppContext.CurrentShop.PlatformSettingPath;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Writes "0" when checked and "1" when unchecked, matching what the constructor reads
            // back, and updates the view model so the next Submit uses the new state.
            if (IsUpload.IsChecked == true)
            {
                this._viewModel.TheBannedWord = true;
                File.WriteAllText(path + "TheBannedWord.txt", "0");
            }
            else
            {
                this._viewModel.TheBannedWord = false;
                File.WriteAllText(path + "TheBannedWord.txt", "1");
            }


        }

        public bool IsSelected
        {
            // True when at least one row is selected, and every copy handler checks it first, so
            // an empty selection leaves the clipboard untouched.
            get { return this.listView.SelectedItems.Count > 0; }
        }

        public ProductSubmitItem[] SelectedItems
        {
            get
            {
                return ListBoxExt.GetSelectedItems<ProductSubmitItem>(this.listView);
            }
            set
            {
                // Setting replaces the whole selection, and a null value just clears it.
                this.listView.SelectedItems.Clear();
                if (value != null)
                {
                    foreach (ProductSubmitItem item in value)
                    {
                        this.listView.SelectedItems.Add(item);
                    }
                }
            }
        }

        private void CopyId_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                List<long> ids = new List<long>();
                // Copies each selected entity's ID, cast to long, one per line.
                ids.AddRange(this.SelectedItems.Select(p => (long)p.Product.ID));
                JSON.GTA.Utilities.ClipboardUtility.SetText(string.Join(Environment.NewLine, ids));
            }
        }

        private void CopyProductId_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                List<long> ids = new List<long>();
                // ProductId.Value is read directly, which relies on InitItems having kept only
                // products with a non-null, positive ProductId.
                ids.AddRange(this.SelectedItems.Select(p => p.Product.ProductId.Value));
                JSON.GTA.Utilities.ClipboardUtility.SetText(string.Join(Environment.NewLine, ids));
            }
        }

        private void CopyTitle_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                List<string> titles = new List<string>();
                titles.AddRange(this.SelectedItems.Select(p => p.Product.Subject));
                JSON.GTA.Utilities.ClipboardUtility.SetText(string.Join(Environment.NewLine, titles));
            }
        }

        private void CopyCauseofFailure_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsSelected)
            {
                List<string> causes = new List<string>();
                causes.AddRange(this.SelectedItems.Select(GetCauseOfFailure));
                JSON.GTA.Utilities.ClipboardUtility.SetText(string.Join(Environment.NewLine, causes));
            }
        }

        private static string GetCauseOfFailure(ProductSubmitItem p)
        {
            // The result is the ProductId, then four dashes, then one line per field result joined
            // by newlines. For example, product 123 with two results gives 123---- followed by the
            // first result line, a newline and the second result line.
            IEnumerable<string> messages = (p == null || p.Results == null) ? null : p.Results.Select(GetResultMessage);
            return string.Format("{0}----{1}", p.Product.ProductId, string.Join(Environment.NewLine, messages));
        }

        private static string GetResultMessage(SubmitResult s)
        {
            // Builds the field's display name, then the status display name in parentheses, then
            // the message text. Null parts become empty because string.Concat treats a null
            // argument as an empty string.
            return string.Concat(
                (s == null || s.Field == null) ? null : s.Field.DisplayName,
                "：(",
                s == null ? null : DisplayHelper.GetDisplayName(s.Status),
                ")消息：",
                s == null ? null : s.Message);
        }

        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Passed into every PublishForField call, and set both by the window constructor from
            /// the settings file and by the checkbox handler.
            /// </summary>
            public bool TheBannedWord;
            private readonly JSON.GTA.Ali.BLL.Product _productBLL;

            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            private string _message;
            private bool _isRunning;

            public ViewModel(JSON.GTA.Ali.BLL.Product productBLL, AliProduct[] products)
            {
                // Both setting lists are turned into comma-separated display names and passed to
                // Field.CreateProductFields, which builds the full list offered in the selection
                // dialog.
                string wordsigns = string.Join(",", from o in AliSettingKeysBLL.Ensureinstance(JSON.GTA.Entity.SettingKeys.production_presetting_sign).Datas
                                                    select DisplayHelper.GetDisplayName(o));

                string headwords = string.Join(",", from o in AliSettingKeysBLL.Ensureinstance(JSON.GTA.Entity.SettingKeys.production_presetting_head_words).Datas
                                                    select DisplayHelper.GetDisplayName(o));

                this._productBLL = productBLL;
                this.Fields = new ReadOnlyCollection<Field>(Field.CreateProductFields(wordsigns, headwords));
                this.InitItems(products);
            }

            private void InitItems(AliProduct[] products)
            {
                // Products with a null or non-positive ProductId are skipped, so Items can hold
                // fewer entries than the input array.
                List<ProductSubmitItem> list = new List<ProductSubmitItem>(products.Length);
                foreach (AliProduct p in products)
                {
                    if ((p.ProductId != null) && p.ProductId > 0)
                    {
                        list.Add(new ProductSubmitItem(p));
                    }
                }
                this.Items = new ObservableCollection<ProductSubmitItem>(list);
            }

            /// <summary>
            /// 已选择的字段
            /// </summary>
            public Field[] SelectedFields
            {
                get
                {
                    return _selectedFields;
                }
                set
                {
                    // Each item gets a fresh array with one SubmitResult per selected field, in
                    // the same order, discarding its earlier results. A null value throws
                    // ArgumentNullException instead.
                    if (value != null)
                    {
                        _selectedFields = value;
                        foreach (ProductSubmitItem p in Items)
                        {
                            var results = new SubmitResult[SelectedFields.Length];
                            for (int i = 0; i < SelectedFields.Length; i++)
                            {
                                results[i] = new SubmitResult(SelectedFields[i]);
                            }
                            p.Results = results;
                        }
                    }
                    else
                    {
                        throw new ArgumentNullException("SelectedFields");
                    }
                }
            }
            private Field[] _selectedFields = null;

            /// <summary>
            /// The custom accessors keep handlers in a private delegate field marked NonSerialized.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { this._propertyChanged += value; }
                remove { this._propertyChanged -= value; }
            }

            protected void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            /// <summary>
            /// 所有的字段
            /// </summary>
            public ReadOnlyCollection<Field> Fields
            {
                get;
                private set;
            }

            /// <summary> 
            /// 操作的所有项目
            /// </summary>
            public ObservableCollection<ProductSubmitItem> Items
            {
                get;
                private set;
            }

            public string Message
            {
                get { return _message; }
                private set
                {
                    // PropertyChanged is raised only when the value actually changes, and
                    // IsRunning below follows the same rule.
                    if (_message != value)
                    {
                        _message = value;
                        OnPropertyChanged("Message");
                    }
                }
            }

            /// <summary>
            /// 是否在运行
            /// </summary>
            public bool IsRunning
            {
                get
                {
                    return _isRunning;
                }
                private set
                {
                    if (_isRunning != value)
                    {
                        _isRunning = value;
                        OnPropertyChanged("IsRunning");
                    }
                }
            }

            /// <summary>
            /// 发面化操作
            /// </summary>
            /// <returns></returns>
            public bool Submit()
            {
                // IsRunning is set before the loop and cleared in finally, so closing stays
                // blocked for the whole run and is allowed again even if a publish call throws.
                IsRunning = true;
                var changed = false;
                try
                {
                    int index = 0;
                    foreach (ProductSubmitItem item in Items)
                    {
                        // Progress is the share of items handled before this one. With 4 items the
                        // messages show 0, 25, 50 and 75, and never 100.
                        Message = string.Format(Formats.OperatingSchedule, index * 100m / Items.Count);
                        // Any true return marks the batch as changed, and a later false return
                        // does not clear that mark.
                        if (_productBLL.PublishForField(item,this.TheBannedWord))
                        {
                            changed = true;
                        }
                        index++;
                    }
                    return changed;
                }
                finally
                {
                    IsRunning = false;
                }
            }
        }
    }
}
