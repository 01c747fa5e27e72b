/*
 * Tests GenerateSkuViewModel, which builds merchant codes from a format of literal text, attribute
 * names in brackets and a bracketed start and width. Each test builds the view model over two
 * attributes: a colour with values 红 and 蓝, and a size with XL. The view model gets the sink's
 * Convert as its callback, and the sink records what saving hands on. The tests cover the example
 * shown, what saving hands on, and the default format.
 */
using System.Collections.ObjectModel;
using JSON.GTA;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using Xunit;

namespace ControlLibrary.Tests
{
    /// <summary>
    /// The merchant-code (SKU) generator behind the GenerateSku window.
    /// </summary>
    public class GenerateSkuTests
    {
        /// <summary>
        /// The static constructor runs ContextInit once, before any test sets
        /// AppContext.CurrentShop.
        /// </summary>
        static GenerateSkuTests()
        {
            ContextInit.Ensure();
        }

        private static GenerateSkuViewModel Create(GenerateSkuSink sink)
        {
            // A current shop is set before each view model is built.
            AppContext.CurrentShop = new OnlineShop(9901, ShopType.Ali, "generate-sku");
            var models = new[]
            {
                new DisplaySkuModel { Names = "颜色", SerialNames = "颜色", Values = new[] { new DisplaySkuModelValue { Name = "红" }, new DisplaySkuModelValue { Name = "蓝" } } },
                new DisplaySkuModel { Names = "尺码", SerialNames = "尺码", Values = new[] { new DisplaySkuModelValue { Name = "XL" } } },
            };
            // SaveMethods hands its result to this callback.
            return new GenerateSkuViewModel(models, sink.Convert);
        }

        [Fact]
        public void ExampleShowsTheFirstValueOfEachAttributeAndTheNumberBeforeTheStart()
        {
            var viewModel = Create(new GenerateSkuSink());
            // Each attribute is replaced by its first value (红, XL), and [5,3] means start 5 with
            // width 3.
            viewModel.BuildFormat = "A-[颜色]-[尺码]-[5,3]";

            viewModel.ExampleCtion();

            // The example number is one before the start, 4, padded to three digits.
            Assert.Equal("A-红-XL-004", viewModel.Example);
        }

        [Fact]
        public void SavingHandsOnTheFormatWithItsStartAndZeroPaddedWidth()
        {
            var sink = new GenerateSkuSink();
            var viewModel = Create(sink);
            viewModel.BuildFormat = "B[颜色][12,4]";

            viewModel.SaveMethods();

            Assert.Equal("B[颜色][12,4]", sink.Format);
            Assert.Equal(12, sink.Start);
            // The width 4 becomes the format "0000", and the start 12 is handed on as a number.
            Assert.Equal("0000", sink.NumberFormat);
            Assert.Equal(2, sink.Models.Count);
        }

        [Fact]
        public void WithoutASavedFormatTheDefaultUsesTheFirstAttribute()
        {
            var viewModel = Create(new GenerateSkuSink());

            // Without a saved format, Reduction builds "Code-" followed by the first attribute's
            // name in brackets.
            viewModel.Reduction();

            Assert.Equal("Code-[颜色]", viewModel.BuildFormat);
        }

        private class GenerateSkuSink
        {
            /// <summary>
            /// These fields record the arguments of the last Convert call.
            /// </summary>
            public string Format;
            public ReadOnlyCollection<DisplaySkuModel> Models;
            public int Start;
            public string NumberFormat;

            public void Convert(string format, ReadOnlyCollection<DisplaySkuModel> models, int start, string numberFormat)
            {
                Format = format;
                Models = models;
                Start = start;
                NumberFormat = numberFormat;
            }
        }
    }
}
