/*
 * Thread-safe queue that counts each item from enqueue until the consumer reports it done.
 * IsCompleted therefore means every enqueued item has finished, not merely that it has left the
 * queue.
 */
using System.Collections.Concurrent;
using System.Threading;

namespace JSON.GTA.Utilities.UserCustomControl
{
    /// <summary>
    /// 记数的并发队列：每个加入的项处理完后调用一次 SetCompleted，所有项都处理完时 IsCompleted 为真
    /// </summary>
    public class ConcurrentWithCountQueue<T>
    {
        private readonly ConcurrentQueue<T> _queue = new ConcurrentQueue<T>();
        private int _pending;

        public void Enqueue(T item)
        {
            // The item is counted before it is enqueued, so a consumer that dequeues and completes
            // it at once cannot drive the count to zero early.
            Interlocked.Increment(ref _pending);
            _queue.Enqueue(item);
        }

        public bool TryDequeue(out T item)
        {
            return _queue.TryDequeue(out item);
        }

        /// <summary>
        /// 一个取出的项已处理完（成功或失败）
        /// </summary>
        public void SetCompleted()
        {
            Interlocked.Decrement(ref _pending);
        }

        /// <summary>
        /// 还没处理完的项数
        /// </summary>
        public int Count
        {
            get { return _pending; }
        }

        public bool IsCompleted
        {
            get { return _pending <= 0; }
        }
    }
}
