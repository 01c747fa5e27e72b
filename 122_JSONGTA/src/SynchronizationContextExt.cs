/*
 * Runs a function through a SynchronizationContext and returns its value to the caller.
 */
using System;
using System.Threading;

namespace JSON.GTA
{
    /// <summary>
    /// 在同步上下文（界面线程）上执行并取回结果
    /// </summary>
    public static class SynchronizationContextExt
    {
        public static TResult Send<T, TResult>(this SynchronizationContext context, Func<T, TResult> func, T arg)
        {
            TResult result = default(TResult);
            // Send blocks until the callback has run, so result is assigned before the return.
            context.Send(state => result = func(arg), null);
            return result;
        }
    }
}
