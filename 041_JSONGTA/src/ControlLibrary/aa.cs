/*
 * An immutable generic triple named Count, Time and Height, with each value set once by the
 * constructor.
 */
namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 用量明细按月的一项：用量、月份、行高
    /// </summary>
    public class aa<T1, T2, T3>
    {
        public aa(T1 count, T2 time, T3 height)
        {
            Count = count;
            Time = time;
            Height = height;
        }

        public T1 Count { get; private set; }

        public T2 Time { get; private set; }

        public T3 Height { get; private set; }
    }
}
