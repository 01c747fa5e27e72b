/*
 * View model for a size-table template picker. Construction sets the waiting state and starts a
 * background load of the template list through ThreadProxy. Its callback, DefaultCallBack, clears
 * the waiting state and shows any error message. Setting SelectTemplate to a new value starts a
 * second background load that fetches that template by id and converts it, using IsMobile, into
 * SizeImagePath. Both loads share IsWaiting and WaitMessage through the same callback.
 */
using GTA.Collect.Model.SizeTempalte;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace JSON.GTA.ControlLibrary
{
    public class SelectTemplateViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        /// <summary>
        /// NonSerialized keeps the handler list out of runtime serialization of the view model.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the delegate is null, so raising is skipped.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Members

        #region public Properties

        private bool _isWaiting;

        public bool IsWaiting
        {
            get { return _isWaiting; }
            set
            {
                // Notification is raised only on an actual change, so assigning the current value
                // is silent.
                if (_isWaiting != value)
                {
                    _isWaiting = value;
                    this.OnPropertyChanged("IsWaiting");
                }
            }
        }

        private string _waitMessage;

        public string WaitMessage
        {
            get { return _waitMessage; }
            set
            {
                if (_waitMessage != value)
                {
                    _waitMessage = value;
                    this.OnPropertyChanged("WaitMessage");
                }
            }
        }

        /// <summary>
        /// Has no change notification. It is read when each template load runs, so a later change
        /// affects only subsequent selections.
        /// </summary>
        public bool IsMobile { get; set; }

        #endregion

        #region Ctor

        public SelectTemplateViewModel(bool isMobile)
        {
            this.IsMobile = isMobile;
            this.IsWaiting = true;
            this.WaitMessage = "正在加载数据，请稍后...";

            // DefaultCallBack receives the outcome of the list load, including failure through
            // HasError, and ends the waiting state set just above.
            ThreadProxy.Execute(() =>
            {
                this.Templates = ApiClient.GetSizeTemplateClient().GetList();
            }, DefaultCallBack);

        }

        #endregion Ctor

        #region 尺码表模板

        private List<SizeTemplateListModel> _templates;

        public List<SizeTemplateListModel> Templates
        {
            get { return _templates; }
            set
            {
                if (_templates != value)
                {
                    _templates = value;
                    OnPropertyChanged("Templates");
                }
            }
        }

        private SizeTemplateListModel _selectTemplate;

        public SizeTemplateListModel SelectTemplate
        {
            get { return _selectTemplate; }
            set
            {
                // Assigning the value already selected neither notifies nor reloads the template.
                if (_selectTemplate != value)
                {
                    _selectTemplate = value;
                    OnPropertyChanged("SelectTemplate");

                    // The detail load starts after the selection notification has been raised.
                    getSizeImage();
                }
            }
        }

        private void DefaultCallBack(ThreadProxyCallbackResult callbackResult)
        {
            // The waiting state is cleared on success and on error alike, before any message box
            // is shown.
            this.IsWaiting = false;
            this.WaitMessage = string.Empty;

            if (callbackResult.HasError)
            {
                MessageBoxHelper.ShowMessage(callbackResult.Error.Message);
            }
        }

        /// <summary>
        /// 加载尺码表模板
        /// </summary>
        private void getSizeImage()
        {
            this.IsWaiting = true;
            this.WaitMessage = "正在加载模板详情，请稍后...";

            ThreadProxy.Execute(() =>
            {
                // A null selection skips the fetch and leaves SizeImagePath as it was, though the
                // callback still ends the waiting state.
                if (this.SelectTemplate != null)
                {
                    var template = ApiClient.GetSizeTemplateClient().GetById(this.SelectTemplate.TemplateId);
                    SizeImagePath = SizeTemplateBLL.TemplateBLL.SizeTemplateConverter(template, IsMobile);
                }
            }, DefaultCallBack);
        }

        private string _sizeImagePath;

        public string SizeImagePath
        {
            get { return _sizeImagePath; }
            set
            {
                if (_sizeImagePath != value)
                {
                    _sizeImagePath = value;
                    OnPropertyChanged("SizeImagePath");
                }
            }
        }

        #endregion 尺码表模板
    }
}
