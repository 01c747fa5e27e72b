/*
 * A templated WPF control that shows an image from UriSource and opens a popup while the pointer
 * rests on it. The popup is positioned by PopupControl's shared placement method. Mouse enter and
 * leave each schedule a check after DelayMilliseconds on a pool thread, and the check runs back on
 * the dispatcher. It opens or closes only if the pointer is still over, or still away from, the
 * control. Commands added to the Buttons content collection keep HasButton in step with their
 * count. A Note that is a DependencyObject sets IsCustomNote, so the template can tell element
 * notes from plain values.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;

namespace JSON.GTA.Controls
{
    [DefaultProperty("Buttons")]
    [ContentProperty("Buttons")]
    [TemplatePart(Name = PART_Popup, Type = typeof(Popup))]
    public class ImageControl : Control
    {
        private const string PART_Popup = "PART_Popup";
        /// <summary>
        /// Held so its placement callback can be detached when a new template is applied.
        /// </summary>
        private Popup _partPopup = null;

        /// <summary>
        /// Preferred side for the popup, Top by default; the other sides act as fallbacks in the
        /// order GetCustomPopupPlacement returns.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register("Placement", typeof(PlacementMode), typeof(ImageControl), new PropertyMetadata(PlacementMode.Top));

        /// <summary>
        /// Hover delay before opening or closing, 500 ms by default.
        /// </summary>
        public static readonly DependencyProperty DelayMillisecondsProperty =
            DependencyProperty.Register("DelayMilliseconds", typeof(int), typeof(ImageControl), new PropertyMetadata(500));

        public static readonly DependencyProperty UriSourceProperty =
            DependencyProperty.Register("UriSource", typeof(string), typeof(ImageControl), new PropertyMetadata(null));
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(ImageControl), new PropertyMetadata(new CornerRadius(2)));

        /// <summary>
        /// The CLR wrapper has no setter, so code here changes it only through SetCurrentValue.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(ImageControl), new PropertyMetadata(false));

        static ImageControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageControl), new FrameworkPropertyMetadata(typeof(ImageControl)));
        }

        public override void OnApplyTemplate()
        {
            // Unhooks the old popup first, so a replaced template doesn't keep a callback into
            // this control.
            if (_partPopup != null)
                this._partPopup.CustomPopupPlacementCallback = null;
            base.OnApplyTemplate();
            _partPopup = this.GetTemplateChild(PART_Popup) as Popup;
            if (_partPopup != null)
            {
                // Custom mode makes WPF ask the callback for candidate positions. The lambda reads
                // Placement on each call, so a later change to Placement applies the next time the
                // popup is positioned.
                this._partPopup.Placement = PlacementMode.Custom;
                this._partPopup.CustomPopupPlacementCallback = new CustomPopupPlacementCallback((popupSize, targetSize, offset) =>
                {
                    return PopupControl.GetCustomPopupPlacement(Placement, popupSize, targetSize);
                });
            }
        }

        public PlacementMode Placement
        {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            // The IsMouseOver test after the delay drops the open if the pointer left before the
            // delay ended.
            this.DelayExecute(() =>
            {
                if (this.IsMouseOver)
                    this.SetCurrentValue(ImageControl.IsOpenProperty, true);
            }, DelayMilliseconds);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            // Closing waits the same delay, so moving briefly off and back on keeps the popup
            // open.
            this.DelayExecute(() =>
            {
                if (!this.IsMouseOver)
                    this.SetCurrentValue(ImageControl.IsOpenProperty, false);
            }, DelayMilliseconds);
        }

        /// <summary>
        /// Sleeps on a thread-pool task so the UI thread isn't blocked, then queues method on this
        /// control's dispatcher, the thread allowed to set its properties. Nothing cancels earlier
        /// calls, so quick enter/leave pairs each queue their own check, and IsMouseOver at run
        /// time decides the result.
        /// </summary>
        private void DelayExecute(Action method, int delayMilliseconds)
        {
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(delayMilliseconds);
                this.Dispatcher.BeginInvoke(method);
            });
        }

        public int DelayMilliseconds
        {
            get { return (int)GetValue(DelayMillisecondsProperty); }
            set { SetValue(DelayMillisecondsProperty, value); }
        }

        [Bindable(true)]
        [Category("Content")]
        public string UriSource
        {
            get { return (string)GetValue(UriSourceProperty); }
            set { SetValue(UriSourceProperty, value); }
        }

        [Bindable(true)]
        [Category("Content")]
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)this.GetValue(IsOpenProperty); }
        }

        /// <summary>
        /// Created lazily on first read, together with its change subscription, so HasButton
        /// follows every change to this collection.
        /// </summary>
        private ObservableCollection<ExecuteCommand> _buttons;

        [Category("Content")]
        [Bindable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ObservableCollection<ExecuteCommand> Buttons
        {
            get
            {
                if (this._buttons == null)
                {
                    this._buttons = new ObservableCollection<ExecuteCommand>();
                    this._buttons.CollectionChanged += Buttons_CollectionChanged;
                }
                return this._buttons;
            }
        }
        void Buttons_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // SetCurrentValue updates the value without replacing a binding on HasButton; adding
            // the first command sets it true, and clearing sets it false.
            this.SetCurrentValue(ImageControl.HasButtonProperty, this._buttons.Count > 0);
        }

        public static readonly DependencyProperty HasButtonProperty =
           DependencyProperty.Register("HasButton", typeof(bool), typeof(ImageControl), new PropertyMetadata(false));
        public bool HasButton
        {
            get { return (bool)GetValue(HasButtonProperty); }
            set { SetValue(HasButtonProperty, value); }
        }


        /// <summary>
        /// Each change to Note goes through OnNoteChanged to refresh IsCustomNote.
        /// </summary>
        public static readonly DependencyProperty NoteProperty =
            DependencyProperty.Register("Note", typeof(object), typeof(ImageControl), new PropertyMetadata(null, OnNoteChanged));

        [Bindable(true)]
        [Category("Content")]
        public object Note
        {
            get { return GetValue(NoteProperty); }
            set { SetValue(NoteProperty, value); }
        }

        private static void OnNoteChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ImageControl)d).OnNoteChanged(e.NewValue, e.OldValue);
        }

        private void OnNoteChanged(object newValue, object oldValue)
        {
            // A DependencyObject such as an element counts as custom content; a string, another
            // plain value or null gives false.
            this.SetCurrentValue(IsCustomNoteProperty, newValue is DependencyObject);
        }

        public static readonly DependencyProperty IsCustomNoteProperty =
            DependencyProperty.Register("IsCustomNote", typeof(bool), typeof(ImageControl), new PropertyMetadata(false));

        public bool IsCustomNote
        {
            get { return (bool)this.GetValue(IsCustomNoteProperty); }
        }

        /// <summary>
        /// 提示
        /// </summary>
        public static readonly DependencyProperty NoteTemplateProperty =
            DependencyProperty.Register("NoteTemplate", typeof(DataTemplate), typeof(ImageControl), new PropertyMetadata(null));

        public DataTemplate NoteTemplate
        {
            get { return (DataTemplate)GetValue(NoteTemplateProperty); }
            set { SetValue(NoteTemplateProperty, value); }
        }


        /// <summary>
        /// Size of the enlarged image in the popup, 260 by 260 by default.
        /// </summary>
        public static readonly DependencyProperty PopupImageHeightProperty =
           DependencyProperty.Register("PopupImageHeight", typeof(int), typeof(ImageControl), new PropertyMetadata(260));

        public static readonly DependencyProperty PopupImageWidthProperty =
            DependencyProperty.Register("PopupImageWidth", typeof(int), typeof(ImageControl), new PropertyMetadata(260));

        /// <summary>
        /// 弹出的图片高度
        /// </summary>
        public int PopupImageHeight
        {
            get { return (int)this.GetValue(PopupImageHeightProperty); }
            set { this.SetValue(PopupImageHeightProperty, value); }
        }

        /// <summary>
        /// 弹出的图片宽度
        /// </summary>
        public int PopupImageWidth
        {
            get { return (int)this.GetValue(PopupImageWidthProperty); }
            set { this.SetValue(PopupImageWidthProperty, value); }
        }
    }
}
