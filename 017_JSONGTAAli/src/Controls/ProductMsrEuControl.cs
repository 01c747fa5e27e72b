/*
 * Loads the EU responsible persons for one shop category on a worker thread and lets the user pick
 * one from a combo box. A change to OnlineShop or CategoryId reloads the list, and the refresh
 * button reloads it with the refresh flag set. The chosen entry is written back to MsrEuId and
 * MsrEuName. An MsrEuId set from outside reselects the matching entry once a list is loaded. The
 * combo box stays disabled unless a shop and a positive category id are set and the loaded result
 * reports support.
 */
namespace JSON.GTA.Ali.Controls
{
    using JSON.GTA.Ali.BLL;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Entity;
    using JSON.GTA.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;

    public partial class ProductMsrEuControl : UserControl
    {
        /// <summary>
        /// The default of 0 means no load is attempted until a positive category id arrives.
        /// </summary>
        public static readonly DependencyProperty CategoryIdProperty = DependencyProperty.Register("CategoryId", typeof(long), typeof(ProductMsrEuControl), new PropertyMetadata(0L, new PropertyChangedCallback(ProductMsrEuControl.onCategoryChanged)));
        public static readonly DependencyProperty MsrEuIdProperty = DependencyProperty.Register("MsrEuId", typeof(string), typeof(ProductMsrEuControl), new PropertyMetadata(new PropertyChangedCallback(ProductMsrEuControl.onMsrEuidChanged)));
        /// <summary>
        /// No change callback: MsrEuName is only written from the combo box selection.
        /// </summary>
        public static readonly DependencyProperty MsrEuNameProperty = DependencyProperty.Register("MsrEuName", typeof(string), typeof(ProductMsrEuControl), new PropertyMetadata((PropertyChangedCallback) null));
        public static readonly DependencyProperty OnlineShopProperty = DependencyProperty.Register("OnlineShop", typeof(OnlineShop), typeof(ProductMsrEuControl), new PropertyMetadata(new PropertyChangedCallback(ProductMsrEuControl.onShopChanged)));
        /// <summary>
        /// Default label text shown beside the combo box; callers can override it.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ProductMsrEuControl), new PropertyMetadata("欧盟责任人："));

        public ProductMsrEuControl()
        {
            this.InitializeComponent();
        }

        private void BindMsrEuId()
        {
            List<MsrEuInfo> itemsSource = this.comboBox.ItemsSource as List<MsrEuInfo>;
            // Nothing happens until a list is loaded and an id is present; after loading, the
            // callback calls this method again so a pending id is applied then.
            if ((itemsSource != null) && !string.IsNullOrWhiteSpace(this.MsrEuId))
            {
                // An id missing from the list falls back to the first entry. If that moves the
                // selection, SelectionChanged writes the first entry's id back into MsrEuId.
                int index = itemsSource.IndexOf(item => item.MsrEuId.ToString() == this.MsrEuId);
                if (index == -1)
                {
                    index = 0;
                }
                this.comboBox.SelectedIndex = index;
            }
        }

        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MsrEuInfo selectedItem = this.comboBox.SelectedItem as MsrEuInfo;
            if (selectedItem != null)
            {
                // SetCurrentValue changes the value without replacing a binding on it. The
                // resulting onMsrEuidChanged call finds the item that is already selected, so the
                // selection does not change again.
                this.SetCurrentValue(MsrEuIdProperty, selectedItem.MsrEuId.ToString());
                this.SetCurrentValue(MsrEuNameProperty, selectedItem.Name);
            }
        }

        private void getMsrEuList(bool isRefresh)
        {
            // Disabled first; only a successful, supported result enables it again.
            this.comboBox.IsEnabled = false;
            OnlineShop onlineShop = this.OnlineShop;
            if (onlineShop != null)
            {
                long categoryId = this.CategoryId;
                // A zero or negative id sends no request, and the list is cleared below.
                if (categoryId > 0L)
                {
                    this.refreshButton.IsRefreshing = true;
                    // The category id is passed as the tag. The callback uses it to ignore a
                    // result for a different category than the one requested.
                    ThreadProxy.Execute<ProductMsrEuInfo>(delegate {
                        return ProductCategory2BLL.CreateInstance(onlineShop).GetMsrEuInfos(categoryId, isRefresh);
                    }, delegate (ThreadProxyCallbackResult result) {
                        this.refreshButton.IsRefreshing = false;
                        if (!result.HasError)
                        {
                            ProductMsrEuInfo info = result.Result as ProductMsrEuInfo;
                            if ((info != null) && (info.CategoryId == result.Tag.ToInt64(0L)))
                            {
                                // When the category does not support a responsible person, the
                                // combo box stays disabled and empty.
                                if (info.Support)
                                {
                                    this.comboBox.IsEnabled = true;
                                    this.comboBox.ItemsSource = info.MsrEuInfos;
                                    this.BindMsrEuId();
                                }
                            }
                        }
                        else
                        {
                            // On error the list stays cleared and the message is shown to the
                            // user.
                            MessageBoxHelper.ShowMessage(result.Error.Message);
                        }
                    }, categoryId);
                }
            }
            // If no callback has enabled the combo box by now, the previous category's entries are
            // dropped instead of staying visible while disabled.
            if (!this.comboBox.IsEnabled)
            {
                this.comboBox.ItemsSource = null;
            }
        }

        private static void onCategoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProductMsrEuControl) d).getMsrEuList(false);
        }

        private static void onMsrEuidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProductMsrEuControl) d).BindMsrEuId();
        }

        private static void onShopChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProductMsrEuControl) d).getMsrEuList(false);
        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            this.getMsrEuList(true);
        }

        public long CategoryId
        {
            get
            {
                return (long) base.GetValue(CategoryIdProperty);
            }
            set
            {
                base.SetValue(CategoryIdProperty, (long) value);
            }
        }

        public string MsrEuId
        {
            get
            {
                return (string) base.GetValue(MsrEuIdProperty);
            }
            set
            {
                base.SetValue(MsrEuIdProperty, value);
            }
        }

        public string MsrEuName
        {
            get
            {
                return (string) base.GetValue(MsrEuNameProperty);
            }
            set
            {
                base.SetValue(MsrEuNameProperty, value);
            }
        }

        public OnlineShop OnlineShop
        {
            get
            {
                return (OnlineShop) base.GetValue(OnlineShopProperty);
            }
            set
            {
                base.SetValue(OnlineShopProperty, value);
            }
        }

        public string Title
        {
            get
            {
                return (string) base.GetValue(TitleProperty);
            }
            set
            {
                base.SetValue(TitleProperty, value);
            }
        }
    }
}
