/*
 * Draws a faded copy of a dragged element at the mouse cursor, as an adorner on that element. The
 * constructor stores the element and the grab offset. OnRender reads the cursor's screen position
 * through the Win32 GetCursorPos call and shifts it by the offset. It converts the result to this
 * adorner's coordinates, then paints a white backing rectangle and a VisualBrush of the element at
 * 0.6 opacity.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 这个显示在桌面层的画图装饰体，和DragDropHelper配合实现“控件脱离父控件拖放到容器窗口之外”的功能
    /// 默认DragSourceAdorner为被拖动的元素的一个正方形图象，可以直接使用这个类，实现一个拖动样式类似windows拖放文件的效果
    /// </summary>
    public class DragDropAdorner : Adorner
    {
        FrameworkElement _draggedElement = null;

        /// <summary>
        /// 构造加在桌面层装饰体
        /// </summary>
        /// <param name="draggedElement">拖动的对应虚图象</param>
        /// <param name="draggedElementOffset">拖动元素相对于拖动处原的偏移</param>
        public DragDropAdorner(UIElement draggedElement, Point draggedElementOffset)
            :base(draggedElement)
        {
            // Hit tests pass through the image under the cursor, so the elements beneath it still
            // get mouse input during the drag.
            this.IsHitTestVisible = false;
            // If the element is not a FrameworkElement the field stays null and OnRender draws
            // nothing.
            _draggedElement = draggedElement as FrameworkElement;
            this.DraggedElementOffset = draggedElementOffset;
        }

       

        /// <summary>
        /// Subtracted from the cursor position so the grab point stays under the cursor: cursor at
        /// (500,300) with offset (20,10) puts the image's corner at screen (480,290).
        /// </summary>
        public Point DraggedElementOffset { get; private set; }


        /// <summary>
        /// 绘制
        /// </summary>
        /// <param name="drawingContext"></param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            if (_draggedElement != null)
            {
                //调用win32 API GetCursorPos获得鼠标位置
                Win32.POINT ptblWin32 = new Win32.POINT();
                // If the cursor position cannot be read, nothing is drawn on this pass.
                if (Win32.GetCursorPos(ref ptblWin32))
                {

                    //获取鼠标坐标
                    var screenPoint = this.PointFromScreen(new Point(ptblWin32.X - this.DraggedElementOffset.X, ptblWin32.Y + -this.DraggedElementOffset.Y));

                    // Size excludes the margins: ActualWidth 120 with left and right margins of 10
                    // gives a width of 100.
                    Rect rect = new Rect(screenPoint.X,
                                         screenPoint.Y,
                                         (_draggedElement.ActualWidth - _draggedElement.Margin.Left - _draggedElement.Margin.Right),
                                         (_draggedElement.ActualHeight - _draggedElement.Margin.Top - _draggedElement.Margin.Bottom));

                    //PushOpacity作用是重置之后绘图的透明度，和后面的Pop成对使用
                    //传入0.6则第影响到DrawRectangle参数中的Brush的Opacity为0.6，同时如果又有一句DrawRectangle参数中的BackBrush的Opacity=0.1
                    //则最终Opacity为0.06
                    drawingContext.PushOpacity(0.6);

                    //先画一个白色背板，再画被拖动控件的虚图像
                    drawingContext.DrawRectangle(Brushes.White, new Pen(Brushes.Transparent, 0.0), rect);
                    //绘制被拖动控件的虚图像
                    drawingContext.DrawRectangle(new VisualBrush(_draggedElement) { Stretch = System.Windows.Media.Stretch.None }, new Pen(Brushes.Transparent, 0), rect);

                    // Ends the opacity pushed above; every Push needs its matching Pop.
                    drawingContext.Pop();
                }
            }
        }

    }
}
