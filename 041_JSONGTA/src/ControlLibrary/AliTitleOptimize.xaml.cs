/*
 * A dialog that asks a translation service for an AI-optimized version of a product title and lets
 * the user adopt it or keep the original. The inner ViewModel becomes the DataContext and starts
 * generation in its constructor through ThreadProxy, running GenerateTitle and then
 * GenerateTitleCallback. It exposes the title, the wait state, the wait message and the diagnoses
 * as change-notifying properties for binding. The window's public getters read these back from the
 * ViewModel, so a caller can read them once the dialog returns; DialogResult true means the title
 * was adopted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BasicLibrary.MelroDex.Entity;
using JSON.GTA.BLL;
using JSON.GTA.MelroDex;
using JSON.GTA.Utilities;
using System.ComponentModel;
using FastJSON;
using JSON.GTA.ComponentModel;
using JSON.GTA.Controls;
namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// AliTitleOptimize.xaml 的交互逻辑
    /// </summary>
    public partial class AliTitleOptimize : BaseWindow
    {
        /// <summary>
        /// Created once in the constructor, and every getter delegates to it.
        /// </summary>
        readonly ViewModel _viewModel;
        public AliTitleOptimize(TitleRewrite source, DiagnosisTitle diagnosisTitle)
        {
            InitializeComponent();
            // Binding to the ViewModel happens after its constructor has already started
            // generation.
            DataContext = _viewModel = new ViewModel(source, diagnosisTitle);
        }
        /// <summary>
        /// Null until generation succeeds; otherwise the last title set by a callback.
        /// </summary>
        public string GetOptimizedTitle()
        {
            return _viewModel.OptimizedTitle;
        }
        public DiagnosisTitle GetOptimizedTitleDiagnosis()
        {
            return _viewModel.TitleDiagnosis;
        }
        /// <summary>
        /// The diagnosis passed in at construction.
        /// </summary>
        public DiagnosisTitle GetOptimizedInitialDiagnosis()
        {
            return _viewModel.InitialDiagnosis;
        }

        /// <summary>
        /// 优化的喻
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ArtificialOptimization_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.ArtificialOptimization();
        }
        /// <summary>
        /// Returns the ViewModel's list itself rather than a copy.
        /// </summary>
        public List<long> listTaskId
        {
            get
            {
                return _viewModel.listTaskId;
            }
        }
        /// <summary>
        /// Holds the state the window binds to. Each property setter raises PropertyChanged only
        /// when the value actually changes.
        /// </summary>
        class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Keeps the event's backing field, and the handlers in it, out of serialization.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            public List<long> listTaskId = new List<long>();
            /// <summary>
            /// A null rewrite throws ArgumentNullException before any work starts. The wait flag
            /// and message are set before the background call, so the bound UI shows the waiting
            /// state at once.
            /// </summary>
            public ViewModel(TitleRewrite rewrite, DiagnosisTitle diagnosisTitle)
            {
                Source = rewrite ?? throw new ArgumentNullException("rewrite");
                InitialDiagnosis = diagnosisTitle;
                {
                    IsWaiting = true;
                    WaitMessage = "正在优化标题...";
                    ThreadProxy.Execute(GenerateTitle, Source, GenerateTitleCallback);
                }
            }

            /// <summary>
            /// Runs through ThreadProxy with Source as its argument. Surrounding double quotes are
            /// trimmed from the service reply, so a reply of "Red Dress" with its quotes becomes
            /// Red Dress. A null reply stays null.
            /// </summary>
            string GenerateTitle(TitleRewrite rewrite)
            {
                var titleGenerate = CreateAiTitleRequestData(rewrite);

                var result = AlitranslateBLL.CreateInstance(null).AiTitleGenerate(titleGenerate);

                return result?.Trim('"');
            }

            /// <summary>
            /// Attributes are sent as one JSON object of key to value, or as an empty string when
            /// there are no properties. The language is the name of TargetLang, and the account is
            /// the current shop's identity.
            /// </summary>
            TitleGenerate CreateAiTitleRequestData(TitleRewrite rewrite)
            {
                string attributes = string.Empty;
                if (rewrite.Properties != null && rewrite.Properties.Count > 0)
                {
                    attributes = FastJSON.JSON.ToJSON(rewrite.Properties.AllKeys.ToDictionary(k => k, k => rewrite.Properties[k]));
                }

                return new TitleGenerate
                {
                    category_id = rewrite.CategoryId,
                    language = rewrite.TargetLang.ToString(),
                    Platform = "ae",
                    title = rewrite.Title,
                    attributes = attributes,
                    CNAccount = AppContext.CurrentShop.ShopIdentity
                };
            }

            /// <summary>
            /// Clears the wait state first, which also clears WaitMessage. On error the message is
            /// shown and the title is left unchanged. Otherwise the result becomes OptimizedTitle
            /// (null if it is not a string), and a diagnosis load starts only for a non-blank
            /// title.
            /// </summary>
            void GenerateTitleCallback(ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message, null);
                    return;
                }

                OptimizedTitle = obj.Result as string;

                WaitMessage = "正在查询优化标题的诊断分数...";
                if (!string.IsNullOrWhiteSpace(OptimizedTitle))
                {
                    LoadTitleDiagnosis();
                }
            }

            public void LoadTitleDiagnosis()
            {
            }
            /// <summary>
            /// Follows the same pattern as GenerateTitleCallback: stop waiting, report any error,
            /// or else store the result as the new diagnosis (null if it is not a DiagnosisTitle).
            /// </summary>
            void TitleDiagnosiscallbackMethod(ThreadProxyCallbackResult obj)
            {
                IsWaiting = false;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message, null);
                    return;
                }
                TitleDiagnosis = obj.Result as DiagnosisTitle;
            }

            /// <summary>
            /// Diagnoses the given title against the source's category for the current shop, always
            /// with English as the language.
            /// </summary>
            public DiagnosisTitle SelectTitleDiagnosis(TitleRewrite rewrite, string optimizedTitle)
            {
                return AlitranslateBLL.CreateInstance(null).Diagnosistitle(optimizedTitle, rewrite.CategoryId, LanguagesEnum.English, AppContext.CurrentShop);
            }
            public TitleRewrite Source { get; private set; }
            string _optimizedTitle;
            /// <summary>
            /// 优化后的名称
            /// </summary>
            public string OptimizedTitle
            {
                get { return _optimizedTitle; }
                set
                {
                    if (_optimizedTitle != value)
                    {
                        _optimizedTitle = value;
                        OnPropertyChanged("OptimizedTitle");
                    }
                }
            }

            bool _isWaiting;
            /// <summary>
            /// 是否正在等待
            /// </summary>
            public bool IsWaiting
            {
                get { return _isWaiting; }
                // Leaving the waiting state also nulls WaitMessage. So a message set before
                // IsWaiting turns false is cleared, while one set afterwards stays.
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                        if (!_isWaiting)
                        {
                            WaitMessage = null;
                        }

                    }
                }
            }

            string _waitMessage;
            /// <summary>
            /// 等待时的消息提示
            /// </summary>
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

            DiagnosisTitle _TitleDiagnosis;

            /// <summary>
            /// 标题诊断信息
            /// </summary>
            public DiagnosisTitle TitleDiagnosis
            {
                get { return _TitleDiagnosis; }
                set
                {
                    if (_TitleDiagnosis != value)
                    {
                        _TitleDiagnosis = value;
                        OnPropertyChanged("TitleDiagnosis");
                    }
                }
            }

            DiagnosisTitle _initialDiagnosis;
            public DiagnosisTitle InitialDiagnosis
            {
                get { return _initialDiagnosis; }
                set
                {
                    if (_initialDiagnosis != value)
                    {
                        _initialDiagnosis = value;
                        OnPropertyChanged("InitialDiagnosis");
                    }
                }
            }

            #region 优化

            internal void ArtificialOptimization()
            {
            }
            void TitleRewriteSubmitCallback(ThreadProxyCallbackResult result)
            {
            }
            /// <summary>
            /// Stops waiting and reports errors. On success the result must be a
            /// List&lt;TaskResult&gt;, or the cast throws. The first task's result replaces
            /// OptimizedTitle only when IsEmptyAndGreaterThanZero returns true and that result is
            /// non-blank.
            /// </summary>
            void TitleRewriteResultCallback(ThreadProxyCallbackResult result)
            {
                IsWaiting = false;
                if (result.HasError)
                {
                    MessageBoxHelper.ShowMessage(result.Error.Message);
                    return;
                }
                var lstTask = (List<TaskResult>)result.Result;
                if (lstTask.IsEmptyAndGreaterThanZero() && !string.IsNullOrWhiteSpace(lstTask.FirstOrDefault().result))
                {
                    OptimizedTitle = lstTask.FirstOrDefault().result;
                }
            }
            #endregion



        }
        /// <summary>
        /// 采纳优化标题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Adopt_Click(object sender, RoutedEventArgs e)
        {
            // In a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return true, the signal to take the optimized title.
            this.DialogResult = true;
        }

        /// <summary>
        /// 恢复原标题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Recover_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog with false, the result for keeping the original title.
            this.DialogResult = false;
        }



        /// <summary>
        /// 重新诊断
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ToDiagnose_Click(object sender, RoutedEventArgs e)
        {
            // Sets the wait message before reloading the diagnosis; IsWaiting is left unchanged
            // here.
            _viewModel.WaitMessage = "正在重新诊断......"; _viewModel.LoadTitleDiagnosis();
        }
    }
}
