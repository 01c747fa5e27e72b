/*
 * Wraps ObservableCollection operations so any thread can call them: each public method packs its
 * work into a lambda and hands it to the private Invoke. Invoke runs the lambda on the WPF
 * Application's dispatcher when one exists and the caller is on another thread, and runs it
 * directly otherwise. Query methods copy their results into arrays inside the lambda, so
 * enumeration finishes on the dispatcher thread rather than lazily on the caller. GetDispatcher
 * records in _noApplication that reaching the WPF Application failed, so later calls skip the
 * attempt.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Threading;

namespace JSON.GTA
{
    /// <summary>
    /// 可在任意线程上操作绑定到界面的集合：有界面线程（Application 的 Dispatcher）时在界面线程上执行，否则直接执行
    /// </summary>
    public static class ObservableCollectionExt
    {
        public static void AddForThread<T>(this ObservableCollection<T> items, T item)
        {
            Invoke(() => items.Add(item));
        }

        public static void AddRangeForThread<T>(this ObservableCollection<T> items, IEnumerable<T> values)
        {
            Invoke(() =>
            {
                // values is copied with ToArray inside the dispatched lambda, so a lazy sequence
                // is evaluated on the dispatcher thread; items are added one at a time, each Add
                // raising its own change notification.
                foreach (T value in values.ToArray())
                    items.Add(value);
            });
        }

        public static void InsertForThread<T>(this ObservableCollection<T> items, int index, T item)
        {
            Invoke(() => items.Insert(index, item));
        }

        /// <summary>
        /// 有相等（Equals）的项时替换它，否则加到末尾
        /// </summary>
        public static void InsertOrReplaceForThread<T>(this ObservableCollection<T> items, T item)
        {
            InsertOrReplaceForThread(items, item, (x, y) => Equals(x, y));
        }

        /// <summary>
        /// 有与 item 相同（compare 为真）的项时替换它，否则加到末尾
        /// </summary>
        public static void InsertOrReplaceForThread<T>(this ObservableCollection<T> items, T item, Func<T, T, bool> compare)
        {
            Invoke(() =>
            {
                int index = items.IndexOf(i => compare(i, item));
                // Only the first matching item is replaced; a negative index means nothing
                // matched, so the item is appended at the end.
                if (index < 0)
                    items.Add(item);
                else
                    items[index] = item;
            });
        }

        public static bool RemoveForThread<T>(this ObservableCollection<T> items, T item)
        {
            return Invoke(() => items.Remove(item));
        }

        /// <summary>
        /// 移除第一个满足条件的项
        /// </summary>
        public static bool RemoveForThread<T>(this ObservableCollection<T> items, Func<T, bool> predicate)
        {
            return Invoke(() =>
            {
                // Removes only the first match found, and the return value reports whether there
                // was one.
                int index = items.IndexOf(i => predicate(i));
                if (index >= 0)
                    items.RemoveAt(index);
                return index >= 0;
            });
        }

        /// <summary>
        /// 移除所有满足条件的项，返回移除的项数
        /// </summary>
        public static int RemoveAllForThread<T>(this ObservableCollection<T> items, Func<T, bool> predicate)
        {
            return Invoke(() =>
            {
                // Matches are copied to an array first because removing items while Where is still
                // enumerating the collection would throw; each Remove then deletes the first
                // element equal to that copy.
                T[] removes = items.Where(predicate).ToArray();
                foreach (T item in removes)
                    items.Remove(item);
                return removes.Length;
            });
        }

        public static void RemoveAtForThread<T>(this ObservableCollection<T> items, int index)
        {
            Invoke(() => items.RemoveAt(index));
        }

        public static void ClearForThread<T>(this ObservableCollection<T> items)
        {
            Invoke(() => items.Clear());
        }

        public static int CountForThread<T>(this ObservableCollection<T> items, Func<T, bool> predicate)
        {
            return Invoke(() => items.Count(predicate));
        }

        public static T FirstOrDefaultForThread<T>(this ObservableCollection<T> items, Func<T, bool> predicate)
        {
            return Invoke(() => items.FirstOrDefault(predicate));
        }

        public static int IndexOfForThread<T>(this ObservableCollection<T> items, T item)
        {
            return Invoke(() => items.IndexOf(item));
        }

        public static int IndexOfForThread<T>(this ObservableCollection<T> items, Func<T, bool> predicate)
        {
            return Invoke(() => items.IndexOf(i => predicate(i)));
        }

        public static T[] WhereForThread<T>(this ObservableCollection<T> items, Func<T, bool> predicate)
        {
            return Invoke(() => items.Where(predicate).ToArray());
        }

        public static T[] TakeForThread<T>(this ObservableCollection<T> items, int count)
        {
            return Invoke(() => items.Take(count).ToArray());
        }

        private static void Invoke(Action action)
        {
            // Adapts an Action to the Func overload by returning a placeholder true, so both kinds
            // of work share one dispatch path.
            Invoke(() => { action(); return true; });
        }

        private static TResult Invoke<TResult>(Func<TResult> func)
        {
            Dispatcher dispatcher = GetDispatcher();
            // Runs inline when there is no WPF Application or the caller is already on the
            // dispatcher thread; otherwise it blocks until the dispatcher has run func, then
            // returns its result.
            if (dispatcher == null || dispatcher.CheckAccess())
                return func();
            // The cast to Delegate selects the Dispatcher.Invoke(Delegate, params object[])
            // overload, which returns object, hence the cast back to TResult.
            return (TResult)dispatcher.Invoke((Delegate)func);
        }

        /// <summary>
        /// 程序（WPF Application）的界面线程；没有 WPF 程序（如测试、Mono 下）时为空
        /// </summary>
        private static Dispatcher GetDispatcher()
        {
            // Once an exception has been seen, the Application is not probed again for the life of
            // the process.
            if (_noApplication)
                return null;
            try
            {
                return GetApplicationDispatcher();
            }
            catch (Exception)
            {
                // Any exception raised while reaching the Application switches the class
                // permanently to direct execution.
                _noApplication = true;
                return null;
            }
        }

        /// <summary>
        /// Set at most once and never reset; two threads may both probe before it is set, which
        /// only repeats the attempt.
        /// </summary>
        private static bool _noApplication;

        /// <summary>
        /// NoInlining keeps the reference to System.Windows.Application in its own method, so a
        /// failure to resolve that type is thrown from this call, inside GetDispatcher's try block.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Dispatcher GetApplicationDispatcher()
        {
            var application = System.Windows.Application.Current;
            // Application.Current is null when no WPF Application has been created, such as in
            // tests; the caller then runs the work inline.
            return application == null ? null : application.Dispatcher;
        }
    }
}
