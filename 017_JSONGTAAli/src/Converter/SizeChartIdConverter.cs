/*
 * Looks up a size chart's model name. values[1] is a long key that, together with the current
 * shop, gives a JSON file path through ProductSizeChart.GetDataPath, and values[0] is the
 * SizeChartId searched in that file. Only Ali shops are read. A non-long key, another shop type or
 * a missing file returns an empty string, while a file with no matching chart returns null.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Data;

namespace JSON.GTA.Ali.Converter
{
    public class SizeChartIdConverter : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {

            if (value[1] is long)
            {
                if (AppContext.CurrentShop.ShopType == ShopType.Ali)
                {
                    // The key is passed as its decimal text.
                    var datapath = ProductSizeChart.GetDataPath(AppContext.CurrentShop, (value[1].ToString()));
                    if (File.Exists(datapath))
                    {
                        string json = File.ReadAllText(datapath);
                        var productSizeCharts = new System.Collections.Generic.List<ProductSizeChart>();
                        if (!string.IsNullOrWhiteSpace(json))
                        {
                            // The file holds a JSON array of charts; a blank file leaves the list
                            // empty, so the search below finds nothing.
                            productSizeCharts.AddRange(JsonConvert.DeserializeObject<ProductSizeChart[]>(json));
                        }
                        if (productSizeCharts != null)
                        {
                            // values[0] must be a boxed long for this unboxing cast to succeed.
                            return productSizeCharts.FirstOrDefault(m => m.SizeChartId == (long)value[0])
                             ?.ModelName;
                        }

                    }
                }
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
