namespace JSON.GTA.Plugins.BatchEditBase
{
    /// <summary>
    /// Each value is the power of ten to keep, so DecimalTwo (-2) keeps 0.01 and Hundred (2) keeps
    /// 100.
    /// </summary>
    public enum Digit
    {
        DecimalFour = -4,
        DecimalThree = -3,
        DecimalTwo = -2,
        DecimalOne = -1,
        One = 0,
        Ten = 1,
        Hundred = 2,
        Thousand = 3,
        TenThousand = 4,
    }

    public enum KeepDigitMode
    {
        RoundingOffMethod = 0,
        Ceil = 1,
        RoundingDown = 2,
    }
}
