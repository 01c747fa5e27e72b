using System;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 自定义验证数据事件
    /// </summary>
    public class VerifyEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Result starts true, so input is accepted unless a handler sets it to false, ideally
        /// along with ErrorMessage.
        /// </summary>
        public VerifyEventArgs(T value)
        {
            this.Value = value;
            this.Result = true;
        }

        /// <summary>
        /// 用户填写的数据内容
        /// </summary>
        public T Value { get; private set; }
        /// <summary>
        /// 输入是否正确，默认true
        /// </summary>
        public bool Result { get; set; }
        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
