/*
 * Runs the home page: on its first load it fetches two notice lists in the background, asks the
 * user to associate a shop and verify a phone, and fills in the sales contact panel. Ads from
 * XmlLoader are downloaded on a worker thread, marshalled back through the Dispatcher, and swapped
 * into the grid in place of placeholder rectangles that share their key. Size-change handlers keep
 * the main grid at a fixed aspect ratio and spread the notice cards evenly. Changing the category
 * list selection switches the notice panel between the standard announcements and the logistics
 * announcements of an authorized Ali shop.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using JSON.GTA.Ali;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Client;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using Microsoft.VisualBasic.Devices;
using WebUtility = JSON.GTA.Utilities.WebUtility;

namespace JSON.GTA.View
{
    /// <summary>
    /// MainPage.xaml 的交互逻辑
    /// </summary>
    public partial class MainPage : Page, INotifyPropertyChanged
    {
       
        #region 事件相关方法
        /// <summary>
        /// Backing delegate for the custom PropertyChanged accessors below. OnPropertyChanged
        /// raises it only when at least one handler is attached.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Static, so it is shared by every MainPage instance. The setup in MainPage_Loaded
        /// therefore runs once per process, not once per page.
        /// </summary>
        private static bool _isFirst = true;

        #region 事件相关方法
        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
          
            // Later Loaded events, such as those after navigating back, skip all of this. That
            // keeps the dialogs below from appearing again.
            if (_isFirst)
            {
                helperProgress.IsShow = true;
                helperProgress.Message = "正在加载数据，请稍后...";
                // The first delegate produces the result and the second receives it. The second
                // checks HasError before using Result. On an error the knowledge list is left
                // unbound and only the progress indicator is cleared.
                ThreadProxy.Execute(() => BLL.NoticeBLL.CreateInstance().GetList(20, GtaNoticeType.KnowledgeExchange),
                    result =>
                    {
                        helperProgress.IsShow = false;
                        helperProgress.Message = String.Empty;
                        if (!result.HasError)
                        {
                           GtaNotice[] beforeData = result.Result as GtaNotice[];
                            helperItems.ItemsSource = beforeData;
                        }
                    });
                GetNotices();
                // The flag is cleared before the modal dialogs below open. Reaching this point is
                // enough to count as the first load.
                _isFirst = false;

                //未关联店铺 弹出添加店铺 如果不关联则关闭窗口
                if(AppContext.AssociatedShops.Count == 0)
                {
                    AddShop addshop = new AddShop(ShopType.Ali);
                    addshop.Owner = Window.GetWindow(this);
                    addshop.ShowDialog();
                    // Checked again after the dialog closes. If the user still has not associated
                    // a shop, the hosting window is closed.
                    if(AppContext.AssociatedShops.Count ==0)
                    {
                        // 退出
                        Window.GetWindow(this).Close();
                    }
                }

                if (!String.IsNullOrWhiteSpace(AppContext.OnlineAccount.SalesName))
                {
                    // Gives the sales row a star-sized share of the grid so it becomes visible.
                    // The QQ buttons are collapsed because the manager's phone and QQ text take
                    // their place.
                    gridSaleName.Height = new GridLength(10, GridUnitType.Star);
                    txtSaleName.Text = AppContext.OnlineAccount.SalesName;
                    txtTitle.Text = "专属服务";
                    txtSalePhone.Text = AppContext.OnlineAccount.SalesPhone;
                    txtSaleQQ.Text = AppContext.OnlineAccount.SalesQQ;
                    txtTitle2.Text = "经理电话：";
                    txtTitle3.Text = "经理QQ：";
                    txtSalePhone.Visibility = Visibility.Visible;
                    txtSaleQQ.Visibility = Visibility.Visible;
                    btnQQ.Visibility = Visibility.Collapsed;
                    btnQQ2.Visibility = Visibility.Collapsed;
                }
                //主账号未认证弹出验证手机
                if(!AppContext.AccountIsVerifyPhone && AppContext.IsMainAccount)
                {
                    VerifyPhoneDialog vphone = new VerifyPhoneDialog();
                    vphone.Owner = Window.GetWindow(this);
                    ((BaseWindow)vphone).ShowDialog();
                }


            }
        }

        private void GetNotices()
        {
            noticeProgress.IsShow = true;
            noticeProgress.Message = "正在加载数据，请稍后...";
            ThreadProxy.Execute(() => BLL.NoticeBLL.CreateInstance().GetList(20, GtaNoticeType.Announcement),
                result =>
                {
                    noticeProgress.IsShow = false;
                    noticeProgress.Message = String.Empty;
                    if (!result.HasError)
                    {
                        GtaNotice[] beforeData = result.Result as GtaNotice[];
                        noticeItems.ItemsSource = beforeData;
                    }
                });
        }



        private void Instance_AdListChanged(object sender, EventArgs e)
        {
            BindData();
        }

        private void BindData()
        {
            // The worker is only started when the list has at least one entry. The list itself is
            // handed to the overload below, which runs off the UI thread.
            if (XmlLoader.Instance.AdList != null && XmlLoader.Instance.AdList.Count > 0)
            {
                ThreadProxy.Execute(BindData, XmlLoader.Instance.AdList);
            }
        }

        private void BindData(ReadOnlyCollection<XmlLoader.AdInfo> adList)
        {
            // One 1 KB buffer is reused for every image and every retry. This works because the
            // downloads run one after another.
            byte[] mem = new byte[1024];
            int len;
            foreach (XmlLoader.AdInfo model in adList)
            {
                // Each ad gets up to three attempts. A success leaves the loop through the break
                // below. Any exception is swallowed and the next attempt starts, so an ad that
                // fails all three times keeps its placeholder.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        var req = (HttpWebRequest)HttpWebRequest.Create(model.ImageUri);
                        req.Timeout = 10000;
                        req.ReadWriteTimeout = 10000;
                        using (var response = req.GetResponse())
                        {
                            // Runs before the body is read, so any exception it raises counts as a
                            // failed attempt.
                            AppUtility.CheckIsHijacked(response);
                            using (var stream = response.GetResponseStream())
                            {
                                using (var streamMemory = new MemoryStream())
                                {
                                    // Copies until Read returns 0. The final zero-length Write is
                                    // harmless.
                                    do
                                    {
                                        len = stream.Read(mem, 0, mem.Length);
                                        streamMemory.Write(mem, 0, len);
                                    } while (len > 0);
                                    // Invoke is synchronous, so the worker waits until UpdateAd
                                    // has finished on the UI thread before it moves on to the next
                                    // ad.
                                    this.Dispatcher.Invoke(new Action<string, byte[], string, string>(UpdateAd), model.Key, streamMemory.ToArray(), model.Uri, model.Title);
                                    break;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        private void UpdateAd(string key, byte[] imgData, string uri, string title)
        {
            // The ad key is the name of a placeholder Rectangle in mainGrid. If no Rectangle has
            // that name, the image data is dropped.
            var control = mainGrid.FindName(key) as Rectangle;
            if (control != null)
            {
                try
                {
                    var image = new Image();
                    image.Name = key;
                    using (var memStream = new MemoryStream(imgData))
                    {
                        var bitmapSource = new BitmapImage();
                        bitmapSource.BeginInit();
                        bitmapSource.StreamSource = memStream;
                        // OnLoad decodes the whole image during EndInit. That is what lets the
                        // using block dispose memStream right afterwards.
                        bitmapSource.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapSource.CreateOptions = BitmapCreateOptions.None;
                        bitmapSource.EndInit();
                        image.Source = bitmapSource;
                    }
                    if (!String.IsNullOrWhiteSpace(title))
                    {
                        image.ToolTip = title;
                    }
                    // Only ads that have a target uri become clickable. The uri is stored in Tag
                    // for AdImage_MouseLeftButtonUp.
                    if (!String.IsNullOrWhiteSpace(uri))
                    {
                        image.Cursor = Cursors.Hand;
                        image.Tag = uri;
                        image.MouseLeftButtonUp += AdImage_MouseLeftButtonUp;
                    }
                    // The image copies the placeholder's row, column and spans, so it fills
                    // exactly the cell the Rectangle held before the Rectangle is removed.
                    Grid.SetColumn(image, Grid.GetColumn(control));
                    Grid.SetColumnSpan(image, Grid.GetColumnSpan(control));
                    Grid.SetRow(image, Grid.GetRow(control));
                    Grid.SetRowSpan(image, Grid.GetRowSpan(control));
                    var parent = (Grid)control.Parent;
                    parent.Children.Remove(control);
                    parent.Children.Add(image);
                }
                catch
                {
                }
            }
        }

        private void AdImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ProcessHelper.OpenUri((sender as Image).Tag as string);
        }

        private void ScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the grid at a 980:608 ratio after leaving a 36-pixel margin. For example, a
            // viewer 1016 wide gives width 980 and height 608. Height is only assigned when it
            // changes.
            double width = e.NewSize.Width - 36, height = width / 980d * 608;
            this.mainGrid.Width = width;
            if (this.mainGrid.Height != height)
            {
                this.mainGrid.Height = height;
            }
        }
        #endregion

        #region 添加店铺
        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Sub-accounts get a message and no dialog.
            if (!AppContext.IsMainAccount)
            {
                MessageBoxHelper.ShowMessage("子账号不允许添加店铺，请使用主账号登陆");
                return;
            }
                Image image = (Image)sender;
            // The image Tag must hold the name of a ShopType member, because Enum.Parse throws on
            // any other text. ShopType.None opens nothing.
            ShopType shopType = (ShopType)Enum.Parse(typeof(ShopType), image.Tag.ToString());
            if (shopType != ShopType.None)
            {
                AddShop addshop = new AddShop(shopType);
                addshop.ShowDialog();
            }
        }
        #endregion

        #region 订单处理
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl(new Uri("http://www.ordertool.example/"));
        }
        /// <summary>
        /// 跨境物流弹出地址
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl(new Uri("https://erp2.partner-erp.example/#/order/pendingw?tab=Pending"));
        }
        #endregion

        #region 软件帮助
        private void Helper_Click(object sender, RoutedEventArgs e)
        {
            WebUtility.OpenUrl(new Uri("https://www.vendor-site.example/deal.aspx?sys=1"));
        }

        private void OpenUrl_Click(object sender, RoutedEventArgs e)
        {
            // The hyperlink's Tag carries the address as text.
            WebUtility.OpenUrl(new Uri((sender as Hyperlink).Tag.ToString()));
        }
        #endregion

        #region 通知公告相关
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Each notice hyperlink carries its GtaNotice in Tag, and that notice is passed to the
            // detail dialog.
            var n = (sender as Hyperlink).Tag as GTA.API.Contract.Entity.GtaNotice;
            ShowNoticeMessage dialog = new ShowNoticeMessage(n);
            dialog.ShowDialog();
        }

        private void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Splits the width into five cards after subtracting six 10-pixel gaps plus 5. For
            // example, ActualWidth 1065 gives (1065 - 65) / 5 = 200 per card.
            double width = (((Border)sender).ActualWidth - 6 * 10 - 5) / 5;
            for (int i = 0; i < itemsControl.Items.Count; i++)
            {
                var item = itemsControl.ItemContainerGenerator.ContainerFromIndex(i);
                Border border = FindSingleVisualChildren<Border>(item);
                border.Width = width;

            }
        }



        /// <summary>
        /// Depth-first search. Each child is tested, and if it is not a T its subtree is searched
        /// before the next sibling. Returns the first match found, or null when parentObj is null
        /// or no descendant is a T.
        /// </summary>
        public static T FindSingleVisualChildren<T>(DependencyObject parentObj) where T : DependencyObject
        {
            T foundChild = null;
            if (parentObj != null)
            {
                int childrenCount = VisualTreeHelper.GetChildrenCount(parentObj);
                for (int i = 0; i < childrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(parentObj, i);
                    if (child != null && child is T)
                    {
                        foundChild = (T)child;
                        break;
                    }
                    else
                    {
                        foundChild = FindSingleVisualChildren<T>(child);
                        if (foundChild != null) break;
                    }
                }
            }

            return foundChild;
        }

        private void categoryListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //菜鸟公告
            if(categoryListView.SelectedIndex==1)
            {
                noticeProgress.IsShow = true;
                noticeProgress.Message = "正在加载数据，请稍后...";
                ThreadProxy.Execute(GetLogisticsGetannouncement,
                    obj =>
                    {
                        noticeProgress.IsShow = false;
                        noticeProgress.Message = String.Empty;
                        if (!obj.HasError)
                        {
                            GtaNotice[] data = obj.Result as GtaNotice[];
                            noticeItems.ItemsSource = data;
                        }
                    });
                return;
            }

            GetNotices();

        }
        //菜鸟公告信息
        private GtaNotice[] GetLogisticsGetannouncement()
        {
            // Uses the first associated Ali shop that is authorized. If there is none,
            // FirstOrDefault passes null to the controller.
            return AliShopContrller.Current.GetLogisticsGetannouncement(AppContext.AssociatedShops.FirstOrDefault(o => o.ShopType == ShopType.Ali && o.Authrized));
        }
        #endregion 
    }
}
