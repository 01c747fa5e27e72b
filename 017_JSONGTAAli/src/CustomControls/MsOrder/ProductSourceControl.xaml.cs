/*
 * Shows supply links for one order product in a menu under a link. A left click opens the menu,
 * and each opening starts a background lookup. The lookup first tries the inventory product
 * matching the product's store code, then falls back to the shop's locally stored product sources.
 * When it completes, the found sources are rebuilt as hyperlink items that open their URLs.
 * IsWaiting is true from the start of a lookup until its completion handler runs.
 */
namespace JSON.GTA.Ali.CustomControls.MsOrder
{
    using JSON.GTA.Ali.BLL;
    using JSON.GTA.Ali.Entity;
    using JSON.GTA.BLL;
    using JSON.GTA.ControlLibrary;
    using JSON.GTA.Utilities;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;

    /// <summary>
    /// ProductSourceControl.xaml 的交互逻辑
    /// </summary>
    public partial class ProductSourceControl : UserControl
    {
        /// <summary>
        /// The product whose sources are looked up; its value at the moment the menu opens is
        /// handed to the worker as its argument.
        /// </summary>
        public static readonly DependencyProperty OrderProductProperty = DependencyProperty.Register(
            "OrderProduct", typeof(AliOrderProduct), typeof(ProductSourceControl), new PropertyMetadata(null));

        /// <summary>
        /// Raised when a lookup starts and cleared when it completes, before any worker error is
        /// rethrown.
        /// </summary>
        public static readonly DependencyProperty IsWaitingProperty = DependencyProperty.Register(
            "IsWaiting", typeof(bool), typeof(ProductSourceControl), new PropertyMetadata(false));

        public ProductSourceControl()
        {
            this.InitializeComponent();
        }

        public AliOrderProduct OrderProduct
        {
            get { return (AliOrderProduct)this.GetValue(OrderProductProperty); }
            set { this.SetValue(OrderProductProperty, value); }
        }

        public bool IsWaiting
        {
            get { return (bool)this.GetValue(IsWaitingProperty); }
            set { this.SetValue(IsWaitingProperty, value); }
        }

        /// <summary>
        /// The menu is opened only from here, placed directly below the link.
        /// </summary>
        private void _supplyLink_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            this.menu.PlacementTarget = this._supplyLink;
            this.menu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            this.menu.IsOpen = true;
        }

        /// <summary>
        /// Detaching the link's ContextMenu stops a right click from showing a menu, leaving the
        /// left-click handler as the only way to open it.
        /// </summary>
        private void _supplyLink_Initialized(object sender, EventArgs e) {
            this._supplyLink.ContextMenu = null;
        }

        /// <summary>
        /// Every opening runs a new lookup, so the items are rebuilt from current data each time.
        /// </summary>
        private void menu_Opened(object sender, RoutedEventArgs e) {
            this.FindSource();
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e) {
            WebUtility.OpenUrl(((MenuItem)sender).Tag.ToString());
        }

        /// <summary>
        /// Each call creates its own worker. SetCurrentValue changes IsWaiting without replacing a
        /// binding that may be set on it.
        /// </summary>
        private void FindSource() {
            var findSourceWorker = new BackgroundWorker();
            findSourceWorker.DoWork += this.findSourceWorker_DoWorkSimple;
            findSourceWorker.RunWorkerCompleted += this.findSourceWorkerWorker_RunWorkerCompletedSimple;
            // 设置
            this.SetCurrentValue(IsWaitingProperty, true);
            findSourceWorker.RunWorkerAsync(this.OrderProduct);
        }

        /// <summary>
        /// The worker is unhooked and disposed first, so it is released even when the result is
        /// empty or an error is rethrown.
        /// </summary>
        private void findSourceWorkerWorker_RunWorkerCompletedSimple(object sender, RunWorkerCompletedEventArgs e) {
            var bw = (BackgroundWorker)sender;
            bw.DoWork -= this.findSourceWorker_DoWorkSimple;
            bw.RunWorkerCompleted -= this.findSourceWorkerWorker_RunWorkerCompletedSimple;
            bw.Dispose();

            this.SetCurrentValue(IsWaitingProperty, false);
            if (e.Error != null)
                throw e.Error;

            var prodcutSources = e.Result as AliProductSource[];
            // A null or empty result shows the not-found message and returns before Clear, so the
            // previous items stay in the menu.
            if (!prodcutSources.IsEmptyAndGreaterThanZero()) {
                MessageBoxHelper.ShowMessage(Lang.NotFindProductSourceMessage);
                return;
            }

            // The fixed width works with CharacterEllipsis so long titles are cut off, while the
            // source's Remark shows in full as a tooltip.
            this.menu.Width = 150;
            this.menu.Items.Clear();
            // 采购链接
            if (prodcutSources.IsEmptyAndGreaterThanZero()) {
                foreach (var item in prodcutSources) {
                    var menuItem = new MenuItem();
                    var txt = new TextBlock { TextTrimming = TextTrimming.CharacterEllipsis, ToolTip = item.Remark };

                    var hyperlink = new Hyperlink {
                        Tag = item.Uri
                    };
                    // A blank title falls back to showing the URI itself.
                    hyperlink.Inlines.Add(new Run(string.IsNullOrWhiteSpace(item.Title) ? item.Uri : item.Title));
                    hyperlink.Click += this.Hyperlink_Click;

                    txt.Inlines.Add(hyperlink);

                    menuItem.Header = txt;
                    this.menu.Items.Add(menuItem);
                }
            }
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e) {
            WebUtility.OpenUrl(((Hyperlink)sender).Tag.ToString());
        }

        /// <summary>
        /// Runs on the worker thread and touches only its argument and data calls, not the control.
        /// </summary>
        private void findSourceWorker_DoWorkSimple(object sender, DoWorkEventArgs e) {
            var orderProduct = e.Argument as AliOrderProduct;
            AliProductSource[] prodcutSources = null;
			if(!string.IsNullOrWhiteSpace(orderProduct.StoreCode))
			{
				// Any failure in the inventory lookup is swallowed, so the shop's stored sources
				// are used instead.
				try
				{
					var product = InventoryBLL.EnsureInstance().GetProductBySkuCode(orderProduct.StoreCode);
					// An inventory match counts only if it has a non-blank Url, and then it yields
					// exactly one source.
					if (product != null && !string.IsNullOrWhiteSpace(product.Url))
					{
						prodcutSources = new AliProductSource[] {
							new AliProductSource
							{
								Uri = product.Url,
								Title = product.Name,
                                Remark=product.Remark
							}
						};
					}
				}
				catch { }
			}
			// Reached when the store code is blank, no product or Url was found, or the inventory
			// lookup threw.
			if (prodcutSources == null)
			{
                prodcutSources = Product.EnsureInstance(orderProduct.OwnShop, false).GetProdcutSourceForLocal(orderProduct.ProductID);
            }
            e.Result = prodcutSources;
        }
    }
}
