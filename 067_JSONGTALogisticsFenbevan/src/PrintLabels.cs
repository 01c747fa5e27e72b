/*
 * Shows a label-size choice for a fixed set of order ids, then builds a print URL from the stored
 * client account, the ids and the chosen size, hands it to ProcessHelper.OpenUri and closes.
 */
using JSON.GTA.ControlLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace JSON.GTA.Logistics.Fenbevan
{
    /// <summary>
    /// PrintLabels.xaml 的交互逻辑
    /// </summary>
    public partial class PrintLabels : BaseWindow
    {
        /// <summary>
        /// Pairs each size name with a number; this collection is the size list's item source.
        /// </summary>
        static readonly IEnumerable<KeyValuePair<string, int>> PrintType = new KeyValuePair<string, int>[]
        {
            new KeyValuePair<string,int>("A4",3),
             new KeyValuePair<string,int>("10*10",1)
        };
        string[] orderIds;
        public PrintLabels(string[] orderids)
        {
            orderIds = orderids;
            InitializeComponent();

            this.labelSize.ItemsSource = PrintType;
               
        }

        private void Build_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is built or closed when login validation fails.
            if (!Helper.ValidationLogin())
            {
                return;
            }

            string[] user = Helper.GetClientAccount();

            // Null account fields become empty strings before escaping. Ids are joined unescaped,
            // so {"A1","B2"} gives guahao=A1,B2. A size must be selected, because SelectedValue is
            // dereferenced directly.
            string url = $"{Helper.print}?username={Uri.EscapeDataString(user[0] ?? string.Empty)}&password={Uri.EscapeDataString(user[1] ?? string.Empty)}&guahao={ string.Join(",", orderIds)}&e={labelSize.SelectedValue.ToString()}";
            ProcessHelper.OpenUri(url);
            this.Close();
        }
    }
}
