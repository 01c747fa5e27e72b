/*
 * Shows and edits a list of product source entries and keeps the bound ItemsSource in step with
 * it. Incoming items are copied into a private observable collection. Every add or remove there
 * writes a fresh array back to ItemsSource, and its change callback then rebuilds the collection
 * from that array. Adding and deleting are refused while IsReadOnly is set. Entries with 1688
 * links can have their sale state queried, and the web client's Skipped event is answered by
 * logging in and storing the returned cookie.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using GTA.Collect.Model.CollectBox;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JSON.GTA.Ali.Controls
{
    public partial class ProductSource : UserControl
    {
        private readonly GtaWebClient _webClient;
        /// <summary>
        /// Only URIs that start with http: or https: and contain 1688.com/ pass the status refresh.
        /// </summary>
        private static string regex = @"^(http:|https:).+.1688.com/.*$";

        public ProductSource()
        {
            InitializeComponent();
            // Runs before any binding, so the item list always has a collection to add to.
            this.ReInitItemsSource(null);
            this._webClient = new GtaWebClient();
            this._webClient.Skipped += new EventHandler<RequsetSkippedEventArgs>(_webClient_Skipped);
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(ProductSource), new PropertyMetadata(false));

        public IEnumerable<AliProductSource> ItemsSource
        {
            get { return (IEnumerable<AliProductSource>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable<AliProductSource>), typeof(ProductSource), new PropertyMetadata(null, _onItemsSourceChanged));

        private static void _onItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ProductSource).OnItemsSourceChanged(e.NewValue as IEnumerable<AliProductSource>, e.OldValue as IEnumerable<AliProductSource>);
        }

        protected virtual void OnItemsSourceChanged(IEnumerable<AliProductSource> newValue, IEnumerable<AliProductSource> oldValue)
        {
            this.ReInitItemsSource(newValue);
        }

        private void ReInitItemsSource(IEnumerable<AliProductSource> items)
        {
            // Detaching the old collection stops its later edits from writing back to ItemsSource.
            if (this._items != null)
                this._items.CollectionChanged -= _items_CollectionChanged;

            if (items != null)
                this.itemsControl.ItemsSource = this._items = new ObservableCollection<AliProductSource>(items);
            else
                this.itemsControl.ItemsSource = this._items = new ObservableCollection<AliProductSource>();

            this._items.CollectionChanged += _items_CollectionChanged;
        }

        private void _items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Example: adding one entry to a list of two writes a new three-element array. Because
            // that is a new reference, the property callback replaces _items with a fresh copy.
            this.ItemsSource = _items.ToArray();
        }

        private ObservableCollection<AliProductSource> _items;
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (IsReadOnly)
            {
                MessageBoxHelper.ShowMessage(lang.OnlyOnlineProductCanEditSources);
                return;
            }
            AliProductSource item = (AliProductSource)((FrameworkElement)sender).Tag;
            // && binds tighter than ||, so an entry with empty title, link and remark is removed
            // at once. Only entries with some content ask for confirmation.
            if (String.IsNullOrEmpty(item.Title) && String.IsNullOrEmpty(item.Uri) && String.IsNullOrEmpty(item.Remark)
                || MessageBoxHelper.Confirm(lang.ConfirmRemoveItemMessage))
                _items.Remove(item);
        }

        private void NewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // New entries are blank apart from a fresh Guid, so deleting them needs no
            // confirmation.
            this._items.Add(new AliProductSource() { Id = Guid.NewGuid() });
        }

        private void NewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !IsReadOnly;
        }
        /// <summary>
        /// 打开外链
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OpenLink_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            string value = string.Empty;
            // The button's Tag carries the link; a null or empty Tag does nothing.
            if (btn.Tag == null) return;
            value = btn.Tag.ToString();
            if (value != "")
            {
                WebUtility.OpenUrl(value);
            }
        }

        private void RefreshStaus_Click(object sender, RoutedEventArgs e)
        {
            AliProductSource item = (AliProductSource)((FrameworkElement)sender).Tag;
            GetSupplyProductStatus(item);
        }

        /// <summary>
        /// 货源管理刷新状态
        /// </summary>
        private void GetSupplyProductStatus(AliProductSource item)
        {
            // The query runs directly in the click handler, so the UI waits for it. The returned
            // state code maps to a display name, and any unknown code counts as delisted. An
            // exception whose message contains the delisted word also shows as delisted, and other
            // failures show as a failed query. Links outside the pattern only get a message, and
            // their state stays as it was.
            if (!string.IsNullOrEmpty(item.Uri) && Regex.IsMatch(item.Uri, regex))
            {
                try
                {
                    string proStatus = CollectAPI.CreateInstance().QueryAliBabaProState(item.Uri);

                    if (proStatus == "published")
                    {
                        item.StateName = "销售中";
                    }
                    else if (proStatus == "modified")
                    {
                        item.StateName = "修改";
                    }
                    else if (proStatus == "new")
                    {
                        item.StateName = "新发";
                    }
                    else
                    {
                        item.StateName = "下架";
                    }
                }
                catch (Exception e)
                {
                    if (e.Message.Contains("下架"))
                    {
                        item.StateName = "下架";
                    }
                    else
                    {
                        item.StateName = "查询失败";
                    }
                }
            }
            else
            {
                MessageBoxHelper.ShowMessage("仅支持1688产品货源状态刷新");
            }
        }
        private void _webClient_Skipped(object sender, RequsetSkippedEventArgs e)
        {
            // Only reacts to skips raised by this control's own client.
            if (_webClient != sender)
                return;
            string cookie = string.Empty;
            try
            {
                // Login errors are swallowed, so they end up as an empty cookie.
                cookie = WebLoginHelper.Login(e.SkippedUri.OriginalString);
            }
            catch (Exception) { }

            if (!string.IsNullOrEmpty(cookie))
            {
                // With a cookie, it is stored for the skipped request's source and the event is
                // marked handled; without one the handler throws.
                _webClient.SetCookies(e.SourceValue, cookie);
                e.IsHandle = true;
                return;
            }

            throw new Exception("登录异常！");
        }
    }
}
