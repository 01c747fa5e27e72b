/*
 * Builds each processor with a false flag or a digit count and calls Process(value, argument),
 * checking the string or double result. Text processors cover adding, keeping a count of
 * characters from either end, find and replace with or without case, and removal at either end;
 * number processors round to the digit count given to the constructor. HasError and GetDescribe
 * show the argument check: a new processor is in error until a valid argument is set, and an
 * invalid argument describes as something other than itself. The last test covers the processors
 * under JSON.GTA.Plugins.BatchEditBase.
 */
using JSON.GTA.BatchEditBase;
using Xunit;

namespace Controls.Tests
{
    /// <summary>
    /// The batch-edit processors as the editors call them: through IProcessor, with the value and
    /// argument as objects.
    /// </summary>
    public class BatchEditTests
    {
        [Fact]
        public void TextProcessorsAddTextInFrontAndBehind()
        {
            IProcessor front = new FrontAddTextProcessor(false);
            IProcessor behind = new BehindAddTextProcessor(false);
            // The argument is joined before or after the value unchanged, spaces included.
            Assert.Equal("New Dress", front.Process("Dress", "New "));
            Assert.Equal("Dress 2024", behind.Process("Dress", " 2024"));
            // An empty value takes the argument as it is.
            Assert.Equal("New ", front.Process(null, "New "));
        }

        [Fact]
        public void TextRulesKeepReplaceAndCapitalise()
        {
            // Before keeps the first n characters and Later the last n; a count larger than the
            // text returns it whole ("ab" with 5).
            Assert.Equal("abc", new KeepNumberProcessor(false, ReserveWay.Before).Process("abcdef", "3"));
            Assert.Equal("ef", new KeepNumberProcessor(false, ReserveWay.Later).Process("abcdef", "2"));
            Assert.Equal("ab", new KeepNumberProcessor(false, ReserveWay.Later).Process("ab", "5"));
            Assert.Equal("all new", new ReplaceAllTextProcessor(false).Process("old", "all new"));
            // The argument is appended as given, so the leading zeros of "007" stay.
            Assert.Equal("Sku-007", new IncreaseAddTextProcessor(false).Process("Sku-", "007"));
            var upper = new FirstLetterToUpperTextProcessor(false, FirstLetterToUpperTextProcessor.SubjectHandle.FirstLetterToUpper);
            // Each word's first letter is raised to upper case; the argument is empty.
            Assert.Equal("Red Summer Dress", upper.Process("red summer dress", ""));
        }

        [Fact]
        public void TextArgumentsAreVerified()
        {
            var front = new FrontAddTextProcessor(false);
            // A new processor has no argument yet, so HasError is true until SetArgument gives it
            // text.
            Assert.True(front.HasError);
            front.SetArgument("New ");
            Assert.False(front.HasError);
            Assert.Equal("New ", front.GetDescribe("New "));
            // A count must be digits only; anything else describes as an error, not the count.
            var keep = new KeepNumberProcessor(false, ReserveWay.Before);
            Assert.NotEqual("3a", keep.GetDescribe("3a"));
            Assert.Equal("3", keep.GetDescribe("3"));
            // An argument of another type is refused and the default comes back.
            keep.SetArgument(3);
            // The int 3 is refused, so the argument stays at its empty-string default.
            Assert.Equal(string.Empty, keep.GetArgument());
        }

        [Fact]
        public void FindReplaceAndRemoveFollowTheCaseChoice()
        {
            var replace = new FindAndReplaceTextProcessor(false);
            var exact = new FindAndReplaceTextProcessor.Info { FindText = "red", ReplaceText = "blue", IgnoreCase = false };
            // The case-sensitive find replaces only the lowercase "red"; with IgnoreCase both
            // words change.
            Assert.Equal("Red blue", replace.Process("Red red", exact));
            var anyCase = new FindAndReplaceTextProcessor.Info { FindText = "red", ReplaceText = "blue", IgnoreCase = true };
            Assert.Equal("blue blue", replace.Process("Red red", anyCase));

            var front = new FrontRemoveTextProcessor(false);
            // "sale-" removes "SALE-" only when IgnoreCase is set; otherwise the value is returned
            // unchanged.
            Assert.Equal("Dress", front.Process("SALE-Dress", new TextProcessorByIgnoreCase.Info { Text = "sale-", IgnoreCase = true }));
            Assert.Equal("SALE-Dress", front.Process("SALE-Dress", new TextProcessorByIgnoreCase.Info { Text = "sale-", IgnoreCase = false }));
            // Text that would be removed whole stays as it is.
            Assert.Equal("SALE", front.Process("SALE", new TextProcessorByIgnoreCase.Info { Text = "SALE" }));
            // IgnoreCase is left unset here, and "-new" still removes "-NEW" from the back.
            Assert.Equal("Dress", new BehindRemoveTextProcessor(false).Process("Dress-NEW", new TextProcessorByIgnoreCase.Info { Text = "-new" }));
        }

        [Fact]
        public void SavedArgumentsComeBackAsSaved()
        {
            var info = new FindAndReplaceTextProcessor.Info { FindText = "red", ReplaceText = "blue", IgnoreCase = true, FullWord = true };
            var restored = new FindAndReplaceTextProcessor.Info();
            // SerializeObject and DeserializeObject carry every field across, the booleans
            // included.
            restored.DeserializeObject(info.SerializeObject());
            Assert.Equal("red", restored.FindText);
            Assert.Equal("blue", restored.ReplaceText);
            Assert.True(restored.IgnoreCase);
            Assert.True(restored.FullWord);

            var remove = new TextProcessorByIgnoreCase.Info { Text = "sale-", IgnoreCase = false };
            var back = new TextProcessorByIgnoreCase.Info();
            back.DeserializeObject(remove.SerializeObject());
            Assert.Equal("sale-", back.Text);
            Assert.False(back.IgnoreCase);
        }

        [Fact]
        public void NumberProcessorsCalculateAndRound()
        {
            // Results round to the digit count from the constructor: 10.346 + 2 = 12.346 → 12.35.
            Assert.Equal(12.35, new AddNumberProcessor(2).Process(10.346, 2.0));
            // The value may be the int 10 and still comes back as the double 8.0.
            Assert.Equal(8.0, new SubtractNumberProcessor(2).Process(10, 2.0));
            Assert.Equal(25.0, new MultiplyNumberProcessor(2).Process(12.5, 2.0));
            // 10 / 3 = 3.333… → 3.33 at two digits.
            Assert.Equal(3.33, new DivideNumberProcessor(2).Process(10.0, 3.0));
            // The percentage processors take the argument as percent of the value: 100 + 10% =
            // 110, 100 − 10% = 90.
            Assert.Equal(110.0, new AddPercentageProcessor(2).Process(100.0, 10.0));
            Assert.Equal(90.0, new SubtractPercentageProcessor(2).Process(100.0, 10.0));
            // Replace ignores the value and returns the argument.
            Assert.Equal(7.5, new ReplaceNumberProcessor(2).Process(100.0, 7.5));
        }

        [Fact]
        public void ZeroNumberArgumentIsAnError()
        {
            var divide = new DivideNumberProcessor(2);
            // The default argument 0 counts as an error, and GetDescribe of 0 doesn't give back
            // "0".
            Assert.True(divide.HasError);
            Assert.NotEqual("0", divide.GetDescribe(0.0));
            divide.SetArgument(4.0);
            Assert.False(divide.HasError);
            Assert.Equal("4", divide.GetDescribe(4.0));
        }

        [Fact]
        public void KeepDigitRoundsByMode()
        {
            var keep = new NumberKeepDigitProcessor();
            var twoDecimals = new NumberKeepDigitProcessor.Info { KeepDigit = Digit.DecimalTwo };
            twoDecimals.KeepDigitMode = KeepDigitMode.RoundingDown;
            // Rounding down cuts 1.239 to 1.23; the last Assert.Equal argument compares to 6
            // decimal places because the double comes out of an object result.
            Assert.Equal(1.23, (double)keep.Process(1.239, twoDecimals), 6);
            twoDecimals.KeepDigitMode = KeepDigitMode.Ceil;
            // Ceil lifts 1.231 to 1.24, and RoundingOffMethod rounds 1.236 to 1.24.
            Assert.Equal(1.24, (double)keep.Process(1.231, twoDecimals), 6);
            twoDecimals.KeepDigitMode = KeepDigitMode.RoundingOffMethod;
            Assert.Equal(1.24, (double)keep.Process(1.236, twoDecimals), 6);
            var hundreds = new NumberKeepDigitProcessor.Info { KeepDigit = Digit.Hundred, KeepDigitMode = KeepDigitMode.Ceil };
            // Hundred with Ceil rounds 1201 up to the next hundred, 1300.
            Assert.Equal(1300.0, (double)keep.Process(1201.0, hundreds), 6);
            // Both choices are needed before the processor may run.
            Assert.NotEqual(string.Empty, new NumberKeepDigitProcessor.Info { KeepDigit = Digit.One }.Error);
        }

        [Fact]
        public void OlderNumberProcessorsStillCalculate()
        {
            JSON.GTA.Plugins.BatchEditBase.IProcessor add = new JSON.GTA.Plugins.BatchEditBase.AddNumberProcessor(1);
            // One digit: 2.34 + 1 = 3.34 → 3.3.
            Assert.Equal(3.3, add.Process(2.34, 1.0));
            var divide = new JSON.GTA.Plugins.BatchEditBase.DivideNumberProcessor(2);
            // The older divide processor also starts in error with its default argument, yet
            // Process still divides when given 3.0.
            Assert.True(divide.HasError);
            Assert.Equal(3.33, divide.Process(10.0, 3.0));
        }
    }
}
