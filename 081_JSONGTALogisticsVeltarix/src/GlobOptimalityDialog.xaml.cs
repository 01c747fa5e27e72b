/*
 * Modal dialog that asks the user to choose a preferred channel way and channel kind, and returns
 * the choice as a GlobOptimality. GetOptimality is the entry point: it opens the window on the UI
 * thread, then reads the selection from a private view model bound as DataContext, together with
 * the isNext check box. OK closes the window only once a way is chosen and the kind's numeric
 * value is above zero.
 */
using System;
using System.ComponentModel;
using System.Windows;
using JSON.GTA.ControlLibrary;
using JSON.Veltarix.API.Contract;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// 设置优选渠道方式
    /// </summary>
    public partial class GlobOptimalityDialog
    {
        readonly ViewModel _viewModel;
        public GlobOptimalityDialog(string message)
        {
            InitializeComponent();
            DataContext = _viewModel = new ViewModel();
            // The combo box lists every OptimalityWays value, and the caller's message is shown in
            // msg.
            channelWay.ItemsSource = Enum.GetValues(typeof(OptimalityWays));
            msg.Text = message;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public static GlobOptimality GetOptimality(string message)
        {
            // Off the UI thread, the method re-invokes itself through the dispatcher, blocking the
            // caller until the dialog closes and returning the same result.
            if (Application.Current.IsUIThread())
            {
                var form = new GlobOptimalityDialog(message);
                var dialog = form.ShowDialog();
                if (dialog == true)
                {
                    return new GlobOptimality(form._viewModel.OptimalityWay, form._viewModel.ChannelKind, form.isNext.IsChecked == true);
                }
                else
                {
                    // Cancel, or closing the window any other way, yields no way and the Express
                    // kind, but the isNext state is still reported.
                    return new GlobOptimality(null, ChannelKinds.Express, form.isNext.IsChecked == true);
                }
            }
            else
            {
                return (GlobOptimality)Application.Current.Dispatcher.Invoke(new Func<string,GlobOptimality>(GetOptimality), message);
            }

        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Both checks must pass. A null way, or a kind whose integer value is 0 or less, keeps
            // the dialog open with a prompt.
            if (_viewModel.OptimalityWay != null&&(int)_viewModel.ChannelKind>0)
            {
                DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage("请选择最优渠道方式和种类");
            }

        }

        #region Private Class
        private class ViewModel : INotifyPropertyChanged
        {
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            protected virtual void OnPropertyChanged(string propertyName)
            {
                var handler = _propertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            private OptimalityWays? _optimalityWay;
            public OptimalityWays? OptimalityWay
            {
                get
                {
                    return this._optimalityWay;
                }
                set
                {
                    if (this._optimalityWay != value)
                    {
                        this._optimalityWay = value;
                        this.OnPropertyChanged("OptimalityWay");
                    }
                }
            }
            /// <summary>
            /// Starts as Express, which is also the kind returned on cancel.
            /// </summary>
            private ChannelKinds _channelKind = ChannelKinds.Express;

            public ChannelKinds ChannelKind
            {
                get { return _channelKind; }
                set
                {
                    if (_channelKind != value)
                    {

                        _channelKind = value;
                        OnPropertyChanged("ChannelKind");
                    }
                }
            }

        }

        #endregion
    }
}
