/*
 * Shows the products of one scheduled on/off-shelf job as display rows. Load runs a background job
 * through ThreadProxy.Execute that turns detail rows into SmtProductOnlineOrOfflineDetailEx
 * records. For each record it looks up the product's title, image and online state from the
 * current shop's controller, and it publishes progress text as it goes. A completion callback
 * clears the waiting flag and then either reports the error or appends the records to Datas, which
 * the window binds through its DataContext. Clicking a row's hyperlink opens that product's page,
 * which is supported for AliExpress shops only.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Controls;
using System.Windows.Documents;

namespace JSON.GTA.ControlLibrary
{
    public partial class ProductUpOrDownRecords : BaseWindow
    {
        private readonly ViewModel _viewModel;

        public ProductUpOrDownRecords(int seqId,string title)
        {
            InitializeComponent();
            this.Title = title;
            // The ViewModel constructor calls Load, so the background fetch starts here, before
            // the window is shown.
            this.DataContext = _viewModel = new ViewModel(seqId);
        }

        private class ViewModel : PropertyChangedObject
        {
            private readonly int _seqId;
            /// <summary>
            /// True from the start of Load until the completion callback runs.
            /// </summary>
            private bool _isWaiting;
            private string _progressMessage;

            /// <summary>
            /// Records are added here in one batch after the background loop finishes. Nothing is
            /// ever removed, so a second call to Load appends another copy of every row.
            /// </summary>
            public ObservableCollection<SmtProductOnlineOrOfflineDetailEx> Datas { get; private set; } = new ObservableCollection<SmtProductOnlineOrOfflineDetailEx>();

            public ViewModel(int seqId)
            {
                this._seqId = seqId;
                this.Load();

            }

            public void Load()
            {
                IsWaiting = true;
                int total = 0, current = 0;
                this.ProgressMessage = "正在获取产品…";

                ThreadProxy.Execute(() =>
                {
                    var result = new List<SmtProductOnlineOrOfflineDetailEx>();
                    List<SmtProductOnlineOrOfflineDetail> details = null;
                    total = details.Count();
                    foreach (var d in details)
                    {
                        // The pre-increment makes the first message read 1/total and the last one
                        // total/total.
                        this.ProgressMessage = $"正在获取第{++current}/{total}个产品…";
                        try
                        {
                            result.Add(ConvertToSmtProductOnlineOrOfflineDetailEx(d));
                        }
                        catch (UnauthorizedAccessException)
                        {
                            // A not-logged-in shop ends the loop early. The records converted so
                            // far are still returned, and the remaining products are skipped
                            // without a message.
                            break;
                        }
                    }
                    return result.ToArray();
                }, result =>
                {
                    IsWaiting = false;
                    // On error, Datas is left untouched and only the error detail is shown.
                    if (result.HasError)
                    {
                        MessageBoxHelper.ShowMessage(result.Error.ToDetail());
                        return;
                    }
                    (result.Result as SmtProductOnlineOrOfflineDetailEx[]).ToList().ForEach(p => this.Datas.Add(p));
                }, null);
            }

            public bool IsWaiting
            {
                get { return _isWaiting; }
                set
                {
                    if (_isWaiting != value)
                    {
                        _isWaiting = value;
                        OnPropertyChanged("IsWaiting");
                    }
                }
            }

            public string ProgressMessage
            {
                get { return _progressMessage; }
                set
                {
                    if (_progressMessage != value)
                    {
                        _progressMessage = value;
                        OnPropertyChanged("ProgressMessage");
                    }
                }
            }

            /// <summary>
            /// Copies four fields from the detail, then fetches the product from the shop. Only the
            /// not-logged-in message is rethrown, as UnauthorizedAccessException, so that Load
            /// stops. Any other failure is shown in a message box and this row falls back to
            /// placeholder values, so the loop continues.
            /// </summary>
            private SmtProductOnlineOrOfflineDetailEx ConvertToSmtProductOnlineOrOfflineDetailEx(SmtProductOnlineOrOfflineDetail smtProductOnlineOrOfflineDetail)
            {
                SmtProductOnlineOrOfflineDetailEx instance = new SmtProductOnlineOrOfflineDetailEx();
                instance.ExecuteStatus = smtProductOnlineOrOfflineDetail.ExecuteStatus;
                instance.ExecuteTime = smtProductOnlineOrOfflineDetail.ExecuteTime;
                instance.smtProductOnlineOrOfflineId = smtProductOnlineOrOfflineDetail.smtProductOnlineOrOfflineId;
                instance.ProductId = smtProductOnlineOrOfflineDetail.ProductId;

                AliProduct p = null;
                try
                {
                    // The as-cast gives null when the controller returns something other than an
                    // AliProduct, which takes the same placeholder path as a failed lookup.
                    p = AppContext.CurrentShop.Contrller.GetProductInfoBy(smtProductOnlineOrOfflineDetail.ProductId, AppContext.CurrentShop) as AliProduct;
                }
                catch (Exception ex)
                {
                    // The match is on the exact message text, so any other wording counts as an
                    // ordinary failure.
                    if (ex.Message == "网店末登录，请登录网店后重新操作")
                    {
                        throw new UnauthorizedAccessException();
                    }
                    MessageBoxHelper.ShowMessage(ex.ToString());
                }

                // Placeholder row: no image, the product id as the title, and state
                // service_delete. For example, product 123 shows the title "123".
                if (p == null)
                {
                    instance.ImageUrl = "";
                    instance.Title = smtProductOnlineOrOfflineDetail.ProductId.ToString();
                    instance.OnlineState = ProductOnlineState.service_delete;
                }
                else
                {
                    instance.ImageUrl = p.Image;
                    instance.Title = p.Subject;
                    instance.OnlineState = p.OnlineState.Value;
                }
                return instance;
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Each hyperlink's Tag carries its row record; any other sender or tag makes the click
            // do nothing.
            var product = (sender as Hyperlink)?.Tag as SmtProductOnlineOrOfflineDetailEx;
            if (product != null)
            {
                string productUrl = string.Empty;
                switch (AppContext.CurrentShop.ShopType)
                {
                    case ShopType.Ali:
                        productUrl = $"http://cn.ae.alibaba.com/wsproduct/product_detail.htm?productId={product.ProductId}";
                        break;
                    case ShopType.Ebay:
                        break;
                    case ShopType.Shopify:
                        break;
                    case ShopType.Shopee:
                        break;
                }

                // Only AliExpress builds a URL. Every other shop type ends here with a message.
                if (string.IsNullOrWhiteSpace(productUrl))
                {
                    MessageBoxHelper.ShowMessage("该平台暂不支持获取产品详情");
                    return;
                }

                WebUtility.OpenUrl(productUrl);
            }
        }
    }
}
