/*
 * Code-behind for a window that edits a list of evaluation message templates, where each template
 * is a score level, a title and content. A nested view model holds the templates and the currently
 * selected one, and passes saves and deletes to MsgTemplateBLL. The window tracks the previously
 * selected template in selectedModel, so that when the selection moves away from an unsaved edit
 * it can ask to save it or move the selection back. Saves run through ThreadProxy.Execute, and a
 * callback either reports the outcome or closes the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.ComponentModel;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// Interaction logic for EvaluationTemplate.xaml
    /// </summary>
    public partial class EvaluationTemplate : BaseWindow
    {
        EvaluationTemplateViewModel _viewModel;
        Action<ThreadProxyCallbackResult> SaveCloseFunc;
        /// <summary>
        /// The template that was selected before the latest selection change, compared against
        /// Config in ListBox_SelectionChanged.
        /// </summary>
        TemplateEvaluation selectedModel;

        public EvaluationTemplate(TemplateEvaluation[] datas, Action<ThreadProxyCallbackResult> saveCloseFunc)
        {
            // The view model must exist before InitializeComponent so the XAML bindings resolve
            // against it.
            DataContext = _viewModel = new EvaluationTemplateViewModel(datas);
            SaveCloseFunc = saveCloseFunc;
            InitializeComponent();
            Closing += new CancelEventHandler(EvaluationTemplate_Closing);
            selectedModel = _viewModel.Config;

            listBox.SelectionChanged += ListBox_SelectionChanged;
        }

        /// <summary>
        /// Config has already moved to the new item when this runs. If the previous template has
        /// unsaved edits and the user agrees, a save is started with no callback, but only when the
        /// template has no Error. If the template has an Error, or the user declines, Config is set
        /// back to the previous template. selectedModel is updated afterwards either way.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (selectedModel != null && selectedModel.IsUpdate && selectedModel != _viewModel.Config)
            {
                if (MessageBoxHelper.ConfirmYesNo("是否保存当前修改的模版？"))
                {
                    if (string.IsNullOrWhiteSpace(selectedModel.Error))
                    {
                        ThreadProxy.Execute(this.Save, null);
                    }
                    else
                    {
                        _viewModel.Config = selectedModel;
                    }
                }
                else
                {
                    _viewModel.Config = selectedModel;
                }
            }
            selectedModel = _viewModel.Config;
        }

        /// <summary>
        /// Closing with unsaved edits either starts a save that reports to SaveCloseFunc or cancels
        /// the close. With no edits, SaveCloseFunc receives a result built from an empty string and
        /// true.
        /// </summary>
        void EvaluationTemplate_Closing(object sender, CancelEventArgs e)
        {
            if (_viewModel.Config != null && _viewModel.Config.IsUpdate)
            {
                if (MessageBoxHelper.Confirm("是否保存已修改的模版？") == true)
                {
                    ThreadProxy.Execute(this.Save, SaveCloseFunc);
                }
                else
                {
                    e.Cancel = true;
                }
            }
            else
            {
                this.SaveCloseFunc(new ThreadProxyCallbackResult("",true));
            }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.CreateConfig();
        }
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Config == null)
                return;

            // A template with SqlId 0 or less has never been stored, so it is removed without
            // asking and without a BLL call.
            if (_viewModel.Config.SqlId > 0 && !MessageBoxHelper.ConfirmYesNo("确定删除该模版？"))
                return;

            // Clearing selectedModel keeps the selection change caused by the removal from
            // offering to save the deleted template.
            selectedModel = null;
            if (_viewModel.Config.SqlId > 0)
            {
                _viewModel.Delete(_viewModel.Config.SqlId);
            }

            _viewModel.Configs.Remove(_viewModel.Config);
            // Falls back to the last remaining template, or null when the list becomes empty.
            _viewModel.Config = _viewModel.Configs.LastOrDefault();
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Config != null && _viewModel.Config.IsUpdate)
            {
                if (string.IsNullOrWhiteSpace(_viewModel.Config.Error))
                {
                    ThreadProxy.Execute(this.Save, this.SaveCallback);
                }
                else
                {
                    // On a validation error, the selection jumps to the first template in the list
                    // that has an Error, and that message is shown.
                    _viewModel.Config = _viewModel.Configs.FirstOrDefault(i => !string.IsNullOrWhiteSpace(i.Error));
                    MessageBoxHelper.ShowMessage(_viewModel.Config.Error);
                }
            }
        }

        private void SaveCallback(ThreadProxyCallbackResult e)
        {
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
            else
            {
                MessageBoxHelper.ShowMessage("保存成功");
            }
        }

        private void SaveCloseCallback(ThreadProxyCallbackResult e)
        {
            if (e.HasError)
            {
                MessageBoxHelper.ShowMessage(e.Error.Message);
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Runs on the ThreadProxy path and always saves whatever Config is at the moment it runs.
        /// </summary>
        void Save()
        {
            _viewModel.Save(_viewModel.Config);
        }

        /// <summary>
        /// Save-and-close action. A valid edit is saved and the window closes in SaveCloseCallback.
        /// An invalid edit only moves the selection to the first erroneous template. With nothing
        /// modified, the window closes at once.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.Config != null && _viewModel.Config.IsUpdate)
            {
                if (string.IsNullOrWhiteSpace(_viewModel.Config.Error))
                {
                    ThreadProxy.Execute(this.Save, this.SaveCloseCallback);
                }
                else
                {
                    _viewModel.Config = _viewModel.Configs.FirstOrDefault(i => !string.IsNullOrWhiteSpace(i.Error));
                }
            }
            else
            {
                this.Close();
            }
        }


        class EvaluationTemplateViewModel : INotifyPropertyChanged
        {
            MsgTemplateBLL bll;

            public EvaluationTemplateViewModel(TemplateEvaluation[] datas)
            {
                bll = new MsgTemplateBLL();
                this.Configs = new ObservableCollection<TemplateEvaluation>();
                // IsUpdate is reset on every incoming item, so templates start out unmodified
                // regardless of their state in datas.
                foreach (var item in datas)
                {
                    item.IsUpdate = false;
                    Configs.AddForThread<TemplateEvaluation>(item);
                }

                Config = Configs.FirstOrDefault();
            }

            public void CreateConfig()
            {
                // A new template can't be added while the current one still has a validation
                // Error.
                if (Config != null && !string.IsNullOrWhiteSpace(Config.Error))
                {
                    MessageBoxHelper.ShowMessage(Config.Error);
                    return;
                }
                // New templates start at level 5 with empty content and are marked modified, so
                // closing or saving treats them as unsaved.
                Config = new TemplateEvaluation
                {
                    Level = 5,
                    Content = string.Empty,
                    IsUpdate = true
                };

                Configs.Add(Config);
            }

            public bool Delete(int SeqId)
            {
                return this.bll.DeleteTemplate(SeqId);
            }

            /// <summary>
            /// Returns false without touching the BLL when the item has an Error. Otherwise the
            /// item is mapped to MemberMsgTemplate, with Level narrowed to a byte, so level 5 is
            /// sent as EvaluationScore 5.
            /// </summary>
            public bool Save(TemplateEvaluation item)
            {
                if (string.IsNullOrWhiteSpace(item.Error))
                {
                    var m = new JSON.GTA.API.Contract.MemberMsgTemplate
                    {
                        SeqId = item.SqlId,
                        Content = item.Content,
                        EvaluationScore = (byte)item.Level,
                        MType = JSON.GTA.API.Contract.MsgTemplateType.Evaluation,
                        Title = item.Title
                    };
                    bll.SetMsgTemplate(m);

                    // The SeqId on the contract object is read back after SetMsgTemplate. IsUpdate
                    // is cleared even when the resulting id isn't positive.
                    item.SqlId = m.SeqId;
                    item.IsUpdate = false;
                    return item.SqlId > 0;
                }
                return false;
            }

            TemplateEvaluation _config;
            public TemplateEvaluation Config
            {
                get { return _config; }
                set
                {
                    // PropertyChanged is raised only when a different reference is assigned.
                    if (_config != value)
                    {
                        _config = value;
                        OnPropertyChanged("Config");
                    }
                }
            }

            ObservableCollection<TemplateEvaluation> _configs;
            public ObservableCollection<TemplateEvaluation> Configs
            {
                get { return _configs; }
                set
                {
                    // A null assignment is ignored, so Configs keeps its current collection.
                    if (value != null && _configs != value)
                    {
                        _configs = value;
                        OnPropertyChanged("Configs");
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged(string propertyName)
            {
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
}
