/*
 * Runs a function over an array of inputs on up to a fixed number of background threads. Workers
 * claim items by atomically incrementing a shared cursor. Each stores the result or exception in
 * the item's DataInfo, bumps the finished counter and raises StatusChanged on the worker thread.
 * WaitAll blocks until all workers exit, and Dispose sets a flag so workers stop claiming items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace JSON.GTA
{
    /// <summary>
    /// 多任务的进度（StatusChanged 的 sender）
    /// </summary>
    public interface IMultitask
    {
        String Title { get; }

        /// <summary>
        /// 数据总数
        /// </summary>
        Int32 Count { get; }

        /// <summary>
        /// 已处理完（成功或出错）的数据数
        /// </summary>
        Int32 FinishCount { get; }
    }

    /// <summary>
    /// 以固定的并发数处理一组数据：WaitAll 时开始，每处理完一项引发一次 StatusChanged；
    /// 处理出错的项进入 ErrorDatas，其余进入 FinishDatas（都按数据原来的顺序）。
    /// </summary>
    public class Multitask<TIn, TOut> : IMultitask, IDisposable
    {
        /// <summary>
        /// 一项数据与它的处理结果
        /// </summary>
        public class DataInfo
        {
            public DataInfo(TIn param)
            {
                this.Param = param;
            }

            public TIn Param { get; private set; }

            public TOut Reulst { get; internal set; }

            public Exception Error { get; internal set; }

            /// <summary>
            /// Distinguishes unprocessed items from successful ones whose result is still the
            /// default value.
            /// </summary>
            internal bool IsFinished { get; set; }
        }

        private readonly int _concurrency;
        private readonly DataInfo[] _datas;
        private readonly Func<TIn, TOut> _work;
        /// <summary>
        /// Starts at -1 so the first Interlocked.Increment hands out index 0.
        /// </summary>
        private int _next = -1;
        private int _finishCount;
        private volatile bool _disposed;

        public Multitask(int concurrency, TIn[] datas, Func<TIn, TOut> work)
        {
            if (work == null)
                throw new ArgumentNullException("work");
            // Zero or negative concurrency becomes 1.
            _concurrency = Math.Max(1, concurrency);
            // Null input is treated as empty, so WaitAll starts no threads and returns at once.
            _datas = (datas ?? new TIn[0]).Select(d => new DataInfo(d)).ToArray();
            _work = work;
        }

        public String Title { get; set; }

        public Int32 Count
        {
            get { return _datas.Length; }
        }

        public Int32 FinishCount
        {
            get { return _finishCount; }
        }

        public DataInfo[] FinishDatas
        {
            get { return _datas.Where(d => d.IsFinished && d.Error == null).ToArray(); }
        }

        public DataInfo[] ErrorDatas
        {
            get { return _datas.Where(d => d.Error != null).ToArray(); }
        }

        public event EventHandler StatusChanged;

        /// <summary>
        /// 处理全部数据，处理完才返回
        /// </summary>
        public void WaitAll()
        {
            var threads = new List<Thread>();
            // Thread count is capped by item count: concurrency 4 with 2 items starts 2 threads.
            for (int i = 0; i < Math.Min(_concurrency, _datas.Length); i++)
            {
                var thread = new Thread(DoWork) { IsBackground = true };
                threads.Add(thread);
                thread.Start();
            }
            foreach (var thread in threads)
            {
                thread.Join();
            }
        }

        private void DoWork()
        {
            int index;
            // Each increment yields a unique index, so no item is processed twice. The cursor is
            // never reset, so a second WaitAll processes nothing.
            while (!_disposed && (index = Interlocked.Increment(ref _next)) < _datas.Length)
            {
                DataInfo data = _datas[index];
                try
                {
                    data.Reulst = _work(data.Param);
                }
                catch (Exception ex)
                {
                    // Catching per item keeps one failure from ending the thread; the rest of the
                    // items are still claimed.
                    data.Error = ex;
                }
                data.IsFinished = true;
                Interlocked.Increment(ref _finishCount);
                // Handlers run on worker threads and may run concurrently, so they must not assume
                // the UI thread.
                StatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 还没开始处理的数据不再处理
        /// </summary>
        public void Dispose()
        {
            // Items already claimed still run to completion, and WaitAll returns once those
            // finish.
            _disposed = true;
        }
    }
}
