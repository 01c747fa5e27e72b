/*
 * Hosts an editable, ordered list of mobile description items (text and image entries) and keeps
 * it in step with the bindable Datas property in both directions. A private observable list drives
 * the UI; each change to it publishes a fresh array through Datas, and each outside assignment to
 * Datas reloads it, with one shared flag stopping the two paths from feeding each other. Items are
 * added, edited, reordered by buttons or drag and drop, and deleted through dialogs. They can also
 * be generated from the HTML Detail through a callback-based conversion. The simple/preview mode
 * choice is persisted under a fixed setting key.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.Views;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SelectImageType = JSON.GTA.ControlLibrary.SelectImageType;

namespace JSON.GTA.Ali.Controls
{
    // MobileDetailControl.xaml 的交互逻辑
    public partial class MobileDetailControl : UserControl
    {
        /// <summary>
        /// Working copy shown and edited by the control; Datas only ever receives array snapshots
        /// of it or hands items into it.
        /// </summary>
        private readonly ObservableCollection<MobileDetail> _datas;
        /// <summary>
        /// Set while either sync path is running, so a change made by one path is not echoed back
        /// by the other.
        /// </summary>
        private bool _isInteriorChanged;
        private const string _settingKey = "Ali.Product.MobileDetail";
        public MobileDetailControl()
        {
            _datas = new ObservableCollection<MobileDetail>();
            _datas.CollectionChanged += _datas_CollectionChanged;
            InitializeComponent();

            // The change callback runs only when the value actually changes, so the button label
            // and saved setting are touched here only when the stored value is "1".
            this.SetCurrentValue(IsPreviewModeProperty, AppUtility.ReadForSetting(_settingKey) == "1");
        }

        private void _datas_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Because of the guard, when OnDatasChanged refills the list, each Clear/Add does not
            // reassign Datas and the caller's list stays bound.
            if (!_isInteriorChanged)
            {
                _isInteriorChanged = true;
                // A new array differs from the old value, so this raises OnDatasChanged at once;
                // the flag makes it skip the reload that would clear the list being changed.
                this.SetCurrentValue(DatasProperty, _datas.ToArray());
                _isInteriorChanged = false;
            }
        }

        public static readonly DependencyProperty DatasProperty = DependencyProperty.Register("Datas", typeof(IList<MobileDetail>), typeof(MobileDetailControl), new PropertyMetadata(null, OnDatasChanged));



        /// <summary>
        /// Only the online-bank image source is delegated to subscribers; local and online
        /// selection are handled here.
        /// </summary>
        private EventHandler<SelectImageUriEventArgs> _selectOnlineBankImage;
        public event EventHandler<SelectImageUriEventArgs> SelectOnlineBankImage
        {
            add
            {
                _selectOnlineBankImage += value;
            }
            remove
            {
                _selectOnlineBankImage -= value;
            }
        }


        public IList<MobileDetail> Datas
        {
            get { return (IList<MobileDetail>)GetValue(DatasProperty); }
            set { SetValue(DatasProperty, value); }
        }

        private static void OnDatasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MobileDetailControl)d).OnDatasChanged(e.NewValue as IList<MobileDetail>, e.OldValue as IList<MobileDetail>);
        }
        /// <summary>
        /// Copies the incoming items into the working list rather than binding to the caller's
        /// list; a null value just empties it.
        /// </summary>
        private void OnDatasChanged(IList<MobileDetail> newValue, IList<MobileDetail> oldValue)
        {
            if (!_isInteriorChanged)
            {
                _isInteriorChanged = true;
                _datas.Clear();
                if (newValue != null)
                {
                    foreach (MobileDetail data in newValue)
                    {
                        _datas.Add(data);
                    }
                }
                _isInteriorChanged = false;
            }
        }


        public static readonly DependencyProperty DetailProperty = DependencyProperty.Register("Detail", typeof(string), typeof(MobileDetailControl), new PropertyMetadata(null));
        public string Detail
        {
            get { return (string)GetValue(DetailProperty); }
            set { SetValue(DetailProperty, value); }
        }

        public static readonly DependencyProperty ProductIDProperty = DependencyProperty.Register("ProductID", typeof(int), typeof(MobileDetailControl), new PropertyMetadata(0));
        public int ProductID
        {
            get { return (int)GetValue(ProductIDProperty); }
            set { SetValue(ProductIDProperty, value); }
        }

        public static readonly DependencyProperty IsPreviewModeProperty = DependencyProperty.Register("IsPreviewMode", typeof(bool), typeof(MobileDetailControl), new PropertyMetadata(false, OnIsPreviewModeChanged));
        public bool IsPreviewMode
        {
            get { return (bool)GetValue(IsPreviewModeProperty); }
            set { SetValue(IsPreviewModeProperty, value); }
        }

        private static void OnIsPreviewModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MobileDetailControl)d).OnIsPreviewModeChanged((bool)e.NewValue, (bool)e.OldValue);
        }
        private void OnIsPreviewModeChanged(bool newValue, bool oldValue)
        {
            // The button shows the name of the mode it will switch to, not the current one.
            switchMode.Content = newValue ? "简单模式" : "预览模式";

            // Saved as "1" or "0" to match the check in the constructor.
            AppUtility.SaveForSetting(_settingKey, newValue ? "1" : "0");

        }

        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(JSON.GTA.Entity.GtaFunctions.AliMobileDetailItemAddImage);
            EditImage();
        }

        private void AddText_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(JSON.GTA.Entity.GtaFunctions.AliMobileDetailItemAddText);
            EditText();
        }

        private void Preview_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(JSON.GTA.Entity.GtaFunctions.AliMobileDetailPreview);

            // Datas mirrors _datas after every change, so checking the working list is enough to
            // know the snapshot is non-empty.
            if (_datas.Count > 0)
            {
                new MobileDetailPreview(MobileDetail.ConvertTo(Datas.ToArray())) { Owner = Window.GetWindow(this) }.ShowDialog();
            }
            else
            {
                MessageBoxHelper.ShowMessage("没有手机端描述可预览！");
            }
        }



        /// <summary>
        /// Guards against starting a second conversion before CallbackMethod clears it; productID
        /// records which product the running conversion belongs to.
        /// </summary>
        bool isConvertTo = false;
        int productID;
        private void ConvertTo_Click(object sender, RoutedEventArgs e)
        {
            if (isConvertTo)
            {
                JSON.GTA.FunctionRecord.Current.Record(JSON.GTA.Entity.GtaFunctions.AliMobileDetailCovertToMobileDetail);
                MessageBoxHelper.ShowDialogMessage("正在自动生成中,请等待!");
                return;
            }
            if (!string.IsNullOrWhiteSpace(this.Detail))
            {
                MobileDetailConvert mobileDetailConvert = new MobileDetailConvert();
                if (mobileDetailConvert.ShowDialog() == true)
                {
                    isConvertTo = true;
                    productID = this.ProductID;
                    // Converts the current Detail HTML into image and text items, using the
                    // minimum image width and height chosen in the dialog, and hands the outcome
                    // to CallbackMethod.
                    ThreadProxy.Execute<string, DetailExtractType, int, int, bool, MobileDetail[]>(DetailHtmlAnalysis.GetMobileDetails, this.Detail, DetailExtractType.ImageAndText, mobileDetailConvert.imageFilter.MinWidth, mobileDetailConvert.imageFilter.MinHeight, false, CallbackMethod);

                }

            }
            else
            {
                MessageBoxHelper.ShowMessage("没有描述可以转换！");
            }
        }
        private void CallbackMethod(ThreadProxyCallbackResult obj)
        {
            // Cleared first, so a failed conversion still allows a new one.
            isConvertTo = false;
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
            }
            else
            {
                // If the result is not a MobileDetail array, items is null and assigning it
                // empties the list.
                MobileDetail[] items = obj.Result as MobileDetail[];

                // 使用延时验证，防止选择多个差异化，
                if (productID == this.ProductID)
                {
                    // Goes through OnDatasChanged with the flag clear, so the working list is
                    // replaced by the converted items.
                    this.SetCurrentValue(DatasProperty, items);
                }
            }
        }
        private void SwitchMode_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(JSON.GTA.Entity.GtaFunctions.AliMobileDetailSwitchMode);
            this.SetCurrentValue(IsPreviewModeProperty, !this.IsPreviewMode);
        }


        private void MoveToUpItem_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(JSON.GTA.Entity.GtaFunctions.AliMobileDetailMoveToUpItem);
            MobileDetail data = ((Button)sender).CommandParameter as MobileDetail;
            int index = this._datas.IndexOf(data);
            if (index > 0)
            {
                // Move raises CollectionChanged, which republishes Datas in the new order.
                this._datas.Move(index, index - 1);
            }
            else
            {
                MessageBoxHelper.ShowMessage("该项已经到最上面，无法再上移");
            }
        }

        private void MoveToDownItem_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(JSON.GTA.Entity.GtaFunctions.AliMobileDetailMoveToDownItem);
            MobileDetail data = ((Button)sender).CommandParameter as MobileDetail;
            int index = this._datas.IndexOf(data);
            // For the last item index equals Count - 1, so the message is shown instead of moving.
            if (index < this._datas.Count - 1)
            {
                this._datas.Move(index, index + 1);
            }
            else
            {
                MessageBoxHelper.ShowMessage("该项已经到最下面，无法再下移");
            }
        }

        private void EditItem_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(JSON.GTA.Entity.GtaFunctions.AliMobileDetailItemEditItem);
            Button btn = (Button)sender;
            MobileDetail data = btn.CommandParameter as MobileDetail;
            // Any type other than Text is treated as an image item.
            if (data.Type == MobileDetailType.Text)
            {
                EditText(data as MobileDetailForText);
            }
            else
            {
                EditImage(data as MobileDetailForImage);
            }
        }
        private void viewImage_SelectImage(object sender, SelectImageUriEventArgs e)
        {
            // With no subscriber the event args are left untouched.
            if (e.Type == SelectImageType.OnlineBank)
            {
                if (_selectOnlineBankImage != null)
                {
                    _selectOnlineBankImage(this, e);
                }
            }
            else
            {
                IEnumerable<Uri> uris;
                if (e.Type == SelectImageType.Local)
                {
                    // Cancel is true when the selection helper reports false; uris is passed on to
                    // Images either way.
                    e.Cancel = !SelectImageHelper.SelectLocalImages(out uris, true, true, true);
                }
                else
                {
                    e.Cancel = !SelectImageHelper.SelectOnlineImages(out uris, true);
                }

                e.Images = uris;
            }
        }
        /// <summary>
        /// With no item a new text entry is appended; with an item its Content is changed in place,
        /// which does not change the list itself and so does not reassign Datas.
        /// </summary>
        private void EditText(MobileDetailForText item = null)
        {
            string originalText = item == null ? null : item.Content;
            // originalText carries the current text into the dialog and the entered text back out.
            if (InputMobileText.ShowInputDialog("请输入将要插入的文本", true, ref originalText))
            {
                if (item != null)
                {
                    item.Content = originalText;
                }
                else
                {
                    MobileDetail data = new MobileDetailForText()
                    {
                        Content = originalText
                    };
                    _datas.Add(data);
                }
            }
        }
        private void EditImage(MobileDetailForImage mobileDetailForImage = null)
        {
            MobileDetailForImage mobileDetail = new MobileDetailForImage();
            // The dialog starts from the existing item, or from nothing when adding.
            MobileDetailImage viewImage = new MobileDetailImage(mobileDetailForImage, false);
            viewImage.SelectImage += viewImage_SelectImage;
            viewImage.Title = mobileDetailForImage != null ? "编辑手机端描述图片" : "添加手机端描述图片";
            if (viewImage.ShowDialog() == true)
            {
                // The dialog produces a new object, so an edit swaps the list entry instead of
                // changing the old one.
                mobileDetail = viewImage.GetValue();
                if (mobileDetailForImage != null)
                {
                    //编辑
                    int index = _datas.IndexOf(mobileDetailForImage);
                    // Replacing by index keeps the item's position and raises a Replace change
                    // that republishes Datas.
                    _datas[index] = mobileDetail;
                }
                else
                {
                    //添加
                    _datas.Add(mobileDetail);
                }
            }
        }

        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            JSON.GTA.FunctionRecord.Current.Record(JSON.GTA.Entity.GtaFunctions.AliMobileDetailItemDeleteItem);
            MobileDetail data = ((Button)sender).CommandParameter as MobileDetail;
            // The item's ToString text is what the user sees in the confirmation.
            if (MessageBoxHelper.Confirm(string.Format("确定移除“{0}”项？", data.ToString())))
            {
                _datas.Remove(data);
            }
        }

        private void ItemsControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only double clicks whose original source is a Border with a MobileDetail DataContext
            // open an editor.
            var border = e.OriginalSource as Border;
            if (border != null)
            {
                var data = border.DataContext as MobileDetail;
                if (data == null)
                {
                    return;
                }
                if (data.Type == MobileDetailType.Text)
                {
                    EditText(data as MobileDetailForText);
                }
                else
                {
                    EditImage(data as MobileDetailForImage);
                }
            }
        }

        private void grid_Drop(object sender, DragEventArgs e)
        {
            MobileDetail draggedData = null;
            if (e.Data.GetData(typeof(MobileDetailForImage)) != null)
            {
                draggedData = e.Data.GetData(typeof(MobileDetailForImage)) as MobileDetailForImage;
            }
            // If both types are present, the text item wins because it is checked second.
            if (e.Data.GetData(typeof(MobileDetailForText)) != null)
            {
                draggedData = e.Data.GetData(typeof(MobileDetailForText)) as MobileDetailForText;
            }

            // The drop target is the item bound to the Grid that received the drop.
            var targetData = ((Grid)(sender)).DataContext as MobileDetail;
            if (draggedData != null && null != targetData)
                Drop(draggedData, targetData);

        }
        /// <summary>
        /// Moves the dragged item to the target's position. Example with [A,B,C]: dropping A on C
        /// takes index 2, removes A to get [B,C], inserts at 2 giving [B,C,A]; dropping C on A
        /// takes index 0 and gives [C,A,B].
        /// </summary>
        public void Drop(MobileDetail dragData, MobileDetail targetData)
        {
            if (!dragData.Equals(targetData))
            {
                // The index is read before removal, which is what places a downward drag after the
                // target and an upward drag before it.
                var targetIndex = this.GetDataItemIndex(targetData);
                //拖动的对象的目标序号改变
                if (targetIndex >= 0 && _datas.RemoveForThread(dragData))
                {
                    _datas.InsertForThread(targetIndex, dragData);
                }
            }
        }
        private int GetDataItemIndex(MobileDetail item)
        {
            return _datas.IndexOfForThread(item);
        }
        private void grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                var obj = (Grid)sender;
                if (obj.Tag != null)
                    DragDrop.DoDragDrop(obj, obj.Tag, DragDropEffects.Move);
            }
        }
    }
}
