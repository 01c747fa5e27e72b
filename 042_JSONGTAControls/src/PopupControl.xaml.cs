/*
 * A HeaderedContentControl that opens its template popup after the pointer has rested on it for
 * DelayMilliseconds, and closes it after the pointer has been away as long. Placement picks the
 * preferred side. GetCustomPopupPlacement turns that side into an ordered list of four candidate
 * positions, which WPF tries in turn. ImageControl reuses the same method for its own popup.
 * Delayed open and close work as in ImageControl: a pool thread waits, then the dispatcher applies
 * the result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace JSON.GTA.Controls
{
    [TemplatePart(Name = PART_Popup, Type = typeof(Popup))]
    public class PopupControl : HeaderedContentControl
    {
        private const string PART_Popup = "PART_Popup";
        private Popup _popup = null;

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(PopupControl), new PropertyMetadata(false));

        /// <summary>
        /// Defaults here differ from ImageControl: 200 ms delay and Bottom as the preferred side.
        /// </summary>
        public static readonly DependencyProperty DelayMillisecondsProperty =
            DependencyProperty.Register("DelayMilliseconds", typeof(int), typeof(PopupControl), new PropertyMetadata(200));

        public static readonly DependencyProperty PlacementProperty =
            DependencyProperty.Register("Placement", typeof(PlacementMode), typeof(PopupControl), new PropertyMetadata(PlacementMode.Bottom));

        static PopupControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupControl), new FrameworkPropertyMetadata(typeof(PopupControl)));
        }

        public override void OnApplyTemplate()
        {
            // Detaches the callback from any previous popup before the template is replaced.
            if (this._popup != null)
                this._popup.CustomPopupPlacementCallback = null;
            base.OnApplyTemplate();
            _popup = this.GetTemplateChild(PART_Popup) as Popup;
            if (_popup != null)
            {
                this._popup.Placement = PlacementMode.Custom;
                this._popup.CustomPopupPlacementCallback = new CustomPopupPlacementCallback((popupSize, targetSize, offset) =>
                {
                    return GetCustomPopupPlacement(Placement, popupSize, targetSize);
                });
            }
        }

        /// <summary>
        /// Offsets are relative to the target's top-left corner. Top and bottom center the popup
        /// horizontally: a 200-wide popup over an 80-wide target gives x = -(200-80)/2 = -60. Top
        /// leaves a 15-unit gap above and bottom a 5-unit gap below. Right sits 5 units past the
        /// target and left 15 units before it, both centered vertically.
        /// </summary>
        public static CustomPopupPlacement[] GetCustomPopupPlacement(PlacementMode placement, Size popupSize, Size targetSize)
        {
            //向上弹出距符，定位在绑定目标中间
            var topPlacement = new CustomPopupPlacement(new Point(-(popupSize.Width - targetSize.Width) / 2, -(popupSize.Height + 15)), PopupPrimaryAxis.None);
            //向下弹出，距符，定位在绑定目标中间
            var bottomPlacement = new CustomPopupPlacement(new Point(-(popupSize.Width - targetSize.Width) / 2, (targetSize.Height + 5)), PopupPrimaryAxis.None);
            //向右弹出，距符，定位在绑定目标的右边
            var rightPlacement = new CustomPopupPlacement(new Point(targetSize.Width + 5, (targetSize.Height - popupSize.Height) / 2), PopupPrimaryAxis.None);
            //向左弹出，距符，定位在绑定目标的左边
            var leftPlacement = new CustomPopupPlacement(new Point(-popupSize.Width - 15, (targetSize.Height - popupSize.Height) / 2), PopupPrimaryAxis.None);

            // Array order is the order WPF tries positions, moving on when one would not fit on
            // screen. The chosen side comes first and its opposite second. Top, and any mode not
            // listed such as Mouse or Center, falls to the default order.
            switch (placement)
            {
                case PlacementMode.Bottom:
                    return new CustomPopupPlacement[] { bottomPlacement, topPlacement, rightPlacement, leftPlacement };
                case PlacementMode.Right:
                    return new CustomPopupPlacement[] { rightPlacement, leftPlacement, topPlacement, bottomPlacement };
                case PlacementMode.Left:
                    return new CustomPopupPlacement[] { leftPlacement, rightPlacement, topPlacement, bottomPlacement };
                default:
                    return new CustomPopupPlacement[] { topPlacement, bottomPlacement, rightPlacement, leftPlacement };
            }
        }

        public bool IsOpen
        {
            get { return (bool)this.GetValue(IsOpenProperty); }
            set { this.SetValue(IsOpenProperty, value); }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.DelayExecute(() =>
            {
                // Unlike the leave handler, this assigns IsMouseOver directly: after the delay the
                // popup is open if the pointer is still over and closed otherwise.
                this.SetCurrentValue(PopupControl.IsOpenProperty, this.IsMouseOver);
            }, this.DelayMilliseconds);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.DelayExecute(() =>
            {
                // Only closes; if the pointer came back during the delay, the open state is left
                // as it is.
                if (!this.IsMouseOver)
                    this.SetCurrentValue(PopupControl.IsOpenProperty, false);
            }, DelayMilliseconds);
        }

        /// <summary>
        /// Each call starts its own task with no cancellation, so the last queued check to run
        /// decides IsOpen.
        /// </summary>
        private void DelayExecute(Action method, int milliseconds)
        {
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(milliseconds);
                this.Dispatcher.BeginInvoke(method);
            });
        }

        public int DelayMilliseconds
        {
            get { return (int)GetValue(DelayMillisecondsProperty); }
            set { SetValue(DelayMillisecondsProperty, value); }
        }

        public PlacementMode Placement
        {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }
    }
}
