/*
 * Runs a modal dialog for choosing car cascade attributes level by level and reports the outcome
 * through DialogResult. The window builds a nested ViewModel from the business object, the
 * per-level selected attribute collections and a starting level index, and makes it the
 * DataContext. Page moves go through navList.SelectedIndex by way of the previous, next and go-to
 * commands. The ViewModel keeps CurrentLevel and an IsWaiting flag, which is set when the level
 * changes and cleared by the WaitAll callback. Ctrl or Alt shortcuts call select-all and invert on
 * carCascadeControl or fire the page commands.
 */
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// CarCarcadeArrsSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CarCarcadeArrsSelectWindow : BaseWindow
    {
        private readonly ViewModel _viewModel;

        public CarCarcadeArrsSelectWindow(CarCascadeBLL cascadeBLL, ReadOnlyCollection<ObservableCollection<JSON.GTA.Entity.CarCascadeAttr>> selectedAttrs, byte level)
        {
            // The view model is created and set as DataContext before InitializeComponent, so XAML
            // bindings resolve against it while the markup loads. Its constructor also assigns
            // CurrentLevel, which starts a WaitAll run.
            this.DataContext = this._viewModel = new ViewModel(this, cascadeBLL, selectedAttrs, level);

            this.InitializeComponent();

        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }



        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void PreviousPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.navList.SelectedIndex--;
        }

        private void PreviousPage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // At index 0 the Previous command is disabled, so SelectedIndex never drops to -1
            // through it.
            e.CanExecute = this.navList.SelectedIndex > 0;
        }

        private void NextPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // On the level numbered 3, Next ends the dialog with a positive result instead of
            // moving on. On any other level it advances navList by one.
            if (this._viewModel.CurrentLevel.Level == 3)
            {
                this.DialogResult = true;
            }
            else
            {
                this.navList.SelectedIndex++;
            }
        }

        private void GoToPage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is turned into text and parsed as a byte, so both the int values sent
            // by the shortcuts and string parameters from XAML work. Null, non-numeric, negative
            // or above-4 values are ignored. Example: parameter 2 selects index 2, the third
            // entry.
            if (byte.TryParse(e.Parameter?.ToString(), out byte pageNumber) && pageNumber <= 4)
            {
                this.navList.SelectedIndex = pageNumber;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Only exactly Ctrl or exactly Alt counts, so combinations such as Ctrl+Shift fail
            // both comparisons. The key is not marked handled, so the event still reaches base and
            // later handlers.
            if (Keyboard.Modifiers == ModifierKeys.Control || Keyboard.Modifiers == ModifierKeys.Alt)
            {
                switch (e.Key)
                {
                    case Key.A:
                        this.carCascadeControl.SelectAll();
                        break;
                    case Key.I:
                        this.carCascadeControl.Inverse();
                        break;
                    case Key.N:
                        this.cNextPage.Command.Execute(null);
                        break;
                    case Key.P:
                        this.cPreviousPage.Command.Execute(null);
                        break;
                    // Digit keys 1 to 4 map to zero-based page indexes 0 to 3.
                    case Key.D1:
                        this.cGoToPage.Command.Execute(0);
                        break;
                    case Key.D2:
                        this.cGoToPage.Command.Execute(1);
                        break;
                    case Key.D3:
                        this.cGoToPage.Command.Execute(2);
                        break;
                    case Key.D4:
                        this.cGoToPage.Command.Execute(3);
                        break;
                }
            }

            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// Holds the dialog's levels and the current one. It raises PropertyChanged for
        /// CurrentLevel and IsWaiting so the window's bindings follow them.
        /// </summary>
        class ViewModel : INotifyPropertyChanged
        {
            private readonly CarCarcadeArrsSelectWindow _owner;

            #region 构造函数
            public ViewModel(CarCarcadeArrsSelectWindow owner, CarCascadeBLL cascadeBLL, ReadOnlyCollection<ObservableCollection<JSON.GTA.Entity.CarCascadeAttr>> selectedAttrs, byte level)
            {
                if (selectedAttrs == null)
                {
                    throw new ArgumentNullException(nameof(selectedAttrs));
                }

                this._owner = owner ?? throw new ArgumentNullException(nameof(owner));
                this.CascadeBLL = cascadeBLL ?? throw new ArgumentNullException(nameof(cascadeBLL));
                // Only the first five collections are kept and Levels is built from them. A level
                // argument of 5 or more, or one beyond a shorter input, makes the indexer below
                // throw ArgumentOutOfRangeException.
                this.LevelAttrs = new ReadOnlyCollection<ObservableCollection<JSON.GTA.Entity.CarCascadeAttr>>(selectedAttrs.Take(5).ToArray());
                this.Levels = new ReadOnlyCollection<CarCascadeLevelAttr>(CarCascadeLevelAttr.Create(this.LevelAttrs).ToArray());

                this.CurrentLevel = this.Levels[level];
            }
            #endregion
            public ReadOnlyCollection<CarCascadeLevelAttr> Levels { get; }

            public ReadOnlyCollection<ObservableCollection<JSON.GTA.Entity.CarCascadeAttr>> LevelAttrs { get; private set; }

            #region PropertyChanged 成员
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion

            private CarCascadeLevelAttr _currentLevel;

            public CarCascadeLevelAttr CurrentLevel
            {
                get { return this._currentLevel; }
                set
                {
                    // Assigning the same instance again does nothing. For a new instance,
                    // IsWaiting is set first. CascadeBLL.WaitAll is then handed to
                    // ThreadProxy.Execute with caw as the callback, and only after that call is
                    // the new level stored and announced.
                    if (!ReferenceEquals(this._currentLevel, value))
                    {
                        this.IsWaiting = true;

                       
                        ThreadProxy.Execute(this.CascadeBLL.WaitAll, this.caw);

                        this._currentLevel = value;
                        this.OnPropertyChanged(nameof(this.CurrentLevel));
                    }
                }
            }

            public CarCascadeBLL CascadeBLL { get; }

            private bool _isWaiting;
            public bool IsWaiting
            {
                get { return this._isWaiting; }
                set
                {
                    if (this._isWaiting != value)
                    {
                        this._isWaiting = value;
                        this.OnPropertyChanged(nameof(this.IsWaiting));
                    }
                }
            }

            /// <summary>
            /// The callback ignores the result and only clears the busy flag.
            /// </summary>
            private void caw(ThreadProxyCallbackResult result)
            {
                this.IsWaiting = false;
            }
        }
    }
}
