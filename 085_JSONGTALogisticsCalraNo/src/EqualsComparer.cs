/*
 * Declares a delegate type for a caller-supplied equality test on two values.
 */
namespace JSON.GTA.Logistics.CalraNo
{
    public delegate bool EqualsComparer<T>(T x, T y);
}
