/*
 * Routes changes to the collection onto the thread behind a SynchronizationContext supplied at
 * construction. Each public mutator and each overridden item hook compares the calling thread's
 * managed id with a recorded id. On a match it calls the base method directly. Otherwise it packs
 * a delegate to that base method and its arguments into a ProxyInfo and passes it to
 * SynchronizationContext.Send. The id is recorded the first time a proxied call runs inside Send,
 * so until then every call is proxied. The public methods reach the overridden hooks through the
 * base class, so a proxied call is checked again on arrival and then runs directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System;
using System.Runtime;

namespace JSON.GTA.ComponentModel
{
    public class AsyncObservableCollection<T> : JSONObservableCollection<T>
    {
        /// <summary>
        /// Target of every proxied call; each constructor rejects null, so this is set once
        /// construction succeeds.
        /// </summary>
        private SynchronizationContext _currentSynchronizationContext;
        /// <summary>
        /// Managed thread id seen inside the first proxied callback. It is null until then, and
        /// since null never equals a thread id, the direct branches cannot run before that.
        /// </summary>
        private int? _currentManagedThreadId;
        public AsyncObservableCollection(SynchronizationContext current)
        {
            if (current == null)
            {
                throw new ArgumentNullException("current");
            }
            _currentSynchronizationContext = current;
        }

        /// <summary>
        /// The base constructor copies the initial items before the null check runs, so seeding
        /// passes through no thread check.
        /// </summary>
        public AsyncObservableCollection(IEnumerable<T> collection, SynchronizationContext current)
            : base(collection)
        {
            if (current == null)
            {
                throw new ArgumentNullException("current");
            }
            _currentSynchronizationContext = current;

        }

        /// <summary>
        /// An IList&lt;T&gt; argument binds to the base's IEnumerable&lt;T&gt; constructor, not its
        /// List&lt;T&gt; one, so this behaves like the overload above.
        /// </summary>
        public AsyncObservableCollection(IList<T> collection, SynchronizationContext current)
            : base(collection)
        {
            if (current == null)
            {
                throw new ArgumentNullException("current");
            }
            _currentSynchronizationContext = current;
        }

        /// <summary>
        /// Bundles a delegate with its argument array so one call can travel through the single
        /// object-typed state parameter of Send.
        /// </summary>
        private class ProxyInfo
        {

            public Delegate Method { get; private set; }
            public object[] Arguments { get; private set; }
            public ProxyInfo(Delegate method, params object[] arguments)
            {
                this.Method = method;
                this.Arguments = arguments;
            }

            public object Invoke()
            {
                // DynamicInvoke binds the arguments late; a wrong count or type, or an exception
                // thrown by the target wrapped in TargetInvocationException, is raised here inside
                // Send.
                return this.Method.DynamicInvoke(this.Arguments);
            }
        }

        /// <summary>
        /// Send waits for the callback to finish, so a proxied change is complete when the public
        /// method returns.
        /// </summary>
        void SynchronizationContextExecute(ProxyInfo proxyInfo)
        {
            _currentSynchronizationContext.Send(this.ProxySynchronizationContextExecute, proxyInfo);
        }

        void ProxySynchronizationContextExecute(object value)
        {
            // Records the thread the context runs callbacks on. With a UI context that is its UI
            // thread, but the base SynchronizationContext runs Send on the caller's own thread, so
            // there the first caller's thread is recorded.
            if (!_currentManagedThreadId.HasValue)
            {
                _currentManagedThreadId = Thread.CurrentThread.ManagedThreadId;
            }
            var ProxyInfo = value as ProxyInfo;
            // State that is not a ProxyInfo is ignored.
            if (ProxyInfo != null)
            {
                ProxyInfo.Invoke();
            }
        }

        /// <summary>
        /// Adds an item to the collection on the right thread. 
        /// </summary>
        /// <param name="item">The object to add.</param>
        public new void Add(T item)
        {
            if (Thread.CurrentThread.ManagedThreadId == this._currentManagedThreadId && this._currentManagedThreadId != null)
            {
                base.Add(item);
            }
            else
            {
                // The delegate is bound to the base Add, which calls the overridden InsertItem
                // below; that hook now finds the recorded id matching and inserts directly.
                this.SynchronizationContextExecute(new ProxyInfo(new Action<T>(base.Add), item));
            }
        }

        /// <summary>
        /// Adds an item range to the collection on the right thread. 
        /// </summary>
        /// <param name="items">The objects to add.</param>
        public void AddRange(IEnumerable<T> items)
        {
            // A null sequence does nothing on any thread.
            if (items != null)
            {
                if (Thread.CurrentThread.ManagedThreadId == this._currentManagedThreadId && this._currentManagedThreadId != null)
                {
                    // Each element goes separately through InsertItem and the ItemAdding veto,
                    // raising one change notification per item.
                    foreach (var _item in items)
                    {
                        base.Add(_item);
                    }
                }
                else
                {
                    // Re-enters AddRange on the context thread, where the id now matches and the
                    // loop above runs.
                    this.SynchronizationContextExecute(new ProxyInfo(new Action<IEnumerable<T>>(this.AddRange), items));
                }
            }
        }
        /// <summary>
        /// Moves the item at the specified index to a new location in the collection on the right thread.
        /// </summary>
        /// <param name="oldIndex">The zero-based index specifying the location of the item to be moved.</param>
        /// <param name="newIndex">The zero-based index specifying the new location of the item.</param>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public new void Move(int oldIndex, int newIndex)
        {
            if (Thread.CurrentThread.ManagedThreadId == this._currentManagedThreadId && this._currentManagedThreadId != null)
            {
                base.Move(oldIndex, newIndex);
            }
            else
            {
                this.SynchronizationContextExecute(new ProxyInfo(new Action<int, int>(base.Move), oldIndex, newIndex));
            }
        }
        /// <summary>
        /// Removes the first occurrence of an object from the collection on the right thread.
        /// </summary>
        public new bool Remove(T item)
        {

            if (Thread.CurrentThread.ManagedThreadId == this._currentManagedThreadId && this._currentManagedThreadId != null)
            {
                return base.Remove(item);
            }
            else
            {
                this.SynchronizationContextExecute(new ProxyInfo(new Func<T, bool>(base.Remove), new object[] { item }));
                return true;
            }
        }
        /// <summary>
        /// Inserts an item into the collection at the specified index on the right thread.
        /// </summary>
        public new void Insert(int index, T item)
        {
            if (Thread.CurrentThread.ManagedThreadId == this._currentManagedThreadId && this._currentManagedThreadId != null)
            {
                base.Insert(index, item);
            }
            else
            {
                this.SynchronizationContextExecute(new ProxyInfo(new Action<int, T>(base.Insert), new object[] { index, item }));
            }
        }

        public new void RemoveAt(int index)
        {
            if (Thread.CurrentThread.ManagedThreadId == this._currentManagedThreadId && this._currentManagedThreadId != null)
            {
                base.RemoveAt(index);
            }
            else
            {
                this.SynchronizationContextExecute(new ProxyInfo(new Action<int>(base.RemoveAt), new object[] { index }));
            }
        }

        #region OverrideBase
        /// <summary>
        /// The base here is JSONObservableCollection.InsertItem, so ItemAdding handlers run on the
        /// context thread and can still cancel the insert.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            if (Thread.CurrentThread.ManagedThreadId == this._currentManagedThreadId && this._currentManagedThreadId != null)
            {
                base.InsertItem(index, item);
            }
            else
            {
                this.SynchronizationContextExecute(new ProxyInfo(new Action<int, T>(base.InsertItem), new object[] { index, item }));
            }
        }

        /// <summary>
        /// Reached from Clear, so the whole reset runs on the context thread.
        /// </summary>
        protected override void ClearItems()
        {
            if (Thread.CurrentThread.ManagedThreadId == this._currentManagedThreadId && this._currentManagedThreadId != null)
            {
                base.ClearItems();
            }
            else
            {
                this.SynchronizationContextExecute(new ProxyInfo(new Action(base.ClearItems), new object[0]));
            }
        }
        protected override void MoveItem(int oldIndex, int newIndex)
        {
            if (Thread.CurrentThread.ManagedThreadId == this._currentManagedThreadId && this._currentManagedThreadId != null)
            {
                base.MoveItem(oldIndex, newIndex);
            }
            else
            {
                this.SynchronizationContextExecute(new ProxyInfo(new Action<int, int>(base.MoveItem), oldIndex, newIndex));
            }
        }

        protected override void RemoveItem(int index)
        {
            if (Thread.CurrentThread.ManagedThreadId == this._currentManagedThreadId && this._currentManagedThreadId != null)
            {
                base.RemoveItem(index);
            }
            else
            {
                this.SynchronizationContextExecute(new ProxyInfo(new Action<int>(base.RemoveItem), index));
            }
        }

        /// <summary>
        /// Reached from the indexer setter.
        /// </summary>
        protected override void SetItem(int index, T item)
        {
            if (Thread.CurrentThread.ManagedThreadId == this._currentManagedThreadId && this._currentManagedThreadId != null)
            {
                base.SetItem(index, item);
            }
            else
            {
                this.SynchronizationContextExecute(new ProxyInfo(new Action<int, T>(base.SetItem), index, item));
            }
        }
        #endregion
    }
}
