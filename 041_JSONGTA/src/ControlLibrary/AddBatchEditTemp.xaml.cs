/*
 * Lets the user name a new batch-edit template for one shop type. TempName is validated through
 * IDataErrorInfo. Save_Click checks Error, then asks the batch-edit template client in the
 * background whether the name already exists for the stored shop type. A free name sets
 * DialogResult to true, and a taken name sets Message, whose change is raised through
 * PropertyChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using JSON.GTA.Utilities;
using JSON.GTA.Exceptions;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// AddBatchEditTemp.xaml 的交互逻辑
    /// </summary>
    public partial class AddBatchEditTemp : BaseWindow, INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Backing delegate for the explicit PropertyChanged accessors. NonSerialized keeps the
        /// attached handlers out of serialized state.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// Raises the event only when a handler is attached. TempName and Message call it only when
        /// their value actually changes.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private API.Contract.ShopType _shopType;
        public AddBatchEditTemp(API.Contract.ShopType shopType)
        {
            InitializeComponent();
            // Passed with the name in the duplicate lookup, so names are checked per shop type.
            _shopType = shopType;
        }

        private string _tempName;
        public string TempName
        {
            get { return _tempName; }
            set
            {
                if (_tempName != value)
                {
                    _tempName = value;
                    OnPropertyChanged("TempName");
                }
            }
        }
        #region Check Validate
        public string Error
        {
            get { return this.GetError(); }
        }

        /// <summary>
        /// Only TempName is validated, and any other column returns an empty string, meaning valid.
        /// Example: a name of only spaces fails the first rule, and a 21-character name fails the
        /// length rule.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;
                if (columnName == "TempName")
                {
                    if (string.IsNullOrWhiteSpace(TempName))
                    {
                        return "请输入模板名称";
                    }
                    if (TempName.Length > 20)
                    {
                        return "模板名称不能超过20";
                    }
                }
                return result;
            }
        }
        #endregion        
        private string _message;
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Saving goes ahead only when Error is null, empty or whitespace. Otherwise that text
            // is shown in a message box.
            if (string.IsNullOrWhiteSpace(this.Error)) {
                // The progress bar stays shown until the callback hides it.
                progressBar.IsShow = true;

                ThreadProxy.Execute<bool>(() => {
                    bool b = ApiClient.GetBatchEditTempClient().ExistNameByShopType(TempName, _shopType);
                    return b;
                }, (result) => {
                    progressBar.IsShow = false;
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.Message);

                    }
                    // Only a bool result is acted on. True means the name is taken for this shop
                    // type, so the dialog stays open with a message. False sets DialogResult,
                    // which closes a modally shown window.
                    if (result.Result is bool)
                    {
                        var flag = (bool)(result.Result);
                        if (flag)
                        {
                            Message = "保存失败，模板名称不允许重复";
                        }
                        else
                        {
                            DialogResult = true;
                        }
                    }

                }, null);
            }
            else
            {
                MessageBoxHelper.ShowMessage(this.Error);
            }
        }
    }
}
