/*
 * Most overloads go through Run, which starts one new background thread per call. That thread
 * calls the delegate through DynamicInvoke with the packed arguments, wraps the return value or
 * exception with userState in a ThreadProxyCallbackResult, and hands it to Callback. Start
 * captures the calling thread's SynchronizationContext, which lets the callback run back on a UI
 * thread. Delegate exceptions reach only the callback, or are dropped when there is none. The
 * periodic overload loops on its own thread, and RunWithTime blocks the caller instead.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;

namespace JSON.GTA.Utilities
{
    /// <summary>
    /// 在后台线程执行方法，完成后把结果（返回值或异常）交给回调。
    /// 回调在调用 Execute 的线程的同步上下文（界面线程）上执行；没有同步上下文时在后台线程上执行。
    /// </summary>
    public static class ThreadProxy
    {
        /// <summary>
        /// With no callback, the outcome is discarded, including any exception.
        /// </summary>
        public static void Execute(Action method)
        {
            Start(method, new object[0], null, null);
        }

        public static void Execute(Action method, Action<ThreadProxyCallbackResult> callback, object userState = null)
        {
            Start(method, new object[0], callback, userState);
        }

        /// <summary>
        /// Returns true once the method has been started on its background thread (017 SendMessage2 keeps it).
        /// </summary>
        public static bool? Execute<TResult>(Func<TResult> method, Action<ThreadProxyCallbackResult> callback = null, object userState = null)
        {
            // Returns true as soon as the thread is started, whatever the method later returns or
            // throws.
            Start(method, new object[0], callback, userState);
            return true;
        }

        public static void Execute<TResult>(Func<TResult> method, Action<ThreadProxyCallbackResult<TResult>> callback, object userState = null)
        {
            // Adapts the typed callback: when it runs, the untyped result is first wrapped in a
            // ThreadProxyCallbackResult<TResult>.
            Start(method, new object[0], callback == null ? null : new Action<ThreadProxyCallbackResult>(result => callback(new ThreadProxyCallbackResult<TResult>(result))), userState);
        }

        /// <summary>
        /// The arguments are packed into an object array in order for DynamicInvoke, so value types
        /// are boxed, and the count and types must match the delegate's parameters.
        /// </summary>
        public static void Execute<T1>(Action<T1> method, T1 arg1, Action<ThreadProxyCallbackResult> callback = null, object userState = null)
        {
            Start(method, new object[] { arg1 }, callback, userState);
        }

        public static void Execute<T1, TResult>(Func<T1, TResult> method, T1 arg1, Action<ThreadProxyCallbackResult> callback = null, object userState = null)
        {
            Start(method, new object[] { arg1 }, callback, userState);
        }

        public static void Execute<T1, T2>(Action<T1, T2> method, T1 arg1, T2 arg2, Action<ThreadProxyCallbackResult> callback = null, object userState = null)
        {
            Start(method, new object[] { arg1, arg2 }, callback, userState);
        }

        public static void Execute<T1, T2, TResult>(Func<T1, T2, TResult> method, T1 arg1, T2 arg2, Action<ThreadProxyCallbackResult> callback = null, object userState = null)
        {
            Start(method, new object[] { arg1, arg2 }, callback, userState);
        }

        public static void Execute<T1, T2, T3>(Action<T1, T2, T3> method, T1 arg1, T2 arg2, T3 arg3, Action<ThreadProxyCallbackResult> callback = null, object userState = null)
        {
            Start(method, new object[] { arg1, arg2, arg3 }, callback, userState);
        }

        public static void Execute<T1, T2, T3, TResult>(Func<T1, T2, T3, TResult> method, T1 arg1, T2 arg2, T3 arg3, Action<ThreadProxyCallbackResult> callback = null, object userState = null)
        {
            Start(method, new object[] { arg1, arg2, arg3 }, callback, userState);
        }

        public static void Execute<T1, T2, T3, T4>(Action<T1, T2, T3, T4> method, T1 arg1, T2 arg2, T3 arg3, T4 arg4, Action<ThreadProxyCallbackResult> callback = null, object userState = null)
        {
            Start(method, new object[] { arg1, arg2, arg3, arg4 }, callback, userState);
        }

        public static void Execute<T1, T2, T3, T4, TResult>(Func<T1, T2, T3, T4, TResult> method, T1 arg1, T2 arg2, T3 arg3, T4 arg4, Action<ThreadProxyCallbackResult> callback = null, object userState = null)
        {
            Start(method, new object[] { arg1, arg2, arg3, arg4 }, callback, userState);
        }

        public static void Execute<T1, T2, T3, T4, T5>(Action<T1, T2, T3, T4, T5> method, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, Action<ThreadProxyCallbackResult> callback = null, object userState = null)
        {
            Start(method, new object[] { arg1, arg2, arg3, arg4, arg5 }, callback, userState);
        }

        public static void Execute<T1, T2, T3, T4, T5, TResult>(Func<T1, T2, T3, T4, T5, TResult> method, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, Action<ThreadProxyCallbackResult> callback = null, object userState = null)
        {
            Start(method, new object[] { arg1, arg2, arg3, arg4, arg5 }, callback, userState);
        }

        public static void Execute<T1, T2, T3, T4, T5, T6>(Action<T1, T2, T3, T4, T5, T6> method, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, Action<ThreadProxyCallbackResult> callback = null, object userState = null)
        {
            Start(method, new object[] { arg1, arg2, arg3, arg4, arg5, arg6 }, callback, userState);
        }

        public static void Execute<T1, T2, T3, T4, T5, T6, TResult>(Func<T1, T2, T3, T4, T5, T6, TResult> method, T1 arg1, T2 arg2, T3 arg3, T4 arg4, T5 arg5, T6 arg6, Action<ThreadProxyCallbackResult> callback = null, object userState = null)
        {
            Start(method, new object[] { arg1, arg2, arg3, arg4, arg5, arg6 }, callback, userState);
        }
        /// <summary>
        /// 延迟 delay 毫秒后在后台线程执行 method；period 大于 0 时每隔 period 毫秒再执行一次，直到出错。
        /// 回调在 owner 的 Dispatcher 上执行（invokeOnOwner 为真且 owner 为界面对象时），否则同 Execute
        /// </summary>
        public static void Execute<TResult>(Func<TResult> method, Action<ThreadProxyCallbackResult> callback, bool isBackground, int delay, int period, object userState, bool invokeOnOwner, object owner)
        {
            var dispatcherObject = owner as DispatcherObject;
            // The owner's Dispatcher is used only when invokeOnOwner is true and owner is a
            // DispatcherObject. Otherwise the calling thread's context is used, and if that is
            // null the callback runs on the worker thread.
            SynchronizationContext context = invokeOnOwner && dispatcherObject != null
                ? new DispatcherSynchronizationContext(dispatcherObject.Dispatcher)
                : SynchronizationContext.Current;
            var thread = new Thread(() =>
            {
                if (delay > 0)
                    Thread.Sleep(delay);
                ThreadProxyCallbackResult result;
                do
                {
                    result = Invoke(method, new object[0], userState);
                    // With a context, Post does not wait, so the next run can start before the
                    // previous callback has executed.
                    Callback(context, callback, result);
                    // The sleep also happens after a failing run, before the loop exits. Example:
                    // delay 1000 and period 5000 run the method at about 1 s, then every 5 s plus
                    // its own running time, until a run throws.
                    if (period > 0)
                        Thread.Sleep(period);
                }
                while (period > 0 && !result.HasError);
            });
            // A foreground thread (isBackground false) keeps the process alive while the loop
            // continues.
            thread.IsBackground = isBackground;
            thread.Start();
        }

        /// <summary>
        /// 在后台线程执行 method（参数为 args），完成后在调用时的同步上下文上执行 callback
        /// </summary>
        public static void Execute(Delegate method, Action<ThreadProxyCallbackResult> callback, object userState, params object[] args)
        {
            Start(method, args, callback, userState);
        }

        /// <summary>
        /// 在后台线程执行 method（参数为 args），不需要结果
        /// </summary>
        public static void AsyncExecuted(Delegate method, params object[] args)
        {
            Start(method, args, null, null);
        }

        /// <summary>
        /// 在后台线程执行 method（参数为 args），完成后在 context 上执行 callback
        /// </summary>
        public static void AsyncExecuted(Delegate method, SynchronizationContext context, AsyncExecMethodCallback callback, params object[] args)
        {
            // Unlike Start, this uses the given context; a null context runs callback on the
            // worker thread, and userState is always null.
            Run(method, args, context, callback == null ? null : new Action<ThreadProxyCallbackResult>(callback), null);
        }

        /// <summary>
        /// 执行 method，最多执行 tryTimes 次（出错时重试，最后一次的错误抛出）；
        /// 每次超过 timeoutSeconds 秒没有完成则抛出 ResiableException，调用方可忽略该检查继续执行
        /// </summary>
        public static TResult RunWithTime<TResult>(int tryTimes, Func<TResult> method, int timeoutSeconds)
        {
            for (int i = 1; ; i++)
            {
                // Each attempt runs method in a new thread-pool task.
                var task = System.Threading.Tasks.Task.Run(method);
                try
                {
                    // After a timeout the task is not cancelled and keeps running.
                    // ResiableException is not an AggregateException, so a timeout leaves the loop
                    // at once with no further attempt.
                    if (!task.Wait(TimeSpan.FromSeconds(timeoutSeconds)))
                        throw new ResiableException(string.Format("执行超过{0}秒未完成", timeoutSeconds));
                    return task.Result;
                }
                catch (AggregateException ex)
                {
                    if (i >= tryTimes)
                        throw ex.InnerException;
                }
            }
        }

        private static void Start(Delegate method, object[] args, Action<ThreadProxyCallbackResult> callback, object userState)
        {
            // Captured on the calling thread. On a thread with no SynchronizationContext, such as
            // a thread-pool thread, it is null and the callback runs on the worker thread.
            Run(method, args, SynchronizationContext.Current, callback, userState);
        }

        private static void Run(Delegate method, object[] args, SynchronizationContext context, Action<ThreadProxyCallbackResult> callback, object userState)
        {
            var thread = new Thread(() => Callback(context, callback, Invoke(method, args, userState)));
            thread.IsBackground = true;
            thread.Start();
        }

        private static ThreadProxyCallbackResult Invoke(Delegate method, object[] args, object userState)
        {
            try
            {
                // A wrong argument count or type makes DynamicInvoke throw
                // TargetParameterCountException or ArgumentException, which the last handler turns
                // into an error result.
                return new ThreadProxyCallbackResult(userState, method.DynamicInvoke(args));
            }
            catch (TargetInvocationException ex)
            {
                return new ThreadProxyCallbackResult(userState, ex.InnerException);
            }
            catch (Exception ex)
            {
                return new ThreadProxyCallbackResult(userState, ex);
            }
        }

        private static void Callback(SynchronizationContext context, Action<ThreadProxyCallbackResult> callback, ThreadProxyCallbackResult result)
        {
            if (callback == null)
                return;
            // Without a context, the callback runs synchronously on the worker thread. With one,
            // Post queues it asynchronously, on the UI message loop for WinForms or WPF contexts.
            if (context == null)
                callback(result);
            else
                context.Post(state => callback(result), null);
        }
    }

    /// <summary>
    /// 可忽略的异常：出现时调用方可以跳过这一步继续执行（如 ThreadProxy.RunWithTime 超时）
    /// </summary>
    public class ResiableException : Exception
    {
        public ResiableException(string message)
            : base(message)
        { }
    }
}
