/*
 * Shows a paged list of evaluation records for a set of shop ids. The window wraps the ids in a
 * ViewModel and, once loaded, calls GetData, which hands GetRefreshResult to ThreadProxy as the
 * work and GetRefreshResultCallback as the completion. The fetch sets IsWaitting and Message to
 * signal progress; the callback resets both, reports any error in a dialog, and refills the
 * collection only when the result has a positive TotalCount. Changing PageIndex or PageCount
 * through their setters calls GetData again, so paging follows the bindings on those properties.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// OrderEvaluationRecordsView.xaml 的交互逻辑
    /// </summary>
    public partial class OrderEvaluationRecordsView : BaseWindow
    {
        const int PageSize = 20;
        ViewModel _viewModel;
        List<int> _shopIds = new List<int>();
        public OrderEvaluationRecordsView(List<int> shopIds)
        {
            InitializeComponent();
            _shopIds = shopIds;
            // The same instance goes to the field and to DataContext; this constructor leaves
            // PageIndex at 1 and PageCount at 0 from the field initializers, raising no
            // notifications.
            this.DataContext = _viewModel = new ViewModel(shopIds);
            this.Loaded += OrderEvaluationRecordsView_Loaded;
        }

        private void OrderEvaluationRecordsView_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel.GetData();
        }

        public class ViewModel : PropertyChangedObject
        {
            List<int> shopIds;
            public ObservableCollection<SmtOrderEvaluationRecord> SmtOrderEvaluationRecords
            {
                get; private set;
            } = new ObservableCollection<SmtOrderEvaluationRecord>();
            int _pageIndex = 1;
            public int PageIndex
            {
                get => _pageIndex;
                set
                {
                    // The equality guard stops a second fetch when the current page is set again,
                    // e.g. assigning 1 while already on page 1.
                    if (_pageIndex != value)
                    {
                        _pageIndex = value;
                        OnPropertyChanged(nameof(PageIndex));
                        GetData();
                    }
                }
            }

            int _pageCount = 0;

            public void GetData()
            {

                ThreadProxy.Execute(this.GetRefreshResult, this.GetRefreshResultCallback);
            }

            private void GetRefreshResultCallback(ThreadProxyCallbackResult obj)
            {
                // Progress state is reset before the error check, so a failed fetch also clears
                // the waiting indicator.
                IsWaitting = false;
                this.Message = string.Empty;
                if (obj.HasError)
                {
                    MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
                    return;
                }
                var result = obj.Result as ListResult<SmtOrderEvaluationRecord>;
                if (result != null)
                {
                    // A null result or a TotalCount of 0 keeps the items already shown.
                    if (result.TotalCount > 0)
                    {
                        // If the page count differs from the stored one, this assignment starts
                        // another GetData through the setter; the repeat assignment below then
                        // matches and does nothing.
                        this.PageCount = result.PageCount;
                        this.SmtOrderEvaluationRecords.Clear();
                        result.Items.ToList().ForEach(p => this.SmtOrderEvaluationRecords.Add(p));
                        this.PageCount = result.PageCount;
                    }
                }
            }

            private ListResult<SmtOrderEvaluationRecord> GetRefreshResult()
            {
                try
                {
                    // Both the waiting flag and the message are set when the fetch begins, and the
                    // callback resets them.
                    this.IsWaitting = true;
                    this.Message = "正在获取评价记录……";
                    return null;
                }
                catch (Exception ex)
                {
                    // Rethrowing passes the failure on to ThreadProxy, and the callback reads it
                    // from HasError and Error.
                    throw ex;
                }
            }
            public int PageCount
            {
                get => _pageCount;
                set
                {
                    if (_pageCount != value)
                    {
                        _pageCount = value;
                        OnPropertyChanged(nameof(PageCount));
                        GetData();
                    }
                }
            }

            bool _isWaitting;
            public bool IsWaitting
            {
                get => _isWaitting;
                set
                {
                    if (_isWaitting != value)
                    {
                        _isWaitting = value;
                        OnPropertyChanged(nameof(IsWaitting));
                    }
                }
            }

            string _message;
            public string Message
            {
                get => _message;
                set
                {
                    if (_message != value)
                    {
                        _message = value;
                        OnPropertyChanged(nameof(Message));
                    }
                }
            }

            /// <summary>
            /// The setters run here, but 1 and 0 equal the field initial values, so the guards stop
            /// any notification or fetch.
            /// </summary>
            public ViewModel()
            {
                PageIndex = 1;
                PageCount = 0;
            }

            public ViewModel(List<int> shopIds)
            {
                // The list is kept by reference, and the window holds the same list in _shopIds.
                this.shopIds = shopIds;
            }
        }
    }


}
