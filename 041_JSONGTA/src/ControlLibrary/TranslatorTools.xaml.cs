/*
 * Hosts a translation window whose nested view model runs each translation on a BackgroundWorker
 * and tracks the source and target languages. It keeps a short recently-used language list for
 * each side, stored with the last target language in a JSON settings file beside the assembly. The
 * window's handlers pass button clicks, combo box changes, recent-language clicks and Ctrl+Enter
 * to the view model. A CollectionViewSource filter and the HideLanguages array narrow which
 * languages are listed. Settings are read when the view model is built and written back when the
 * window closes, and each new translation cancels a busy one so that only the latest result is
 * shown.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Utilities;
using System;
using System.Linq;
using System.Windows.Controls;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// TranslatorTools.xaml 的交互逻辑
    /// </summary>
    public partial class TranslatorTools : BaseWindow
    {
        /// <summary>
        /// Bound as the window's DataContext; holds the text, the chosen languages, the language
        /// lists from TranslatorBLL and the persisted TransloatorSetting, and raises
        /// PropertyChanged for each so the bindings refresh.
        /// </summary>
        class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Default target language; the saved SelectTransLang replaces it when TansSetting is
            /// assigned in the constructor.
            /// </summary>
            private LanguagesEnum _selectTransLang = LanguagesEnum.English;
           

            private TranslatorBLL _transBll;
            /// <summary>
            /// Replaced by a new worker on every TranslatorText call; the completion handler
            /// compares its sender with this field to tell the current request from superseded
            /// ones.
            /// </summary>
            public BackgroundWorker _backWorker;

            private readonly string _setingFilePath;
            /// <summary>
            /// Upper bound on each recently-used language list built by SetLangsRecord: the chosen
            /// language plus at most four earlier ones.
            /// </summary>
            const int recordNumber = 5;
            /// <summary>
            /// Order matters: the settings are loaded first, and their setter pushes the saved
            /// target language into the recent list. The collections are created before
            /// LoadLangsSource because it clears them. The first translation starts only once the
            /// language lists exist.
            /// </summary>
            public ViewModel(string str)
            {
                this.TextSource = str;
                _setingFilePath = GetConfigFile("TranslatorSettings");
                this.TansSetting = ReadConfig();
                _transBll = new TranslatorBLL();
                OriginaLangs = new ObservableCollection<LanguagesEnum>();
                TranLangs = new ObservableCollection<LanguagesEnum>();
                LoadLangsSource();
                this.TranslatorText();
            }

            /// <summary>
            /// Starts an asynchronous translation of TextSource. A worker that is still running is
            /// asked to cancel, but it is not awaited; its late result is dropped in
            /// RunWorkerCompleted because it is no longer _backWorker.
            /// </summary>
            public void TranslatorText()
            {
                if (_backWorker != null && _backWorker.IsBusy)
                {
                    IsWait = false;
                    _backWorker.CancelAsync();
                }
                IsWait = true;
                WaitMessage = "正在翻译...";

                // A fresh worker per request, so a cancelled one can finish in the background
                // while the new one runs.
                _backWorker = new BackgroundWorker();
                _backWorker.WorkerSupportsCancellation = true;
                _backWorker.DoWork += _backWorker_DoWork;
                _backWorker.RunWorkerCompleted += _backWorker_RunWorkerCompleted;
                _backWorker.RunWorkerAsync();
            }

            /// <summary>
            /// Runs for every worker, current or superseded. Each is unsubscribed and disposed, but
            /// only the current worker clears the wait flag and may write ResultText or show an
            /// error.
            /// </summary>
            private void _backWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
            {
                var worker = (BackgroundWorker)sender;
                if (worker == _backWorker) IsWait = false;
                worker.DoWork -= _backWorker_DoWork;
                worker.RunWorkerCompleted -= _backWorker_RunWorkerCompleted;
                worker.Dispose();
                if (!e.Cancelled && worker == _backWorker)
                {
                    if (e.Error != null)
                    {
                        // A wrapped error is shown in a message box and leaves the old result in
                        // place; an error with no inner exception is written into ResultText
                        // instead of a translation.
                        if (e.Error.InnerException != null)
                        {
                            MessageBoxHelper.ShowMessage(e.Error.InnerException.Message);
                        }
                        else this.ResultText = e.Error.Message;
                    }
                    else
                    {
                        this.ResultText = e.Result as string;
                    }
                }
            }

            /// <summary>
            /// Runs on the worker thread and reads the current language selection at that moment,
            /// not the one in effect when the request was queued.
            /// </summary>
            private void _backWorker_DoWork(object sender, DoWorkEventArgs e)
            {
                if (!_backWorker.CancellationPending)
                {
                    // All is valid as a source language but not as a target, so the target falls
                    // back to English; this goes through the property setter and so also updates
                    // the recent target list.
                    if (SelectTransLang == LanguagesEnum.All)
                    {
                        this.SelectTransLang = LanguagesEnum.English;
                    }
                    e.Result = _transBll.Translate(this.TextSource, SelectOriginalLang, SelectTransLang);
                }
            }

            /// <summary>
            /// Rebuilds both language lists from the current TranslatorBLL. The target list is the
            /// same set without All. When Langs is null, both stay empty after the clear.
            /// </summary>
            private void LoadLangsSource()
            {
                OriginaLangs.ClearForThread();
                TranLangs.ClearForThread();
                if (_transBll.Langs != null)
                {
                    var langs = _transBll.Langs;
                    OriginaLangs = new ObservableCollection<LanguagesEnum>(langs);
                    TranLangs = new ObservableCollection<LanguagesEnum>(langs.Where(m => m != LanguagesEnum.All));
                }
            }

            /// <summary>
            /// Moves lang to the front of a most-recently-used array capped at recordNumber. For
            /// example, with [A,B,C,D,E] and lang C, removing C gives [A,B,D,E], the first four are
            /// kept and C goes first: [C,A,B,D,E]. With a new lang F the result is [F,A,B,C,D], and
            /// a null array gives [F]. All is never recorded, so the array comes back unchanged.
            /// </summary>
            private LanguagesEnum[] SetLangsRecord(LanguagesEnum[] langs, LanguagesEnum lang)
            {
                if (lang != LanguagesEnum.All)
                {
                    var list = langs?.ToList();
                    if (list != null) list.Remove(lang);
                    List<LanguagesEnum> listlang = new List<LanguagesEnum>();
                    if (list != null && list.Count > 0)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            // Keeps only the first recordNumber - 1 remaining entries, which
                            // leaves room for lang at index 0.
                            if (i + 1 < recordNumber)
                            {
                                listlang.Add(list[i]);
                            }
                        }
                    }
                    listlang.Insert(0, lang);
                    return listlang.ToArray();
                }
                return langs;
            }

            /// <summary>
            /// Swaps source and target and retranslates, unless the source is All, which could not
            /// serve as a target. The return value tells the window whether to move the old result
            /// into the source text.
            /// </summary>
            public bool ReverseLang()
            {
                if (this.SelectOriginalLang != LanguagesEnum.All)
                {
                    var orginalLang = this.SelectOriginalLang;
                    var transLang = this.SelectTransLang;
                    this.SelectOriginalLang = transLang;
                    this.SelectTransLang = orginalLang;
                    this.TranslatorText();
                    return true;
                }
                return false;
            }
            /// <summary>
            /// Builds the path of a settings file inside a "Setting" folder next to the executing
            /// assembly and creates that folder when it is missing. For example,
            /// "TranslatorSettings" becomes Setting\TranslatorSettings.json.
            /// </summary>
            public string GetConfigFile(string fileName)
            {
                string dir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Setting");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                return Path.Combine(dir, fileName + ".json");
            }
            /// <summary>
            /// Any failure to read or parse the file, including a missing file on first run, falls
            /// back to a default settings object.
            /// </summary>
            public TransloatorSetting ReadConfig()
            {
                try
                {
                    return SerializeHelper.Deserialize<TransloatorSetting>(_setingFilePath, SerializeType.Json);
                }
                catch
                {
                    return new TransloatorSetting();
                }
            }
            /// <summary>
            /// Writes the whole settings object, including both recent lists, the hidden-language
            /// array and the last target language; the window calls this from OnClosing.
            /// </summary>
            public void SaveSetting()
            {
                SerializeHelper.Serialize(this.TansSetting, this._setingFilePath, SerializeType.Json);
            }

            /// <summary>
            /// Raised after HideLanguages changes, because the two filtered arrays are computed
            /// from it and have no change events of their own.
            /// </summary>
            public void RefRecorArray()
            {
                OnPropertyChanged("TranLangsRecordArray");
                OnPropertyChanged("OriginaLangsArray");
            }

            #region 属性
            private string _textSource;
            public string TextSource
            {
                get
                {
                    return _textSource;
                }
                set
                {
                    if (this._textSource != value)
                    {
                        this._textSource = value;
                        this.OnPropertyChanged("TextSource");
                    }
                }
            }

            private LanguagesEnum _selectOriginalLang;
            public LanguagesEnum SelectOriginalLang
            {
                get
                {
                    return _selectOriginalLang;
                }
                // The recent list is updated and notifications are raised even when the value is
                // unchanged, so choosing the current language again still moves it to the front of
                // the list.
                set
                {
                    if (_selectOriginalLang != value)
                    {
                        _selectOriginalLang = value;
                    }
                    this.TansSetting.OriginaLangsRecord = SetLangsRecord(this.TansSetting.OriginaLangsRecord, SelectOriginalLang);
                    OnPropertyChanged("OriginaLangsArray");
                    OnPropertyChanged("SelectOriginalLang");
                }
            }

            public LanguagesEnum SelectTransLang
            {
                get
                {
                    return _selectTransLang;
                }
                // Besides updating the recent target list, this also stores the value in
                // TansSetting.SelectTransLang so that the next run starts with the same target.
                set
                {
                    if (_selectTransLang != value)
                    {
                        _selectTransLang = value;
                    }
                    this.TansSetting.SelectTransLang = value;
                    this.TansSetting.TranLangsRecord = SetLangsRecord(this.TansSetting.TranLangsRecord, SelectTransLang);
                    OnPropertyChanged("TranLangsRecordArray");

                    OnPropertyChanged("SelectTransLang");

                }
            }

            private ObservableCollection<LanguagesEnum> _originaLangs;
            public ObservableCollection<LanguagesEnum> OriginaLangs
            {
                get { return _originaLangs; }
                set
                {
                    if (_originaLangs != value)
                    {
                        _originaLangs = value;
                        this.OnPropertyChanged("OriginaLangs");
                    }
                }
            }

            private ObservableCollection<LanguagesEnum> _tranLangs;

            public ObservableCollection<LanguagesEnum> TranLangs
            {
                get { return _tranLangs; }
                set
                {
                    if (_tranLangs != value)
                    {
                        _tranLangs = value;
                        this.OnPropertyChanged("TranLangs");
                    }
                }
            }

            private string _resultText;

            public string ResultText
            {
                get { return _resultText; }
                set
                {
                    if (_resultText != value)
                    {
                        _resultText = value;
                        this.OnPropertyChanged("ResultText");
                    }
                }
            }


            private TransloatorSetting _tansSetting;

            public TransloatorSetting TansSetting
            {
                get { return _tansSetting; }
                // Assigning new settings copies the saved target language back into
                // SelectTransLang, which also refreshes the recent target list, and then notifies
                // both filtered arrays.
                set
                {
                    if (_tansSetting != value)
                    {
                        _tansSetting = value;
                        this.OnPropertyChanged("TansSetting");
                        SelectTransLang = TansSetting.SelectTransLang;
                        this.OnPropertyChanged("TranLangsRecordArray");
                        this.OnPropertyChanged("OriginaLangsArray");
                    }
                }
            }

            /// <summary>
            /// Recent source languages for display. When HideLanguages is set, only the entries
            /// that appear in it are kept, in recent-use order. It returns null when no record
            /// exists yet.
            /// </summary>
            public LanguagesEnum[] OriginaLangsArray
            {
                get
                {
                    if (TansSetting.HideLanguages != null)
                    {
                        return TansSetting.OriginaLangsRecord?.Where(m => TansSetting.HideLanguages.Contains(m)).ToArray();
                    }
                    else
                    {
                        return TansSetting.OriginaLangsRecord;
                    }
                }
            }

            /// <summary>
            /// Same filtering as OriginaLangsArray, applied to the recent target languages.
            /// </summary>
            public LanguagesEnum[] TranLangsRecordArray
            {
                get
                {
                    if (TansSetting.HideLanguages != null)
                    {
                        return TansSetting.TranLangsRecord?.Where(m => TansSetting.HideLanguages.Contains(m)).ToArray();
                    }
                    else
                    {
                        return TansSetting.TranLangsRecord;
                    }
                }
            }
            #endregion

            /// <summary>
            /// The handler field is marked NonSerialized so that formatters honouring the attribute
            /// leave subscribers out of the serialized state.
            /// </summary>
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

            /// <summary>
            /// Recreates TranslatorBLL and reloads both language lists from it. The current
            /// selections are not restored here; the window does that after calling this.
            /// </summary>
            public void TranToolsChanged()
            {
                this._transBll = new TranslatorBLL();
                LoadLangsSource();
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
                        OnPropertyChanged("WaitMessage");
                    }
                }
            }

            private bool _isWait;
            public bool IsWait
            {
                get { return _isWait; }
                set
                {
                    if (_isWait!=value)
                    {
                        _isWait = value;
                        OnPropertyChanged("IsWait");
                    }
                }
            }

           
        }



        /// <summary>
        /// Persisted per-user translator state: the two recently-used arrays, the HideLanguages
        /// array and the last target language, each raising PropertyChanged when it is replaced
        /// with a different reference or value.
        /// </summary>
        public class TransloatorSetting : INotifyPropertyChanged
        {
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

            private LanguagesEnum[] _originaLangsRecord;
            public LanguagesEnum[] OriginaLangsRecord
            {
                get { return _originaLangsRecord; }
                set
                {
                    if (this._originaLangsRecord != value)
                    {
                        _originaLangsRecord = value;
                        this.OnPropertyChanged("OriginaLangsRecord");
                    }
                }
            }

            private LanguagesEnum[] _tranLangsRecord;

            public LanguagesEnum[] TranLangsRecord
            {
                get { return _tranLangsRecord; }
                set
                {
                    if (_tranLangsRecord != value)
                    {
                        _tranLangsRecord = value;
                        this.OnPropertyChanged("TranLangsRecord");
                    }
                }
            }

            private LanguagesEnum[] _hideLanguages;

            public LanguagesEnum[] HideLanguages
            {
                get { return _hideLanguages; }
                set
                {
                    if (_hideLanguages != value)
                    {
                        _hideLanguages = value;
                        this.OnPropertyChanged("HideLanguages");
                    }
                }
            }

            private LanguagesEnum _selectTransLang;

            public LanguagesEnum SelectTransLang
            {
                get { return _selectTransLang; }
                set
                {
                    if (_selectTransLang != value)
                    {
                        _selectTransLang = value;
                        this.OnPropertyChanged("SelectTransLang");
                    }
                }
            }


        }

        /// <summary>
        /// Created once in the constructor and used by every handler below.
        /// </summary>
        private ViewModel _viewModel;
        public TranslatorTools(string str)
        {
            InitializeComponent();
            this.DataContext = _viewModel = new ViewModel(str);
        }

        private void TranslatorText_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.TranslatorText();
        }

        /// <summary>
        /// Reloads the language lists when the translation tool changes while keeping the chosen
        /// languages. The combo box handler is detached during the reload so that replacing the
        /// collections does not start extra translations. The selections are then looked up in the
        /// new lists and restored, and one translation is started explicitly at the end.
        /// </summary>
        private void TransTools_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var originalang = this._viewModel.SelectOriginalLang;

            var transLang = this._viewModel.SelectTransLang;

            this.tansCombox.SelectionChanged -= ComboBox_SelectionChanged;

            this._viewModel.TranToolsChanged();

            this.tansCombox.SelectionChanged += ComboBox_SelectionChanged;

            _viewModel.SelectOriginalLang = _viewModel.OriginaLangs.FirstOrDefaultForThread(m => m == originalang);

            _viewModel.SelectTransLang = _viewModel.TranLangs.FirstOrDefaultForThread(m => m == transLang);

            ComboBox_SelectionChanged(sender, e);
        }

        /// <summary>
        /// Saves the settings before the base closing logic runs, so recent lists and the
        /// hidden-language choice survive a restart.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            _viewModel.SaveSetting();
            base.OnClosing(e);
        }

        /// <summary>
        /// After the languages are swapped, the previous result becomes the new source text.
        /// </summary>
        private void ReverseLang_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ReverseLang())
            {
                _viewModel.TextSource = this._viewModel.ResultText;
            }
        }

        /// <summary>
        /// Re-runs the filters on both CollectionViewSource resources; a resource that is not a
        /// CollectionViewSource, or has no view yet, is skipped.
        /// </summary>
        public void RefreshBarndsCollection()
        {
            (FindResource("DatasCollection") as CollectionViewSource)?.View?.Refresh();
            (FindResource("DatasCollection1") as CollectionViewSource)?.View?.Refresh();

        }

        /// <summary>
        /// When HideLanguages is set, only languages listed in it pass, plus All, which always
        /// stays visible. When it is null, every language is shown.
        /// </summary>
        private void CollectionViewSource_Filter(object sender, FilterEventArgs e)
        {
            var theData = (LanguagesEnum)e.Item;
            if (_viewModel.TansSetting.HideLanguages != null)
            {
                e.Accepted = _viewModel.TansSetting.HideLanguages.Contains(theData) || theData == LanguagesEnum.All;
            }
            else
            {
                e.Accepted = true;
            }
        }

        /// <summary>
        /// Opens the language visibility dialog over all target languages. The ones listed in
        /// HideLanguages are preselected, or all of them when nothing is configured yet.
        /// </summary>
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var images = _viewModel.TansSetting.HideLanguages != null ?
                new ObservableCollection<LanguagesEnum>(_viewModel.TansSetting.HideLanguages) :
                _viewModel.TranLangs;

            var result = ShowHideConfig.ShowDialog<LanguagesEnum>("显示隐藏语言", this._viewModel.TranLangs, images, Window.GetWindow(this), false);
            // A null result leaves the settings as they were; otherwise the selection is stored
            // and the filtered recent arrays are re-announced.
            if (result != null)
            {
                this._viewModel.TansSetting.HideLanguages = result?.ToArray();
                _viewModel.RefRecorArray();
            }
            // Runs whether or not the dialog returned a selection, so both filtered views always
            // match the current settings.
            this.RefreshBarndsCollection();
        }

        /// <summary>
        /// Every combo box selection change starts a new translation, which cancels any translation
        /// still running.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _viewModel.TranslatorText();
        }

        /// <summary>
        /// Each recent-language item carries its LanguagesEnum in Tag; clicking it selects that
        /// language as the target unless it is already selected.
        /// </summary>
        private void TranlangsContentControl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var cc = sender as ContentControl;
            if (cc != null)
            {
                var lang = (LanguagesEnum)cc.Tag;
                if (lang != this._viewModel.SelectTransLang)
                {
                    this._viewModel.SelectTransLang = lang;
                }

            }
        }

        /// <summary>
        /// Same as the target handler, applied to the source language.
        /// </summary>
        private void OriginaLangsContentControl_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var cc = sender as ContentControl;
            if (cc != null)
            {
                var lang = (LanguagesEnum)cc.Tag;
                if (lang != this._viewModel.SelectOriginalLang)
                {
                    this._viewModel.SelectOriginalLang = lang;
                }
            }
        }

        /// <summary>
        /// Only Ctrl alone plus Enter triggers this; any other modifier combination is ignored. The
        /// box's current text is copied into TextSource first, so the request uses what is typed
        /// now.
        /// </summary>
        private void Trans_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers == System.Windows.Input.ModifierKeys.Control && e.Key == System.Windows.Input.Key.Return)
            {
                _viewModel.TextSource = this.textVlaue.Text;
                _viewModel.TranslatorText();
            }
        }
    }
}
