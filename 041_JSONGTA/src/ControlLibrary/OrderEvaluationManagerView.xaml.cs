/*
 * Shows a window listing order-evaluation messages and lets the user add, edit, delete or inspect
 * their records. LoadDatas runs its fetch on a thread-pool delegate, then goes back through the
 * Dispatcher to replace the contents of the view model's observable collection, which the XAML
 * reaches through DataContext. Add and Edit reload the list only when their dialog returns true,
 * and Delete reloads after its background step. Query opens a records window for the shop ids of
 * one message.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// OrderEvaluationManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class OrderEvaluationManagerView : BaseWindow
    {

        /// <summary>
        /// Created with the window and kept as DataContext for its whole life; its collection is
        /// cleared and refilled rather than replaced, so bindings stay attached.
        /// </summary>
        ViewModel _viewModel = new ViewModel();

        public OrderEvaluationManagerView()
        {
            InitializeComponent();
            this.DataContext = _viewModel;
            // Loading waits for Loaded so the window exists before the progress bar and Dispatcher
            // calls are used.
            this.Loaded += OrderEvaluationManagerView_Loaded;
        }

        private void OrderEvaluationManagerView_Loaded(object sender, RoutedEventArgs e)
        {
            LoadDatas();
        }

        private void LoadDatas()
        {
                // Shown on the UI thread before the background work starts; it is hidden only
                // inside the completion callback.
                this.IsShowProgressBar = true;
                var async = new Func<List<SmtOrderEvaluationMsg>>(() =>
                {
                    try
                    {
                        return null;
                    }
                    catch (Exception ex)
                    {
                        MessageBoxHelper.ShowDialogMessage(ex.ToString());
                        return new List<SmtOrderEvaluationMsg>();
                    }
                });
                // The callback runs on a pool thread, so EndInvoke collects the return value
                // there, and every UI change is pushed through Dispatcher.Invoke.
                async.BeginInvoke(result =>
                {
                    List<SmtOrderEvaluationMsg> smtOrderEvaluationMsgs = async.EndInvoke(result);
                    Dispatcher.Invoke(new Action(() =>
                    {
                        this.IsShowProgressBar = false;
                        this._viewModel.SmtOrderEvaluationMsgs.Clear();
                        // A null result leaves the list empty after Clear, thanks to the
                        // null-conditional call.
                        smtOrderEvaluationMsgs?.ForEach(p => this._viewModel.SmtOrderEvaluationMsgs.Add(p));
                    }));

                }, null);
        }
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            // Gathers every shop id across all messages with duplicates kept, e.g. messages with
            // shops [3,5] and [5] give [3,5,5].
            var shopIds = new List<int>();
            foreach (var item in _viewModel.SmtOrderEvaluationMsgs)
            {
                foreach (var items in item.SmtOrderEvaluations)
                {
                    shopIds.Add(items.ShopId);
                }
            }
            // Add passes -1 with the gathered ids, while Edit passes the row's MsgId with null.
            var orderEvaluationView = new OrderEvaluationView(-1, shopIds);
            if (orderEvaluationView.ShowDialog() == true)
            {
                LoadDatas();
            }
        }
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            LoadDatas();
        }
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            // Each hyperlink's Tag carries the message of its row.
            var data = (sender as Hyperlink)?.Tag as SmtOrderEvaluationMsg;
            var orderEvaluationView = new OrderEvaluationView(data.MsgId, null);
            if (orderEvaluationView.ShowDialog() == true)
            {
                LoadDatas();
            }
        }
        private void Query_Click(object sender, RoutedEventArgs e)
        {
            var data = (sender as Hyperlink)?.Tag as SmtOrderEvaluationMsg;
            if (data != null)
            {
                // Only the shop ids of the clicked message are passed, not those of the whole
                // list.
                var records = new OrderEvaluationRecordsView(data.SmtOrderEvaluations.Select(p => p.ShopId).ToList());
                records.ShowDialog();
            }
        }
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // Declining the confirmation leaves everything untouched, with no progress bar and no
            // reload.
            if (MessageBoxHelper.ConfirmYesNo("确认删除?") == true)
            {
                var data = (sender as System.Windows.Documents.Hyperlink)?.Tag as SmtOrderEvaluationMsg;
                if (data != null)
                {
                    this.IsShowProgressBar = true;
                    var async = new Action(() =>
                    {
                    });
                    async.BeginInvoke(result =>
                    {
                        // The reload goes through the Dispatcher because LoadDatas sets
                        // IsShowProgressBar, which is window state.
                        async.EndInvoke(result);
                        Dispatcher.Invoke(new Action(() =>
                        {
                            this.LoadDatas();
                        }));

                    }, null);
                }
            }
        }
        /// <summary>
        /// Raises no change events itself; the ObservableCollection notifies the bound list of
        /// Clear and Add.
        /// </summary>
        public class ViewModel
        {
            public ObservableCollection<SmtOrderEvaluationMsg> SmtOrderEvaluationMsgs
            {
                get;
                private set;
            } = new ObservableCollection<SmtOrderEvaluationMsg>();
        }
    }
}
