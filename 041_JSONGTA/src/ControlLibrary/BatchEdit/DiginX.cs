/*
 * Digit and KeepDigitMode here repeat the members and values of the BatchEditBase enums with those
 * names, but they are separate types.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.ControlLibrary.BatchEdit
{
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
