/*
 * Event data carrying one selected object, set once through the constructor and read-only
 * afterwards.
 */
using System;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 选中项事件参数
    /// </summary>
    public class SelectedItemEventArgs : EventArgs
    {
        public object SelectedItem { get; private set; }

        public SelectedItemEventArgs(object selectedItem)
        {
            this.SelectedItem = selectedItem;
        }
    }
}
