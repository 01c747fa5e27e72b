/*
 * A WPF window that shows a deposit figure, the characters used, and a per-month breakdown of
 * translated character counts. The constructor fills two text fields from its arguments, then
 * fetches every summary record through ReadData. GetData groups those records into the current
 * month and the two months before it. The result is bound to a data grid. ReadData and
 * SelectEveryDayDetails share the same retry loop around the SDK client.
 */
namespace JSON.GTA.ControlLibrary {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using global::GTA.AliTranslate.Models;
    using global::GTA.AliTranslate.Models.Enums;
    using JSON.GTA.API.Contract;
    using JSON.GTA.BasicLibrary;
    using JSON.GTA.MelroDexSDK;
    
    
    /// <summary>
    /// UsageDetails
    /// </summary>
    public partial class UsageDetails : BaseWindow {
        
        /// <summary>
        /// The first argument is a numeric deposit amount shown in units of ten thousand (万); model
        /// supplies the characters used and may be null. Any exception while filling the fields,
        /// fetching or grouping is caught and shown in a message box, so the window is still
        /// created.
        /// </summary>
        public UsageDetails(double userDepositModel, UserDepositModel model) {
            this.InitializeComponent();
            try {

                // A positive deposit gets the 万 suffix, so 5 shows as "5万".
                if (userDepositModel > 0) {
                    
                    this.DepositCharater.Text = userDepositModel + "万";
                    this.depositCharater.Text = (model != null ? model.CharactersUsed : null) + "";
                } else { 
                
                    // Zero or a negative deposit is shown as the bare number with no suffix, so 0
                    // shows as "0".
                    this.DepositCharater.Text = userDepositModel.ToString();
                }
                // This block always sets depositCharater last. A null model and a model with no
                // characters used both show "0".
                if (model != null)
                {
                    if (model.CharactersUsed > 0)
                    {
                        // Divides the character count by 10000 to express it in 万. For example,
                        // 12345 characters gives 1.2345 and shows "1.2345万", and 123456 gives
                        // 12.3456.
                        double Charater = Convert.ToInt32(model.CharactersUsed) * 1.0 / 10000;
                        string chp = Charater.ToString("0.0000");
                        double charater = 0;
                        double.TryParse(chp, out charater);
                        this.depositCharater.Text = Charater + "万";
                    }
                    else {
                        this.depositCharater.Text = (0).ToString();
                    }
                   
                }
                else {
                    this.depositCharater.Text = (0).ToString();
                }

                // DateTime.Today drops the time of day. The next line moves to day 1 of the
                // current month, and GetData builds all three of its month windows from that
                // anchor.
                var curttimeday = DateTime.Today;   //当前日期;

                var month = new DateTime(curttimeday.Year, curttimeday.Month, 1);  //第一天
                // Fetches every summary record for the account. It retries up to three times and
                // throws if all attempts fail; the constructor's catch then shows the message.
                var details = ReadData(HwApiHelper.loginApi, JSON.GTA.AppContext.AccountId);
                BasketCollection basketCollection = new BasketCollection();

                // GetData returns null if grouping throws. Binding null leaves the grid with no
                // rows rather than failing here.
                basketCollection = GetData(details, month);
               int RowHeight = 28;
                // With RowHeight 28, each projected item carries 28 × 4 = 112 as its third value.
                var list = basketCollection.Select(x => new aa<double, string,int>(x.CountCharacter,x.CountTime , RowHeight * 4));
            
                basketNameDataGrid.ItemsSource = basketCollection;
                
            }
            catch (Exception ex)
            {
                
                MessageBoxHelper.ShowMessage(ex.Message);
            }
        }
        /// <summary>
        /// 得到数据
        /// </summary>
        /// <param name="translationDetails"></param>
        /// <returns></returns>
        private BasketCollection GetData(List<SummaryModel> translationDetails,DateTime month)
        {
            try
            {
                // The windows are half-open, from day 1 of a month up to but not including day 1
                // of the next. A record stamped exactly at midnight on day 1 therefore falls in
                // the later month, and records outside the three months are ignored.
                var OnemonthDetails = translationDetails.FindAll(x => x.Time >= Convert.ToDateTime(month.AddMonths(-2)) && x.Time < Convert.ToDateTime(month.AddMonths(-1)));   //第一个月;
                var twomonthDetails = translationDetails.FindAll(x => x.Time >= Convert.ToDateTime(month.AddMonths(-1)) && x.Time < Convert.ToDateTime(month.AddMonths(0)));   //第二个月;
                var threemonthDetails = translationDetails.FindAll(x => x.Time >= Convert.ToDateTime(month.AddMonths(0)) && x.Time < Convert.ToDateTime(month.AddMonths(1)));    //第三个月;

                //得出当月统计;
                BasketCollection basket = new BasketCollection();
                SelectTime Threemonth = new SelectTime();
                // The label is year and month joined by a hyphen, with no zero padding, so March
                // reads "YYYY-3".
                Threemonth.CountTime = month.AddMonths(0).Year + "-" + month.AddMonths(0).Month;
                var ThreeAllQuantity = 0;
                if (threemonthDetails.Count > 0)
                {
                    // The total covers every record in the month, including types that match none
                    // of the five buckets below. The per-type counts can therefore add up to less
                    // than the total.
                    ThreeAllQuantity = threemonthDetails.Sum(x => x.Quantity);   //总字符数;
                }
                // Each bucket starts at 0 and stays 0 when no record of its type exists in the
                // month.
                var ThreeByHandQuantity = 0;
                var ThreeByDictionaryQuantity = 0;
                var ThreeByTaobaoQuantity = 0; 
                var ThreeByMemoryQuantity = 0;
                var ThreeByCorrectQuantity = 0;
                if (threemonthDetails.Where(x => x.Type == TranslateEnum.TranslateByHand).Count() > 0)
                {
                    ThreeByHandQuantity = threemonthDetails.Where(x => x.Type == TranslateEnum.TranslateByHand).Sum(x => x.Quantity);  //人工;
                }
                // Two types are merged into one dictionary bucket. The module added later stores
                // the merged count under the first of the two.
                if (threemonthDetails.Where(x => x.Type == TranslateEnum.WordByAli || x.Type == TranslateEnum.WordByTotal).Count() > 0)
                {
                    ThreeByDictionaryQuantity = threemonthDetails.Where(x => x.Type == TranslateEnum.WordByAli || x.Type == TranslateEnum.WordByTotal).Sum(x => x.Quantity); //词典;  
                }
                if (threemonthDetails.Where(x => x.Type == TranslateEnum.TaobaoTranslate).Count() > 0)
                {
                    ThreeByTaobaoQuantity = threemonthDetails.Where(x => x.Type == TranslateEnum.TaobaoTranslate).Sum(x => x.Quantity);   //取值区;
                }
                if (threemonthDetails.Where(x => x.Type == TranslateEnum.WordByMemory).Count() > 0)
                {
                    ThreeByMemoryQuantity = threemonthDetails.Where(x => x.Type == TranslateEnum.WordByMemory).Sum(x => x.Quantity);  //记忆区;
                }
                if (threemonthDetails.Where(x => x.Type == TranslateEnum.BlastingMachine).Count() > 0)
                {
                    ThreeByCorrectQuantity = threemonthDetails.Where(x => x.Type == TranslateEnum.BlastingMachine).Sum(x => x.Quantity);   //修正区;
                }
                // Converts the month total to 万, rounded to four decimals through a
                // format-and-parse step. For example, 123 gives 0.0123 and 123456 gives 12.3456.
                // An int sum can have at most four decimals after dividing by 10000, so the round
                // trip keeps the exact value. LINQ's int Sum throws on overflow, which ends in the
                // catch below.
                double Character = Convert.ToInt32(ThreeAllQuantity) * 1.0 / 10000;
                string chp = Character.ToString("0.0000");
                double charater = 0;
                double.TryParse(chp, out charater);
                Threemonth.CountCharacter = charater;   //本月字符数;
              
                // Per-type entries are always added in the same five-type order, each carrying the
                // raw (unscaled) count and day 1 of its month.
                Threemonth.Add(new TranslateModule(TranslateEnum.TranslateByHand, ThreeByHandQuantity, month.AddMonths(0)));
                Threemonth.Add(new TranslateModule(TranslateEnum.WordByAli, ThreeByDictionaryQuantity, month.AddMonths(0)));
                Threemonth.Add(new TranslateModule(TranslateEnum.TaobaoTranslate, ThreeByTaobaoQuantity, month.AddMonths(0)));
                Threemonth.Add(new TranslateModule(TranslateEnum.WordByMemory, ThreeByMemoryQuantity, month.AddMonths(0)));
                Threemonth.Add(new TranslateModule(TranslateEnum.BlastingMachine, ThreeByCorrectQuantity, month.AddMonths(0)));
                // The current month is added first, so it is the first row in the grid.
                basket.Add(Threemonth);


                //上一个月份;
                SelectTime twomonth = new SelectTime();
                // Same steps as the current month, shifted back one month.
                twomonth.CountTime = month.AddMonths(-1).Year + "-" + month.AddMonths(-1).Month;
                var twoAllQuantity = 0;
                if (twomonthDetails.Count > 0)
                {
                    twoAllQuantity = twomonthDetails.Sum(x => x.Quantity);  //总字符数;
                }
                var twoByHandQuantity = 0;
                var twoByDictionaryQuantity = 0;
                var twoByTaobaoQuantity = 0;
                var twoByMemoryQuantity = 0;
                var twoByCorrectQuantity = 0;
                if (twomonthDetails.Where(x => x.Type == TranslateEnum.TranslateByHand).Count() > 0)
                {
                    twoByHandQuantity = twomonthDetails.Where(x => x.Type == TranslateEnum.TranslateByHand).Sum(x => x.Quantity);  //人工;
                }
                if (twomonthDetails.Where(x => x.Type == TranslateEnum.WordByAli || x.Type == TranslateEnum.WordByTotal).Count() > 0)
                {
                    twoByDictionaryQuantity = twomonthDetails.Where(x => x.Type == TranslateEnum.WordByAli || x.Type == TranslateEnum.WordByTotal).Sum(x => x.Quantity); //词典;  
                }
                if (twomonthDetails.Where(x => x.Type == TranslateEnum.TaobaoTranslate).Count() > 0)
                {
                    twoByTaobaoQuantity = twomonthDetails.Where(x => x.Type == TranslateEnum.TaobaoTranslate).Sum(x => x.Quantity);   //取值区;
                }
                if (twomonthDetails.Where(x => x.Type == TranslateEnum.WordByMemory).Count() > 0)
                {
                    twoByMemoryQuantity = twomonthDetails.Where(x => x.Type == TranslateEnum.WordByMemory).Sum(x => x.Quantity);  //记忆区;
                }
                if (twomonthDetails.Where(x => x.Type == TranslateEnum.BlastingMachine).Count() > 0)
                {
                    twoByCorrectQuantity = twomonthDetails.Where(x => x.Type == TranslateEnum.BlastingMachine).Sum(x => x.Quantity);    //修正区;
                }
                double Charactertwo = Convert.ToInt32(twoAllQuantity) * 1.0 / 10000;
                string chptwo = Charactertwo.ToString("0.0000");
                double charatertwo = 0;
                double.TryParse(chptwo, out charatertwo);
                // Unlike the current month, the previous month's counts use the same scaling, e.g.
                // 50000 characters becomes 5.
                twomonth.CountCharacter = charatertwo;
               
                twomonth.Add(new TranslateModule(TranslateEnum.TranslateByHand, twoByHandQuantity, month.AddMonths(-1)));
                twomonth.Add(new TranslateModule(TranslateEnum.WordByAli, twoByDictionaryQuantity, month.AddMonths(-1)));
                twomonth.Add(new TranslateModule(TranslateEnum.TaobaoTranslate, twoByTaobaoQuantity, month.AddMonths(-1)));
                twomonth.Add(new TranslateModule(TranslateEnum.WordByMemory, twoByMemoryQuantity, month.AddMonths(-1)));
                twomonth.Add(new TranslateModule(TranslateEnum.BlastingMachine, twoByCorrectQuantity, month.AddMonths(-1)));
                basket.Add(twomonth);


                //上上个月份;
                SelectTime Onemonth = new SelectTime();
                // Same steps again, for the month two back from the anchor, which becomes the last
                // row.
                Onemonth.CountTime = month.AddMonths(-2).Year + "-" + month.AddMonths(-2).Month;
                var oneAllQuantity = 0;
                if (OnemonthDetails.Count > 0)
                {
                    oneAllQuantity = OnemonthDetails.Sum(x => x.Quantity);  //总字符数;

                }
                var oneByHandQuantity = 0;
                var oneByDictionaryQuantity = 0;
                var oneByTaobaoQuantity = 0;
                var oneByMemoryQuantity = 0;
                var oneByCorrectQuantity = 0;

                if (OnemonthDetails.Where(x => x.Type == TranslateEnum.TranslateByHand).Count() > 0)
                {
                    oneByHandQuantity = OnemonthDetails.Where(x => x.Type == TranslateEnum.TranslateByHand).Sum(x => x.Quantity);  //人工;
                }
                if (OnemonthDetails.Where(x => x.Type == TranslateEnum.WordByAli || x.Type == TranslateEnum.WordByTotal).Count() > 0)
                {
                    oneByDictionaryQuantity = OnemonthDetails.Where(x => x.Type == TranslateEnum.WordByAli || x.Type == TranslateEnum.WordByTotal).Sum(x => x.Quantity); //词典;
                }
                if (OnemonthDetails.Where(x => x.Type == TranslateEnum.TaobaoTranslate).Count() > 0)
                {
                    oneByTaobaoQuantity = OnemonthDetails.Where(x => x.Type == TranslateEnum.TaobaoTranslate).Sum(x => x.Quantity);   //取值区;
                }
                if (OnemonthDetails.Where(x => x.Type == TranslateEnum.WordByMemory).Count() > 0)
                {
                    oneByMemoryQuantity = OnemonthDetails.Where(x => x.Type == TranslateEnum.WordByMemory).Sum(x => x.Quantity);  //记忆区;
                }
                if (OnemonthDetails.Where(x => x.Type == TranslateEnum.BlastingMachine).Count() > 0)
                {
                    oneByCorrectQuantity = OnemonthDetails.Where(x => x.Type == TranslateEnum.BlastingMachine).Sum(x => x.Quantity);   //修正区;
                }
                double Characterone = Convert.ToInt32(oneAllQuantity) * 1.0 / 10000;
                string chpone = Characterone.ToString("0.0000");
                double charateroen = 0;
                double.TryParse(chpone, out charateroen);
                Onemonth.CountCharacter = charateroen;
               
                Onemonth.Add(new TranslateModule(TranslateEnum.TranslateByHand, oneByHandQuantity, month.AddMonths(-2)));
                Onemonth.Add(new TranslateModule(TranslateEnum.WordByAli, oneByDictionaryQuantity, month.AddMonths(-2)));
                Onemonth.Add(new TranslateModule(TranslateEnum.TaobaoTranslate, oneByTaobaoQuantity, month.AddMonths(-2)));
                Onemonth.Add(new TranslateModule(TranslateEnum.WordByMemory, oneByMemoryQuantity, month.AddMonths(-2)));
                Onemonth.Add(new TranslateModule(TranslateEnum.BlastingMachine, oneByCorrectQuantity, month.AddMonths(-2)));
                basket.Add(Onemonth);

                return basket;
            }
            catch (Exception)
            {

                // Any exception while grouping, including an int overflow in Sum, produces null
                // instead of a partial collection.
                return null;
            }

          
        }
        /// <summary>
        /// Calls SelectAllDetails with up to three attempts in total. After each of the first two
        /// failures it calls Token on the same client and loops again. Tracing TryC: a failure at 1
        /// moves it to 2, a failure at 2 moves it to 3, and a failure at 3 throws. That makes three
        /// calls and two Token calls.
        /// </summary>
        public static List<SummaryModel> ReadData(string url, int userId)
        {
            int TryC = 1;
            var hwApiHelper = MelroDexSDKApi.CreateInstance();
            do
            {
                try
                {
                    // A successful call returns at once and leaves the loop.
                    return hwApiHelper.SelectAllDetails();            //查询所有;
                }
                catch (Exception ex)
                {
                    if (TryC < 3)
                    {
                        TryC++;
                        // Token runs before the retry, on the same client instance, so the next
                        // attempt uses whatever state Token leaves behind.
                        hwApiHelper.Token();
                        
                        continue;
                    }
                    // The final error is rethrown as a plain Exception that carries only the
                    // message, so callers cannot catch it by its original type.
                    throw new Exception(ex.Message);
                }
            } while (true);
        }
        /// <summary>
        /// Same three-attempt loop as ReadData, but it asks for the records of one translation type
        /// at the given time. The type and time are passed through unchanged on every attempt.
        /// </summary>
        public static List<SummaryModel> SelectEveryDayDetails(string url, int userId ,TranslateEnum translateEnum, DateTime time)
        {
            int TryC = 1;
            var hwApiHelper = MelroDexSDKApi.CreateInstance();
            do
            {
                try
                {
                    return hwApiHelper.SelectEveryDayDetails( translateEnum,time);
                }
                catch (Exception ex)
                {
                    if (TryC < 3)
                    {
                        TryC++;
                        // As in ReadData, Token is called before each retry and the loop
                        // continues.
                        hwApiHelper.Token();
                        continue;
                    }
                    // After the third failure only the message survives, wrapped in a new
                    // Exception.
                    throw new Exception(ex.Message);
                }
            } while (true);
        }
    }
}
