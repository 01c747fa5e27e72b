/*
 * Delegate type for a caller-supplied equality test between two values.
 */
namespace JSON.GTA.Ebay.ViewModel
{
    public delegate bool EqualsComparer<T>(T x, T y);
}
