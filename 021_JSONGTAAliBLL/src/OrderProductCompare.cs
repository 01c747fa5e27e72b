using System;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.ComponentModel;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// Two order products of the same spec (AliOrderProduct.Equals: product, lot, SKU, store code).
    /// </summary>
    public class OrderProductCompare : IComparer<AliOrderProduct, AliOrderProduct>
    {
        public bool Compare(AliOrderProduct s, AliOrderProduct t)
        {
            return s != null && s.Equals(t);
        }
    }

    /// <summary>
    /// An order product and the package line that carries it (PacketOrderProduct.Equals).
    /// </summary>
    public class OrderPacketProductCompare : IComparer<AliOrderProduct, PacketOrderProduct>
    {
        public bool Compare(AliOrderProduct s, PacketOrderProduct t)
        {
            return t != null && t.Equals(s);
        }
    }

    /// <summary>
    /// Arrays that the order pieces grow and shrink by one item (a package list), and a product matched
    /// through a comparer.
    /// </summary>
    internal static class ArrayHelper
    {
        public static T[] Add<T>(this T[] items, T item)
        {
            return (items ?? new T[0]).Concat(new[] { item }).ToArray();
        }

        public static bool Equals<S, T>(this S source, T target, IComparer<S, T> comparer)
        {
            return comparer.Compare(source, target);
        }

        public static T[] Remove<T>(this T[] items, T item)
        {
            return (items ?? new T[0]).Where(i => !Equals(i, item)).ToArray();
        }
    }
}
