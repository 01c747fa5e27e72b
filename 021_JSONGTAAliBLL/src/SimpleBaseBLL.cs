/*
 * Keeps one cached, read-only snapshot of a kind of shop data and replaces it on demand. Datas
 * builds the first snapshot from GetLocalDatas only. LoadDatas chooses between the local store and
 * GetOnlineDatas, writes online results back through SaveAllDatas, swaps in a copied snapshot and
 * then raises DatasChanged. AsyncLoadDatas runs LoadDatas on a thread-pool task, so handlers may
 * run off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 店铺的一类简单资料（商品分组、服务模板、运费模板……）：读本地库中的一份；本地没有或刷新时
    /// 从线上取回，存入本地库，再换上新的一份（DatasChanged）
    /// </summary>
    public abstract class SimpleBaseBLL<T>
    {
        /// <summary>
        /// One lock guards both the first lazy read and every reload, so they never build snapshots
        /// at the same time.
        /// </summary>
        private readonly object _sync = new object();
        private ReadOnlyCollection<T> _datas;

        public event EventHandler DatasChanged;

        /// <summary>
        /// 当前的一份；第一次读时取本地库的
        /// </summary>
        public ReadOnlyCollection<T> Datas
        {
            get
            {
                if (_datas == null)
                {
                    lock (_sync)
                    {
                        // The second check stops a thread that waited on the lock from reading the
                        // local store again after another thread filled _datas. An empty local
                        // result still gives an empty snapshot here; only LoadDatas goes online.
                        if (_datas == null)
                            _datas = new ReadOnlyCollection<T>((GetLocalDatas() ?? new List<T>()).ToList());
                    }
                }
                return _datas;
            }
        }

        /// <summary>
        /// 载入：isRefresh 时从线上取回；否则读本地库，本地没有时才从线上取回
        /// </summary>
        public void LoadDatas(bool isRefresh)
        {
            lock (_sync)
            {
                IList<T> datas = isRefresh ? null : GetLocalDatas();
                // An empty local list counts as missing. For example, LoadDatas(false) with zero
                // local rows fetches online and saves the result, and a null online result is
                // saved as an empty list.
                if (datas == null || datas.Count == 0)
                {
                    datas = GetOnlineDatas() ?? new List<T>();
                    SaveAllDatas(datas);
                }
                _datas = new ReadOnlyCollection<T>(datas.ToList());
            }
            // The event is raised after the lock is released, on whichever thread ran LoadDatas.
            EventHandler handler = DatasChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// 在后台载入（同 LoadDatas(isForce)），完成后发出 DatasChanged
        /// </summary>
        public void AsyncLoadDatas(bool isForce = false)
        {
            System.Threading.Tasks.Task.Run(() => LoadDatas(isForce));
        }

        protected abstract IList<T> GetLocalDatas();

        protected abstract IList<T> GetOnlineDatas();

        protected abstract void SaveAllDatas(IList<T> datas);
    }
}
