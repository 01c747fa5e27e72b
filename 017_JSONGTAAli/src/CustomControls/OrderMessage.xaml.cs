/*
 * Turns a bound collection of messages and orders into blocks in the textBox's rich document.
 * Assigning ItemsSource raises the static change callback, which forwards to OnItemsSource; that
 * method clears the document and appends one block per recognised item. A message becomes a header
 * line (sender and timestamp) followed by its content. An order becomes a section whose messages
 * sit between start and end banner lines, and each message is built by the same method used for
 * standalone messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// OrderMessage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderMessage : UserControl
    {
        #region ItemsSource依赖属性
        /// <summary>
        /// ItemsSource依赖属性
        /// </summary>
        public static readonly System.Windows.DependencyProperty ItemsSourceProperty =
            System.Windows.DependencyProperty.Register("ItemsSource", typeof(System.Collections.IEnumerable), typeof(OrderMessage), new System.Windows.PropertyMetadata((object)null, new System.Windows.PropertyChangedCallback(OrderMessage._onItemsSourceChanged)));
        #endregion

        #region  构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public OrderMessage()
        {
            InitializeComponent();
        }
        #endregion

        #region 公共属性

        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        #endregion

        #region 依赖属性、参数处理

        /// <summary>
        /// The property system needs a static callback, so this casts the owner back to this
        /// control and forwards both values, which are null when they are not IEnumerable.
        /// </summary>
        private static void _onItemsSourceChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            ((OrderMessage)d).OnItemsSource(e.NewValue as System.Collections.IEnumerable, e.OldValue as System.Collections.IEnumerable);
        }

        /// <summary>
        /// oldValue goes unused because the document is always rebuilt from scratch, and a null
        /// newValue leaves it empty.
        /// </summary>
        protected virtual void OnItemsSource(System.Collections.IEnumerable newValue, System.Collections.IEnumerable oldValue)
        {
            textBox.Document.Blocks.Clear();

            if (newValue != null)
            {
                // Items that are neither AliMessageInfo nor AliOrder are skipped without any
                // output.
                foreach (var item in newValue)
                {
                    if (item is AliMessageInfo)
                    {
                        textBox.Document.Blocks.Add(this.BulidMessage(item as AliMessageInfo));
                    }
                    else if (item is AliOrder)
                    {
                        textBox.Document.Blocks.Add(this.BulidOrder(item as AliOrder));
                    }
                }
            }
        }

        /// <summary>
        /// Returns a section with a zero-margin header paragraph, 10 units from the previous block,
        /// followed by an indented content paragraph.
        /// </summary>
        private Block BulidMessage(AliMessageInfo item)
        {
            var section = new Section();
            section.Margin = new Thickness(0);
            section.Padding = new Thickness(0);
            var pragraph = new Paragraph();
            pragraph.Margin = new Thickness(0, 10, 0, 0);
            pragraph.Padding = new Thickness(0);
            // A message counts as the shop's own when it has no sender or the sender's LoginId
            // equals the current shop's ShopIdentity; such a message shows "Me" in green, and any
            // other shows the sender's Name in blue.
            var brush = item.SenderInfo == null || item.SenderInfo.LoginId == AppContext.CurrentShop.ShopIdentity ? new SolidColorBrush(Color.FromRgb(66, 180, 117)) : new SolidColorBrush(Color.FromRgb(0, 0, 255));
            pragraph.Inlines.Add(new Run(item.SenderInfo == null || item.SenderInfo.LoginId == AppContext.CurrentShop.ShopIdentity ? "Me" : item.SenderInfo.Name) { Foreground = brush });
            // The leading space in the format string separates the timestamp from the name run.
            pragraph.Inlines.Add(new Run(item.CreateDateTime.ToString(" yyyy-MM-dd HH:mm:ss")) { Foreground = brush });

            section.Blocks.Add(pragraph);

            section.Blocks.Add(new Paragraph(new Run(item.Content))
            {
                Padding = new Thickness(0),
                Margin = new Thickness(10, 0, 0, 0)
            });

            return section;
        }

        /// <summary>
        /// Both banner lines are bold, blue, size 16 and carry the OrderID.
        /// </summary>
        private Block BulidOrder(AliOrder order)
        {
            var section = new Section();
            section.Blocks.Add(new Paragraph(new Run(string.Format("-------------------------------订单 {0} 留言开始-------------------------------", order.OrderID))
            {
                FontSize = 16,
                FontWeight = FontWeights.Bold,
                Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 255))
            }));

            // A null MsgList still produces both banner lines with nothing between them.
            if (order.MsgList != null)
            {
                foreach (var item in order.MsgList)
                {
                    section.Blocks.Add(this.BulidMessage(item));
                }
            }

            section.Blocks.Add(new Paragraph(new Run(string.Format("-------------------------------订单 {0} 留言结束-------------------------------", order.OrderID))
            {
                FontSize = 16,
                FontWeight = FontWeights.Bold,
                Foreground = new SolidColorBrush(Color.FromRgb(0, 0, 255))
            }));

            return section;
        }
        #endregion
    }
}
