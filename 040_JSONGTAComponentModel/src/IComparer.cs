/*
 * Declares a yes-or-no comparison between two values of different types.
 */
using System;
namespace JSON.GTA.ComponentModel
{
    public interface IComparer<S, T>
    {
        Boolean Compare(S s, T t);
    }
}
