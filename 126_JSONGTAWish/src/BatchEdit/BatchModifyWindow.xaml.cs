/*
 * Runs a dialog where the user builds a list of action items from the view model's selected model
 * and processor, then applies them to the given products. Add, Save, Cancel, Edit and Delete keep
 * _currentEditActionItem in step with the UI. BeginEdit loads an item back into the editor and
 * locks the model and processor selectors. EndEidt unlocks them and dereferences the current item,
 * so it must only run while an item is being edited. Execute runs every item on every product,
 * passes the array to ProductBLL.BatchUpdateProduct and closes with DialogResult true.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Linq;

using JSON.GTA.BatchEditBase;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Wish.BatchEdit.Model;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.BatchEdit
{
    /// <summary>
    /// BatchModifyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class BatchModifyWindow : BaseWindow
    {
        private ViewModel viewModel;
        private ProductBLL proBLL;

        private WishProduct[] Products;

        public BatchModifyWindow(OnlineShop shop, WishProduct[] products)
        {
            this.InitializeComponent();
            this.Products = products;
            this.proBLL = ProductBLL.CreateInstances(shop);
            this.DataContext = this.viewModel = new ViewModel(shop, products);
        }

        /// <summary>
        /// Set only by Execute_Click, to the item list sorted by Orderby.
        /// </summary>
        public static readonly DependencyProperty ActionItemsProperty = DependencyProperty.Register("ActionItems", typeof(IEnumerable<ActionItem>), typeof(BatchModifyWindow), new UIPropertyMetadata(null));
        public IEnumerable<ActionItem> ActionItems
        {
            get { return (IEnumerable<ActionItem>)GetValue(ActionItemsProperty); }
            private set { SetValue(ActionItemsProperty, value); }
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            ActionItem item;
            if (TryCreateActionItem(out item, true))
                viewModel.AddActionItem(item);
        }

        /// <summary>
        /// 尝试创建动作项。
        /// </summary>
        /// <param name="item">需创建<see cref="ActionItem"/>。</param>
        /// <param name="isReset">动作项需创建成功后是否将处理器的参数设置为“默认”值。</param>
        private bool TryCreateActionItem(out ActionItem item, bool isReset)
        {
            IProcessor selectedProcessor = viewModel.SelectedModel.GetSelectedProcessor();
            if (!selectedProcessor.HasError)
            {
                item = new ActionItem(viewModel.SelectedModel);
                if (isReset)
                    selectedProcessor.ResetArgument();
                return true;
            }
            else
            {
                item = null;
                if (isReset)
                    MessageBoxHelper.ShowMessage(selectedProcessor.Error);
                return false;
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            SaveEdit();
        }

        /// <summary>
        /// 保存正在编辑的动作项。
        /// </summary>
        /// <param name="isEndEdit">保存成功后是否结束编辑。</param>
        /// <returns></returns>
        private bool SaveEdit(bool isEndEdit = true)
        {
            ActionItem newitem;
            if (TryCreateActionItem(out newitem, true))
            {
                // A false result from SaveActionItem leads to an offer to add the new item
                // instead, so the edit is not lost.
                if (viewModel.SaveActionItem(_currentEditActionItem, newitem) == false)
                    if (MessageBoxHelper.ConfirmYesNo(WishLang.ConfirmIsAddActionItemMessage))
                        viewModel.AddActionItem(newitem);

                // EditItem_Executed passes false because it starts editing another item straight
                // away.
                if (isEndEdit)
                    EndEidt();

                return true;
            }
            return false;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Resetting the argument drops the unsaved values the editor showed for the item.
            EndEidt();
            viewModel.SelectedModel.GetSelectedProcessor().ResetArgument();
        }

        private void Execute_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel.ActionItems.Count > 0)
            {
                this.ActionItems = viewModel.ActionItems.OrderBy(i => i.Orderby);
                // Products form the outer loop, so an increasing SKU item sees the nth product on
                // its nth call and scales its step by n.
                foreach (var product in this.Products)
                    foreach (var item in this.ActionItems)
                        item.Process(product);

                this.proBLL.BatchUpdateProduct(this.Products);
                this.DialogResult = true;
            }
            else
            {
                MessageBoxHelper.ShowMessage(WishLang.NoActionItemsOrNoSelectProductMessage);
            }
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            viewModel.ActionItems.Clear();
        }

        private void DeleteItem_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var actionItem = e.Parameter as ActionItem;
            viewModel.DelateItem(actionItem);
            // The deleted item may still be the one in the editor, so the editor is closed when it
            // is.
            if (_currentEditActionItem == actionItem)
                EndEidt();
        }

        private void EndEidt()
        {
            _currentEditActionItem.IsEditing = false;
            _currentEditActionItem = null;
            this.Models.IsEnabled = this.Processors.IsEnabled = true;
            this.Add.Visibility = Visibility.Visible;
            this.Save.Visibility = this.Cancel.Visibility = Visibility.Collapsed;
        }

        ActionItem _currentEditActionItem;
        private void EditItem_Executed(object sender, ExecutedRoutedEventArgs e)
        {

            // Switching from one edited item to another: unsaved changes can be saved without
            // ending the edit. If that save fails, the switch is cancelled and the editor stays on
            // the current item.
            if (_currentEditActionItem != null)
            {
                if ((_currentEditActionItem.Argument as dynamic) != this.viewModel.SelectedModel.GetSelectedProcessor().GetArgument() && MessageBoxHelper.ConfirmYesNo(WishLang.ConfirmIsSaveActionItemMessage))
                {
                    if (!SaveEdit(false))
                        return;

                }
                _currentEditActionItem.IsEditing = false;
            }
            else
            {
                // Not editing yet: valid input not yet added would be overwritten by the item
                // being loaded, so the user is asked whether to add it first.
                ActionItem item;
                if (TryCreateActionItem(out item, false))
                {
                    if (MessageBoxHelper.ConfirmYesNo(WishLang.ConfirmIsAddActionItemMessage))
                    {
                        this.viewModel.AddActionItem(item);
                    }
                }
            }

            this._currentEditActionItem = e.Parameter as ActionItem;
            this.BeginEdit();




        }

        private void BeginEdit()
        {
            _currentEditActionItem.IsEditing = true;
            // Order matters: the model is switched first, so the index and argument are applied to
            // that model's processor.
            this.viewModel.SelectedModel = _currentEditActionItem.Model;
            this.viewModel.SelectedModel.SelectedProcessorIndex = _currentEditActionItem.SelectedProcessorIndex;
            this.viewModel.SelectedModel.GetSelectedProcessor().SetArgument(_currentEditActionItem.Argument as dynamic);
            this.Models.IsEnabled = this.Processors.IsEnabled = false;
            this.Add.Visibility = Visibility.Collapsed;
            this.Save.Visibility = this.Cancel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Inserts a placeholder token at the selection of the TextBox stored in the hyperlink's
        /// Tag; the two handlers below do the same with their own tokens.
        /// </summary>
        private void HyperlinkSku_Click(object sender, RoutedEventArgs e)
        {
            (((Hyperlink)sender).Tag as TextBox).SelectedText = "[产品主SKU]";
        }

        private void HyperlinkColor_Click(object sender, RoutedEventArgs e)
        {
            (((Hyperlink)sender).Tag as TextBox).SelectedText = "[颜色]";
        }

        private void HyperlinkSize_Click(object sender, RoutedEventArgs e)
        {
            (((Hyperlink)sender).Tag as TextBox).SelectedText = "[尺寸]";
        }
    }
}
