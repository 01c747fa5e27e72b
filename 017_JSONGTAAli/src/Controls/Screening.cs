/*
 * Filter model for a price list. Each Screening groups selectable SeleItems under a name and a
 * position, and Selevalues reads off the ticked ones. Each SeleItems raises PropertyChanged for
 * binding, and ValueChanged with its new state, whenever its IsSelected actually flips.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// 区域价格列表的一组筛选值（调价区域或一个规格属性），Index 为它在调价行中的位置（0 为国家）
    /// </summary>
    public class Screening
    {
        public Screening(string name, int index)
        {
            Name = name;
            Index = index;
            Values = new List<SeleItems>();
        }

        public string Name { get; private set; }

        public int Index { get; private set; }

        public List<SeleItems> Values { get; set; }

        /// <summary>
        /// 勾选的值
        /// </summary>
        public List<SeleItems> Selevalues
        {
            // Builds a new list on every read, so changes to the returned list don't touch Values;
            // a null Values gives null rather than an empty list.
            get { return Values == null ? null : Values.Where(v => v.IsSelected).ToList(); }
        }
    }

    /// <summary>
    /// 一个可勾选的值（Name 为它所属的组）；勾选改变时引发 ValueChanged
    /// </summary>
    public class SeleItems : INotifyPropertyChanged
    {
        private bool _isSelected;

        public SeleItems(string value, string name)
        {
            Value = value;
            Name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<SeleItemsChangedEventargs> ValueChanged;

        public string Value { get; private set; }

        public string Name { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Assigning the current value raises neither event; on a real change
                // PropertyChanged fires first, then ValueChanged carrying the new state.
                if (_isSelected != value)
                {
                    _isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
                    ValueChanged?.Invoke(this, new SeleItemsChangedEventargs(value));
                }
            }
        }

        /// <summary>
        /// Returns Value, so a list that shows the item without a template prints its value.
        /// </summary>
        public override string ToString()
        {
            return Value;
        }
    }

    public class SeleItemsChangedEventargs : EventArgs
    {
        public SeleItemsChangedEventargs(bool isSelected)
        {
            IsSelected = isSelected;
        }

        public bool IsSelected { get; private set; }
    }
}
