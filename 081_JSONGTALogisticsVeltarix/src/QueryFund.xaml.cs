/*
 * A dialog that takes a start row and a row limit for a fund query and shows the results in a list
 * view. Query only validates the two text boxes, and QueryCallback hides the progress bar and then
 * either reports the error and clears the list or binds the returned collection. ShowDialogView
 * opens the dialog, moving onto the UI thread first when needed.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace JSON.GTA.Logistics.Veltarix
{
    /// <summary>
    /// QueryFund.xaml 的交互逻辑
    /// </summary>
    public partial class QueryFund : JSON.GTA.ControlLibrary.BaseWindow
    {
        public QueryFund()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal dialog, so ShowDialogView returns false.
            this.DialogResult = false;
        }

        private void Query_Click(object sender, RoutedEventArgs e)
        {
            VerfyData();
        }

        private void QueryCallback(ThreadProxyCallbackResult obj)
        {
            IsShowProgressBar = false;

            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(GlobContext.Current.GetExceptionMessage(obj.Error));
                listView.ItemsSource = null;
                return;
            }
            
            // A result of any other type becomes null here, which empties the list.
            this.listView.ItemsSource = (obj.Result as ObservableCollection<QueryFundViewModel>);
        }

        private bool VerfyData()
        {
            try
            {
                int start = int.Parse(this.txtStart.Text.Trim());
                int limit = int.Parse(this.txtLimit.Text.Trim());

                if (start < 0)
                {
                    throw new NotImplementedException("开始条数不能小于0");
                }

                // Example: start 10 and limit 5 fails here, while start 0 and limit 50 passes
                // every check.
                if (start > limit)
                {
                    throw new NotImplementedException("开始条数不能大于极限条数");
                }

                if (limit > 50)
                {
                    throw new NotImplementedException("极限条数不能大于50");
                }

                return true;
            }
            catch 
            {
                // Every failure, both the range checks and parse errors, ends up here, so callers
                // only see this one message.
                throw new NotImplementedException("请输入有效的阿拉伯数字0-50");
            }
        }

        public static bool ShowDialogView(System.Windows.Window owner)
        {
            if (!ApplicationExt.IsUIThread(System.Windows.Application.Current))
            {
                // Invoke runs this same method synchronously on the dispatcher thread and passes
                // back its bool.
                return (bool)System.Windows.Application.Current.Dispatcher.Invoke(new Func<System.Windows.Window, bool>(ShowDialogView), owner);
            }

            var view = new QueryFund();

            if (owner != null)
            {
                view.Owner = owner;
            }

            return view.ShowDialog() == true;
        }
    }
}
