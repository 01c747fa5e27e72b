/*
 * Two EventArgs bases carry a show-or-hide flag for a progress bar and a progress text
 * respectively.
 */
using System;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 是否显示进度条（各模块的 IsShowProgressBarEventArgs 由此派生）
    /// </summary>
    public class IsShowProgressBarEventArgsBase : EventArgs
    {
        public IsShowProgressBarEventArgsBase(bool isShow)
        {
            IsShow = isShow;
        }

        /// <summary>
        /// The private setter leaves the constructor as the only writer, so a raised event's flag
        /// cannot change while handlers read it.
        /// </summary>
        public bool IsShow { get; private set; }
    }

    /// <summary>
    /// 后台工作时显示的进度文字（各模块的 ProgressMessageEventArgs 由此派生）
    /// </summary>
    public class ProgressMessageEventArgsBase : EventArgs
    {
        public ProgressMessageEventArgsBase(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
