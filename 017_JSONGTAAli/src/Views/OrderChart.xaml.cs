/*
 * Shows order totals for each shop as two charts, one for amounts and one for counts, over a date
 * range and grouping picked in a SelectOrderChart dialog. On load, and on each Query click,
 * LoadDatas opens that dialog and then has ThreadProxy run the per-shop fetch overload in the
 * background. The axis labels are built on the calling thread and handed to the callback as its
 * Tag. LoadDatasCallback checks that every shop's arrays match the label count, then keeps them in
 * _datas and _axisDatas. DisplayDatas reads those fields to rebuild both charts whenever the style
 * selection changes, adding a zero-based value axis, an average line and a legend to each.
 */
#region Imports

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using LiveCharts;
using LiveCharts.Charts;

using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

#endregion

namespace JSON.GTA.Ali.Views
{
    /// <summary>
    /// OrderChart.xaml 的交互逻辑
    /// </summary>
    public partial class OrderChart : BaseWindow
    {
        #region Fields

        /// <summary>
        /// Fetched results paired with their shop, in the order the shops were selected; a pair's
        /// index also picks its series color.
        /// </summary>
        private KeyValuePair<OnlineShop, SmtOrderAnalyze>[] _datas;
        /// <summary>
        /// Category labels for the secondary axis, one per period; every shop's count and amount
        /// arrays must have exactly this many entries.
        /// </summary>
        private List<string> _axisDatas;
        /// <summary>
        /// Hex palette indexed by series position; CreateBrush throws for an index past these 15
        /// entries, and the average line takes the index right after the last shop.
        /// </summary>
        private string[] colors = new[]
        {
            "#5B9BD5", "#ED7D31", "#A5A5A5", "#FFC000", "#4472C4", "#70AD47",
            "#255E91", "#9E480E", "#636363", "#997300", "#264478", "#43682B", 
            "#7CAFDD", "#F1975A", "#B7B7B7"
        };

        #endregion

        #region Constructors

        public OrderChart()
        {
            InitializeComponent();
            // Selection starts on Loaded, after the window has been shown, because WPF accepts
            // only a shown window as a dialog's Owner.
            Loaded += OrderChart_Loaded;
        }


        #endregion

        #region Methods

        private void OrderChart_Loaded(object sender, RoutedEventArgs e)
        {
            // Cancelling the selection dialog on first load closes the chart window, since there
            // is nothing to draw.
            if (!LoadDatas())
            {
                Close();
            }
        }

        /// <summary>
        /// Returns false only when the dialog is cancelled; true means a background fetch was
        /// started, not that it succeeded, and its outcome arrives in LoadDatasCallback.
        /// </summary>
        private bool LoadDatas()
        {
            SelectOrderChart select = new SelectOrderChart();
            select.Owner = this;
            if (select.ShowDialog() == true)
            {
                Title = DisplayHelper.GetDisplayName(select.SelectedKind) + "统计报表";
                IsShowProgressBar = true;
                ProgressMessage = "正在获取数据……";
                // The axis labels are computed here, before the fetch, and travel as the callback
                // Tag so the callback can compare them with the fetched array lengths.
                ThreadProxy.Execute(
                    this.LoadDatas,
                    select.SelectedShops,
                    select.SelectedKind,
                    select.SelectedStartDate,
                    select.SelectedEndDate,
                    this.LoadDatasCallback,
                    ConvertTo(select.SelectedKind, select.SelectedStartDate, select.SelectedEndDate));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs in the background, making one GetOrderAnalyze call per shop in sequence and keeping
        /// shop order; an exception stops the loop and reaches the callback as an error. An empty
        /// shop array yields an empty result, which the callback rejects.
        /// </summary>
        public KeyValuePair<OnlineShop, SmtOrderAnalyze>[] LoadDatas(
            OnlineShop[] shops,
            SmtOrderAnalyzeKinds kind,
            DateTime startDate,
            DateTime endDate)
        {
            KeyValuePair<OnlineShop, SmtOrderAnalyze>[] result = new KeyValuePair<OnlineShop, SmtOrderAnalyze>[shops.Length];
            var client = ApiClient.GetTradeClient();
            for (int i = 0; i < shops.Length; i++)
            {
                result[i] = new KeyValuePair<OnlineShop, SmtOrderAnalyze>(
                    shops[i],
                    client.GetOrderAnalyze(shops[i].ShopId, kind, startDate, endDate));
            }
            return result;
        }

        /// <summary>
        /// An error and invalid data both show a message and close the window. A chart is drawn
        /// only when there is at least one shop and one label, and every shop has count and amount
        /// arrays of the label length. Example: a Day range of 3 days gives 3 labels, so each
        /// TotalAmounts and TotalCounts must hold 3 values.
        /// </summary>
        private void LoadDatasCallback(ThreadProxyCallbackResult result)
        {
            IsShowProgressBar = false;
            if (result.HasError)
            {
                MessageBoxHelper.ShowDialogMessage(result.Error.Message);
                Close();
                return;
            }
            _datas = (KeyValuePair<OnlineShop, SmtOrderAnalyze>[])result.Result;
            _axisDatas = (List<string>)result.Tag;
            if (_datas != null && _datas.Length > 0 &&
                _axisDatas != null && _axisDatas.Count > 0)
            {
                foreach (var item in _datas)
                {
                    if (item.Value.TotalCounts == null ||
                        item.Value.TotalAmounts == null ||
                        item.Value.TotalAmounts.Length != _axisDatas.Count ||
                        item.Value.TotalCounts.Length != _axisDatas.Count)
                    {
                        MessageBoxHelper.ShowDialogMessage("无效的数据，请重试");
                        Close();
                        return;
                    }
                }
                DisplayDatas();
            }
            else
            {
                MessageBoxHelper.ShowDialogMessage("无效的数据，请重试");
                Close();
            }
        }

        /// <summary>
        /// Rebuilds both charts from scratch on every call and replaces the content of the two
        /// group boxes; a style change therefore discards the previous charts.
        /// </summary>
        private void DisplayDatas()
        {
            if (_datas != null && _axisDatas != null)
            {
                Chart totalAmounts;
                Chart totalCounts;

                // Index 1 gives stacked bars, index 2 plain bars, and any other index, including
                // -1 for no selection, gives lines.
                switch (styles.SelectedIndex)
                {
                    case 1:
                        #region 柱状图
                        {
                            totalAmounts = new StackedBarChart { DisableAnimation = true };
                            totalCounts = new StackedBarChart { DisableAnimation = true };
                            totalAmounts.SecondaryAxis = new Axis
                            {
                                Labels = _axisDatas
                            };
                            totalCounts.SecondaryAxis = new Axis
                            {
                                Labels = _axisDatas
                            };
                            for (int i = 0; i < _datas.Length; i++)
                            {
                                // A shop's amount and count series share one brush, so the shop
                                // has the same color in both charts.
                                Brush stroke = CreateBrush(i);
                                totalAmounts.Series.Add(new StackedBarSeries
                                {
                                    Title = _datas[i].Key.Nickname,
                                    PrimaryValues = ConvertTo(_datas[i].Value.TotalAmounts),
                                    Stroke = stroke,
                                    Fill = stroke,
                                });
                                totalCounts.Series.Add(new StackedBarSeries
                                {
                                    Title = _datas[i].Key.Nickname,
                                    PrimaryValues = ConvertTo(_datas[i].Value.TotalCounts),
                                    Stroke = stroke,
                                    Fill = stroke,
                                });
                            }
                        }
                        #endregion
                        break;
                    case 2:
                        #region 条形图
                        {
                            totalAmounts = new BarChart { DisableAnimation = true };
                            totalCounts = new BarChart { DisableAnimation = true };
                            totalAmounts.SecondaryAxis = new Axis
                            {
                                Labels = _axisDatas
                            };
                            totalCounts.SecondaryAxis = new Axis
                            {
                                Labels = _axisDatas
                            };
                            for (int i = 0; i < _datas.Length; i++)
                            {
                                Brush stroke = CreateBrush(i);
                                totalAmounts.Series.Add(new BarSeries
                                {
                                    Title = _datas[i].Key.Nickname,
                                    PrimaryValues = ConvertTo(_datas[i].Value.TotalAmounts),
                                    Stroke = stroke,
                                    Fill = stroke,
                                });
                                totalCounts.Series.Add(new BarSeries
                                {
                                    Title = _datas[i].Key.Nickname,
                                    PrimaryValues = ConvertTo(_datas[i].Value.TotalCounts),
                                    Stroke = stroke,
                                    Fill = stroke,
                                });
                            }
                        }
                        #endregion
                        break;
                    default:
                        #region 折线图
                        {
                            totalAmounts = new LineChart { DisableAnimation = true };
                            totalCounts = new LineChart { DisableAnimation = true };
                            totalAmounts.SecondaryAxis = new Axis
                            {
                                Labels = _axisDatas
                            };
                            totalCounts.SecondaryAxis = new Axis
                            {
                                Labels = _axisDatas
                            };
                            for (int i = 0; i < _datas.Length; i++)
                            {
                                Brush stroke = CreateBrush(i);
                                // Line series get a transparent fill, unlike the bar styles, which
                                // fill with the stroke color.
                                totalAmounts.Series.Add(new LineSeries
                                {
                                    Title = _datas[i].Key.Nickname,
                                    PrimaryValues = ConvertTo(_datas[i].Value.TotalAmounts),
                                    Stroke = stroke,
                                    Fill = Brushes.Transparent,
                                });
                                totalCounts.Series.Add(new LineSeries
                                {
                                    Title = _datas[i].Key.Nickname,
                                    PrimaryValues = ConvertTo(_datas[i].Value.TotalCounts),
                                    Stroke = stroke,
                                    Fill = Brushes.Transparent,
                                });
                            }
                        }
                        #endregion
                        break;
                }
                // Axis setup runs before the average is added, so the maximum covers the shop
                // series only. The average line comes last, so it takes the next palette color
                // after the shops.
                SetPrimaryAxis(totalAmounts);
                SetPrimaryAxis(totalCounts);
                SetAverageLine(totalAmounts);
                SetAverageLine(totalCounts);
                totalAmountsGroupBox.Content = CreateGrid(totalAmounts);
                totalCountsGroupBox.Content = CreateGrid(totalCounts);
            }
        }


        /// <summary>
        /// Builds a new brush from the palette entry at index; valid indexes are 0 through 14.
        /// </summary>
        private Brush CreateBrush(int index)
        {
            if (index >= 0 && index < colors.Length)
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString(colors[index]));
            else
                throw new ArgumentOutOfRangeException("index");
        }

        /// <summary>
        /// Puts the chart in a star-sized left column and a SeriesViewer legend in an auto-width
        /// right column. The legend uses the chart's own Series collection, so it also lists the
        /// average line.
        /// </summary>
        private Grid CreateGrid(Chart chart)
        {
            Grid g = new Grid
            {
                ColumnDefinitions = { new ColumnDefinition() }
            };
            g.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(chart, 0);
            g.Children.Add(chart);
            var sv = new SeriesViewer
            {
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Series = chart.Series,
                Margin = new Thickness(5),
            };
            Grid.SetColumn(sv, 1);
            g.Children.Add(sv);
            return g;
        }

        /// <summary>
        /// Redraws from the cached _datas without fetching again; before the first successful load,
        /// DisplayDatas does nothing because its fields are still null.
        /// </summary>
        private void styles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DisplayDatas();
        }

        /// <summary>
        /// Fixes the value axis minimum at 0. When the largest value across all series is below 10,
        /// the maximum is pinned at 10, so a peak of 3 still draws on a 0 to 10 scale; otherwise no
        /// maximum is set.
        /// </summary>
        private void SetPrimaryAxis(Chart chart)
        {
            double max = 0;
            foreach (var item in chart.Series)
            {
                max = Math.Max(max, item.PrimaryValues.Max());
            }

            chart.PrimaryAxis = new Axis();
            chart.PrimaryAxis.MinValue = 0;
            if (max < 10)
            {
                chart.PrimaryAxis.MaxValue = 10;
            }
        }

        /// <summary>
        /// Adds a series that holds, for each label position, the mean across the existing series.
        /// Example: two shops at 4 and 10 on one day give 7 for that point. It reads one value per
        /// label from every series, a length that LoadDatasCallback has already checked.
        /// </summary>
        private void SetAverageLine(Chart chart)
        {
            double[] avgValues = new double[chart.SecondaryAxis.Labels.Count];
            for (int i = 0; i < avgValues.Length; i++)
            {
                avgValues[i] = 0;
                foreach (var item in chart.Series)
                {
                    avgValues[i] += item.PrimaryValues[i];
                }
                avgValues[i] /= chart.Series.Count;
            }

            chart.Series.Add(new LineSeries
            {
                Title = "平均值",
                PrimaryValues = avgValues,
                Stroke = CreateBrush(chart.Series.Count),
                Fill = Brushes.Transparent,
            });
        }

        /// <summary>
        /// Widens the integer counts to double for the chart's value list; the output has the same
        /// length as the input.
        /// </summary>
        private IList<double> ConvertTo(int[] source)
        {
            double[] result = new double[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                result[i] = source[i];
            }
            return result;
        }

        /// <summary>
        /// Converts the decimal amounts to double for the chart, element by element, keeping the
        /// order and length.
        /// </summary>
        private IList<double> ConvertTo(decimal[] source)
        {
            double[] result = new double[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                result[i] = (double)source[i];
            }
            return result;
        }

        /// <summary>
        /// Builds one label per period, starting at startDate and stepping by a day, month or year
        /// while its date part is still before endDate, so endDate itself is excluded. Example: Day
        /// from the 1st to the 4th gives three MM-dd labels for the 1st, 2nd and 3rd; Month from
        /// Jan 15 to Mar 10 gives two yy-MM labels, since Mar 15 is past the end. Year labels are
        /// the year number.
        /// </summary>
        private List<string> ConvertTo(SmtOrderAnalyzeKinds kind, DateTime startDate, DateTime endDate)
        {
            List<string> result = new List<string>();
            while (startDate.Date < endDate.Date)
            {
                switch (kind)
                {
                    case SmtOrderAnalyzeKinds.Day:
                        result.Add(startDate.ToString("MM-dd"));
                        startDate = startDate.AddDays(1);
                        break;
                    case SmtOrderAnalyzeKinds.Month:
                        result.Add(startDate.ToString("yy-MM"));
                        startDate = startDate.AddMonths(1);
                        break;
                    case SmtOrderAnalyzeKinds.Year:
                        result.Add(startDate.Year.ToString());
                        startDate = startDate.AddYears(1);
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Reopens the selection dialog; cancelling it here leaves the current charts in place,
        /// unlike on first load.
        /// </summary>
        private void Query_Click(object sender, RoutedEventArgs e)
        {
            LoadDatas();
        }

        #endregion
    }
}
