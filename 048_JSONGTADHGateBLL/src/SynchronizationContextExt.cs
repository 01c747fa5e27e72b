/*
 * Runs a delegate synchronously on a given SynchronizationContext and returns its result. Each
 * typed overload wraps its call in a parameterless action for the private Send.
 */
using System;
using System.Threading;

namespace JSON.GTA.DHGate.BLL
{
    /// <summary>
    /// 在指定的同步上下文（界面线程）上同步执行委托；没有上下文或已在其上时直接执行
    /// </summary>
    internal static class SynchronizationContextExt
    {
        public static TResult Send<T, TResult>(SynchronizationContext context, Func<T, TResult> func, T arg)
        {
            TResult result = default(TResult);
            // The captured local is read only after Send returns, because
            // SynchronizationContext.Send waits for the delegate to finish.
            Send(context, () => result = func(arg));
            return result;
        }

        public static void Send<T>(SynchronizationContext context, Action<T> action, T arg)
        {
            Send(context, () => action(arg));
        }

        public static void Send<T1, T2>(SynchronizationContext context, Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            Send(context, () => action(arg1, arg2));
        }

        private static void Send(SynchronizationContext context, Action action)
        {
            // With no context, or when the caller is already on it, the action runs inline on the
            // calling thread.
            if (context == null || context == SynchronizationContext.Current)
                action();
            else
                context.Send(s => action(), null);
        }
    }
}
