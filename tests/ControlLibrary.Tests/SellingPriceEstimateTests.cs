/*
 * Drives SellingPriceEstimateViewModel through its setters and reads the computed properties,
 * which follow each change of input. The static constructor runs once per test class, makes sure
 * the app context exists and creates the settings database if its file is absent, since the view
 * model's templates are kept there. Expected money values are rounded to two decimals.
 */
using System;
using System.IO;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using Xunit;

namespace ControlLibrary.Tests
{
    /// <summary>
    /// The selling-price estimate behind SellingPriceEstimate/EstimateTextBox: price, profit and
    /// rates from cost, freight, the profit rule and the platform commission. Its templates sit in
    /// the local settings store (Data/Setting.db beside the test assembly).
    /// </summary>
    public class SellingPriceEstimateTests
    {
        static SellingPriceEstimateTests()
        {
            ContextInit.Ensure();
            // CreateOrUpgrade runs only when the file is missing, so an existing database is
            // reused from run to run.
            if (!File.Exists(DatabaseInfo.SettingDB.FullFilePath))
                new JSON.GTA.DAL.DB.Setting().CreateOrUpgrade();
        }

        private static SellingPriceEstimateViewModel CostProfit()
        {
            var viewModel = new SellingPriceEstimateViewModel();
            // The estimate type is set first and Cost last, so the price is complete once the
            // helper returns.
            viewModel.SelectEstimateType = ProfitType.成本利润;
            viewModel.CostProfitRatio = 20;
            viewModel.FixedProfit = 5;
            viewModel.Commission = 5;
            viewModel.Freight = 10;
            viewModel.Cost = 50;
            return viewModel;
        }

        [Fact]
        public void CostProfitPriceCoversCostFreightProfitAndCommission()
        {
            var viewModel = CostProfit();

            // ((50 + 10) * 1.2 + 5) / 0.95
            Assert.Equal(81.05, viewModel.Estimate);
            Assert.Equal(21.21, viewModel.Profit);
            Assert.Equal(4.05, viewModel.PlatformCost);
            // The rates match Profit / Estimate (21.21 / 81.05 ≈ 0.26) and Profit / (Cost +
            // Freight) (21.21 / 60 ≈ 0.35).
            Assert.Equal(0.26, viewModel.SellingRate);
            Assert.Equal(0.35, viewModel.CostRates);
        }

        [Fact]
        public void SellingProfitPriceKeepsThatShareOfThePrice()
        {
            var viewModel = new SellingPriceEstimateViewModel();
            viewModel.SelectEstimateType = ProfitType.销售利润;
            viewModel.SellingProfit = 30;
            viewModel.Commission = 5;
            viewModel.Freight = 20;
            viewModel.Cost = 40;

            // 60 / (1 - 0.30 - 0.05)
            Assert.Equal(92.31, viewModel.Estimate);
            // The profit is the 30% share of the price: 92.31 × 0.30 ≈ 27.69.
            Assert.Equal(27.69, viewModel.Profit);
        }

        [Fact]
        public void ThePriceIsConvertedAtTheRatePerHundred()
        {
            var viewModel = CostProfit();

            // The rate is per hundred units: 81.05 / 650 × 100 ≈ 12.47.
            viewModel.SelectExchange = new JSON.GTA.Entity.ExchangeRate("美元", "USD", 650m, 650m);

            Assert.Equal(12.47, viewModel.Conversion);
        }

        [Fact]
        public void MissingCostOrProfitIsAnErrorAndKeepsTheLastPrice()
        {
            var viewModel = CostProfit();

            viewModel.Cost = 0;

            Assert.Equal("请填写成本！", viewModel["Cost"]);
            // The failed input sets the error text but the estimate keeps its last value 81.05
            // instead of dropping to zero.
            Assert.Equal(81.05, viewModel.Estimate);

            viewModel.Cost = 50;
            viewModel.CostProfitRatio = 0;
            viewModel.FixedProfit = 0;
            Assert.Equal("成本利润率与固定利润必须填写一项！", viewModel["CostProfitRatio"]);
            Assert.False(string.IsNullOrWhiteSpace(viewModel.Error));
        }

        [Fact]
        public void ChoosingASavedTemplateFillsItsRule()
        {
            var viewModel = new SellingPriceEstimateViewModel();

            // Setting SelectTemplate parses the JSON Content and copies its fields onto the view
            // model, the profit type from its enum name.
            viewModel.SelectTemplate = new EstimateTemplate
            {
                Name = "常用",
                Content = "{\"SelectEstimateType\":\"销售利润\",\"CostProfitRatio\":0,\"FixedProfit\":0,\"SellingProfit\":25,\"Commission\":8}",
            };

            Assert.Equal(ProfitType.销售利润, viewModel.SelectEstimateType);
            Assert.Equal(25, viewModel.SellingProfit);
            Assert.Equal(8, viewModel.Commission);
        }
    }
}
