using System;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// ThreadProxy 异步执行的结果：Result 为方法的返回值，Error 为方法抛出的异常，Tag 为调用时传入的用户状态
    /// </summary>
    public class ThreadProxyCallbackResult
    {
        public ThreadProxyCallbackResult(object tag, object result)
        {
            Tag = tag;
            Result = result;
        }

        public ThreadProxyCallbackResult(object tag, Exception error)
        {
            Tag = tag;
            Error = error;
        }

        /// <summary>
        /// 同一结果的另一视图（ThreadProxyCallbackResult&lt;T&gt;）
        /// </summary>
        protected ThreadProxyCallbackResult(ThreadProxyCallbackResult other)
        {
            Tag = other.Tag;
            Result = other.Result;
            Error = other.Error;
        }

        /// <summary>
        /// 方法的返回值（无返回值或出错时为 null）
        /// </summary>
        public object Result { get; private set; }

        /// <summary>
        /// 方法抛出的异常
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// 是否出错
        /// </summary>
        public bool HasError
        {
            get { return Error != null; }
        }

        /// <summary>
        /// 调用时传入的用户状态
        /// </summary>
        public object Tag { get; private set; }

        /// <summary>
        /// 同 Result（AsyncExecuted 的回调用此名）
        /// </summary>
        public object Value
        {
            get { return Result; }
        }

        /// <summary>
        /// 同 Error
        /// </summary>
        public Exception Exception
        {
            get { return Error; }
        }

        /// <summary>
        /// 同 HasError
        /// </summary>
        public bool HasException
        {
            get { return HasError; }
        }
    }

    /// <summary>
    /// 有类型的结果：Result 为方法的返回值（T），用于 ThreadProxy.Execute(Func&lt;T&gt;, Action&lt;ThreadProxyCallbackResult&lt;T&gt;&gt;)
    /// </summary>
    public class ThreadProxyCallbackResult<T> : ThreadProxyCallbackResult
    {
        public ThreadProxyCallbackResult(ThreadProxyCallbackResult result)
            : base(result)
        {
        }

        public new T Result
        {
            get { return base.Result == null ? default(T) : (T)base.Result; }
        }
    }
}
