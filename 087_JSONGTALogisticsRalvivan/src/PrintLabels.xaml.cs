/*
 * Label-printing dialog for a set of order codes. The constructor fills the label-type list and
 * selects its first entry. Build_Click checks the token, then hands GetLable to ThreadProxy with
 * the token, the chosen type and the checkbox state. GetLable only builds a print URL, and
 * GetLableCallback opens that URL and closes the dialog with a true result.
 */
using System.Windows;
using System.Collections.Generic;

using JSON.GTA.Utilities;
using JSON.GTA.ControlLibrary;
using System.Net;

namespace JSON.GTA.Logistics.Ralvivan
{
  /// <summary>
  /// PrintLabels.xaml 的交互逻辑
  /// </summary>
  public partial class PrintLabels : BaseWindow
  {
    #region Construct
    string[] OrderIds;
    public LogisticsCompany Company;

    public PrintLabels(string[] orderids, LogisticsCompany company)
    {
      Company = company;
      InitializeComponent();
      this.OrderIds = orderids;
      labelSize.ItemsSource = GetPrintType();
      labelSize.SelectedIndex = 0;
    }

    /// <summary>
    /// Each entry pairs a display caption with the type value that GetLable checks; only "peihuo"
    /// changes the URL it builds.
    /// </summary>
    private IEnumerable<KeyValuePair<string, string>> GetPrintType()
    {
      //面单标签+商品报关标签、面单标签、商品报关标签
      return new List<KeyValuePair<string, string>>() {
                new KeyValuePair<string,string>("面单标签+商品报关标签","all"),
                new KeyValuePair<string,string>("面单标签","tracks"),
                new KeyValuePair<string,string>("商品报关标签","customs"),
                new KeyValuePair<string,string>("配货单","peihuo"),
            };
    }
    #endregion
    private void Build_Click(object sender, RoutedEventArgs e)
    {
      this.IsShowProgressBar=true;
      this.ProgressMessage="正在获取打印标签……";
      if (Helper.ValidationLogin(Company))
      {
        // GetLable runs through ThreadProxy with the first saved token, the selected type value
        // and the checkbox state, and GetLableCallback receives its return value.
        ThreadProxy.Execute<string, string, bool, string>(GetLable, Helper.GetAccount(Company)[0], labelSize.SelectedValue.ToString(),
            pInfo.IsChecked == true, GetLableCallback);
        return;
      }
      MessageBoxHelper.ShowMessage("请先输入账号Token后再试！");
      
    }
    
    /// <summary>
    /// An error is shown without closing the dialog; a non-null result is opened as a URI and ends
    /// the dialog with DialogResult true.
    /// </summary>
    private void GetLableCallback(ThreadProxyCallbackResult obj)
    {
      IsShowProgressBar = false;
      if (obj.HasError)
      {
        MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
      }
      else if (obj.Result!=null) {
        LogisticsClientHelper.OpenUri(obj.Result.ToString());
        this.DialogResult = true;
      }
    }

    /// <summary>
    /// For any type except "peihuo", the multiple-print URL is built with printWhich=all, and a
    /// ticked checkbox adds printPeihuo=Y. Order codes are joined with commas, so {"A1","B2"}
    /// becomes orderCode=A1,B2.
    /// </summary>
    private string GetLable(string str, string type, bool isPeihuo)
    { 
      using (WebClient client = new WebClient())
      {
        try
        {
          client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
          if (type != "peihuo")
          {
            var data = string.Format(Helper.MultPrintUrl + "?token={0}&orderCode={1}&printMode=v&printWhich=all", str, string.Join(",", OrderIds));
            if (isPeihuo) data += "&printPeihuo=Y";
            return data;
          }
          else
          {
            return string.Format(Helper.PeihuoPrintUrl + "?token={0}&orderCode={1}", str, string.Join(",", OrderIds));
          }
          
        }
        catch (System.Exception ex)
        {
          throw new System.Exception(ex.Message);
        }
      }
    }
  }
}
