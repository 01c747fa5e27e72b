namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 用量明细的一行：字符数、月份、行高（UsageDetails）
    /// </summary>
    public class aa<T1, T2, T3>
    {
        public aa(T1 item1, T2 item2, T3 item3)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
        }

        public T1 Item1 { get; private set; }

        public T2 Item2 { get; private set; }

        public T3 Item3 { get; private set; }
    }
}
