/*
 * Pairs two equal-length lists by position, so index i of the first corresponds to index i of the
 * second, and each side can be looked up from the other. Each indexer does a linear CompareTo
 * search and falls back to an overridable default when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace JSON.GTA.ComponentModel
{
    /// <summary>
    /// 两个相关的集合的映射，Items1[i]映射Items2[i]
    /// </summary>
    /// <typeparam name="TValue1">第一个元素类型</typeparam>
    /// <typeparam name="TValue2">第二个原色类型</typeparam>
    public class Mapping<TValue1, TValue2>
        where TValue1 : IComparable
        where TValue2 : IComparable
    {
        protected ReadOnlyCollection<TValue1> Items1 { get; private set; }
        protected ReadOnlyCollection<TValue2> Items2 { get; private set; }

        public Mapping(IList<TValue1> items1, IList<TValue2> items2)
        {
            // Rejects null or empty lists and lists of different lengths. The lists are wrapped
            // rather than copied, so later changes to the sources show through.
            if (items1 == null || items1.Count == 0)
                throw new ArgumentNullException("items1");
            if (items2 == null || items2.Count == 0)
                throw new ArgumentNullException("items2");
            if (items1.Count != items2.Count)
                throw new ArgumentException("两个集合长度必须一致");

            this.Items1 = new ReadOnlyCollection<TValue1>(items1);
            this.Items2 = new ReadOnlyCollection<TValue2>(items2);
        }

        public TValue1 this[TValue2 val2]
        {
            get
            {
                // The first match wins. For example, with Items1 {a,b} and Items2 {1,1}, this[1]
                // gives a.
                var index = this.Items2.IndexOf(v => v.CompareTo(val2) == 0);
                if (index != -1)
                {
                    return this.Items1[index];
                }
                return this.GetDefaultValue1();
            }
        }

        /// <summary>
        /// Subclasses can override this to return something other than default(TValue1) when no
        /// match is found.
        /// </summary>
        protected virtual TValue1 GetDefaultValue1()
        {
            return default(TValue1);
        }

        public TValue2 this[TValue1 val1]
        {
            get
            {
                // The same first-match search, run from the other side.
                var index = this.Items1.IndexOf(v => v.CompareTo(val1) == 0);
                if (index != -1)
                {
                    return this.Items2[index];
                }
                return this.GetDefaultValue2();
            }
        }

        protected virtual TValue2 GetDefaultValue2()
        {
            return default(TValue2);
        }
    }
}
