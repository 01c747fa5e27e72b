/*
 * Window that lists the account's payment requests. On load, and after each add, edit or delete,
 * it fetches the list from the shop service on a worker thread. It converts the list with
 * ToRequestPavments and refills the view model's collection on the UI thread while a progress bar
 * is shown. Add and edit open RequestPavmentView as a dialog and reload only when it returns true.
 * The query link opens the request's records window.
 */
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Spire.Pdf;
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// RequestPavmentManagerView.xaml 的交互逻辑
    /// </summary>
    public partial class RequestPavmentManagerView : BaseWindow
    {
        /// <summary>
        /// Created in the constructor and kept for the life of the window, so bindings stay
        /// attached to one collection.
        /// </summary>
        RequestPavmentManagerViewModel _requestPavmentManagerViewModel = null;
        public RequestPavmentManagerView()
        {
            InitializeComponent();
            _requestPavmentManagerViewModel = new RequestPavmentManagerViewModel();
            this.Loaded += RequestPavmentView_Loaded;
        }
        /// <summary>
        /// 窗口大小改变后设置列表显示
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);

            // Only resizes after the window is initialized. The Message element takes the width
            // left after subtracting 620: a window 1000 wide leaves 380.
            if (this.IsInitialized)
            {
                this.Message.Width = sizeInfo.NewSize.Width - 620;
            }
        }

        void RequestPavmentView_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateRequestPavment();
            // DataContext is set just after the load starts, not when it finishes. The collection
            // fills in later, and bindings pick that up through ObservableCollection
            // notifications.
            this.DataContext = _requestPavmentManagerViewModel;
        }


        private void UpdateRequestPavment()
        {
            this.IsShowProgressBar = true;
            // Runs on a thread-pool thread through BeginInvoke. An exception is shown in a dialog
            // and null is returned, which leaves the current list unchanged.
            Func<List<RequestPavment>> async = new Func<List<RequestPavment>>(() =>
            {
                try
                {
                    var requestPavmentAPIs = ApiClient.GetShopClient().QueryRequestPayment();
                    return requestPavmentAPIs.ToRequestPavments();
                }
                catch (Exception ex)
                {
                    MessageBoxHelper.ShowDialogMessage(ex.ToString());
                }
                return null;
            });

            async.BeginInvoke(result =>
            {
                // Line breaks in each message become spaces and one round of double spaces is
                // reduced. So "a\r\n b" becomes "a  b" and then "a b", keeping each row on a
                // single line.
                Func<string, string> format = p => p.Replace(Environment.NewLine, " ").Replace("  ", " ");
                // The callback runs off the UI thread, so the list update is sent to the
                // Dispatcher. The progress bar is cleared whether or not data came back.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // EndInvoke only collects the result here, because service errors were
                        // already caught inside the delegate.
                        var requestPavments = async.EndInvoke(result);
                        if (requestPavments != null)
                        {
                            _requestPavmentManagerViewModel.RequestPavments.Clear();
                            requestPavments.ForEach(p =>
                            {
                                p.Message = format(p.Message);
                                _requestPavmentManagerViewModel.RequestPavments.Add(p);

                            });
                        }
                        this.IsShowProgressBar = false;
                    }), null);
                }

            }, null);

        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            UpdateRequestPavment();
        }



        /// <summary>
        /// A new request is created in the dialog, and the list reloads only when the dialog closes
        /// with a true result.
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            RequestPavmentView requestPavmentView = new RequestPavmentView();
            var result = requestPavmentView.ShowDialog();
            if (result == true)
            {
                UpdateRequestPavment();
            }
        }

        /// <summary>
        /// The clicked hyperlink's Tag holds the row's RequestPavment, whose SeqId tells the dialog
        /// which request to load.
        /// </summary>
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink hyperlink = sender as Hyperlink;
                if (hyperlink != null)
                {
                    RequestPavment requestPavment = hyperlink.Tag as RequestPavment;
                    if (requestPavment != null)
                    {
                        RequestPavmentView window = new RequestPavmentView(requestPavment.SeqId);
                        var result = window.ShowDialog();
                        if (result == true)
                        {
                            UpdateRequestPavment();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowDialogMessage(ex.ToString());
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink hyperlink = sender as Hyperlink;
                RequestPavment requestPavment = hyperlink?.Tag as RequestPavment;
                if (requestPavment != null)
                {
                    this.IsShowProgressBar = true;
                    // Delete and re-query run in one background call, so the refreshed list
                    // reflects the deletion. Unlike UpdateRequestPavment, messages here are not
                    // reformatted.
                    Func<List<RequestPavment>> async = new Func<List<RequestPavment>>(() =>
                    {
                        try
                        {
                            // The row model is converted back to a service object to identify the
                            // request being deleted.
                            ApiClient.GetShopClient().DeleteRequestPayment(requestPavment.ToRequestPaymentAPI());
                            var requestPavmentAPIs = ApiClient.GetShopClient().QueryRequestPayment();
                            return requestPavmentAPIs.ToRequestPavments();
                        }
                        catch (Exception ex)
                        {
                            MessageBoxHelper.ShowDialogMessage(ex.ToString());
                        }
                        return null;
                    });

                    async.BeginInvoke(result =>
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            var requestPavments = async.EndInvoke(result);
                            if (requestPavments != null)
                            {
                                _requestPavmentManagerViewModel.RequestPavments.Clear();
                                requestPavments.ForEach(p => _requestPavmentManagerViewModel.RequestPavments.Add(p));
                            }
                            this.IsShowProgressBar = false;
                        }), null);

                    }, null);
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowDialogMessage(ex.ToString());
            }
        }
        private void Query_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Hyperlink hyperlink = sender as Hyperlink;
                if (hyperlink != null)
                {
                    RequestPavment requestPavment = hyperlink.Tag as RequestPavment;
                    if (requestPavment != null)
                    {
                        // The records window is owned by this window, so it stays above it while
                        // shown modally.
                        RequestPavmentRecords window = new RequestPavmentRecords(requestPavment.SeqId);
                        window.Owner = this;
                        window.ShowDialog();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHelper.ShowDialogMessage(ex.ToString());
            }
        }


    }

}
