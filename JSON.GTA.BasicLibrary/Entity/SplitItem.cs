/*
 * Wraps an IQuantity item for splitting. The split quantity starts at the item's full quantity and
 * notifies on edits, and CreateInstances wraps each item of a sequence into an array.
 */
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 拆分包裹时的一行：原来的 Data 与要拆出去的数量（默认为全部）
    /// </summary>
    public class SplitItem<T> : NotifyPropertyBase where T : IQuantity
    {
        private int _quantity;

        public SplitItem(T data)
        {
            Data = data;
            // Data itself is never changed here; only this separate copy of the quantity is
            // edited.
            _quantity = data.Quantity;
        }

        public T Data { get; private set; }

        /// <summary>
        /// 拆出去的数量
        /// </summary>
        public int Quantity
        {
            get { return _quantity; }
            set { _quantity = value; OnPropertyChanged("Quantity"); }
        }

        public static SplitItem<T>[] CreateInstances(IEnumerable<T> datas)
        {
            return datas.Select(data => new SplitItem<T>(data)).ToArray();
        }
    }
}
