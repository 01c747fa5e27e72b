/*
 * View model behind the LogisticsOrders window, with one RusOrder wrapping each source order. Data
 * loading waits for the owner's Loaded event. Option lists come from a spreadsheet beside the
 * assembly, and the carrier's channel list is fetched through ThreadProxy. Those channels are then
 * mapped onto each order's old shipping way. Submit checks the sender and the order, then posts a
 * create-and-prealert SOAP envelope. On success it stores the tracking number on the source order.
 * Token is read from saved storage when first needed, and every change to it is saved again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Windows;

using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.Xml;
using System.Net;
using JSON.GTA.BLL;

namespace JSON.GTA.Logistics.Ralvivan
{
  internal class ViewModels : INotifyPropertyChanged
  {
    /// <summary>
    /// Handlers are kept in this field through explicit add and remove accessors that use
    /// Delegate.Combine and Delegate.Remove. The field is marked NonSerialized.
    /// </summary>
    [NonSerialized]
    private PropertyChangedEventHandler _propertyChanged;

    /// <summary>
    /// Owning window: its Loaded event starts data loading, and its DialogResult is set to false
    /// when the channel list cannot be obtained.
    /// </summary>
    private LogisticsOrders _owner;
    public event PropertyChangedEventHandler PropertyChanged
    {
      add
      {
        this._propertyChanged = (PropertyChangedEventHandler)Delegate.Combine(this._propertyChanged, value);
      }
      remove
      {
        this._propertyChanged = (PropertyChangedEventHandler)Delegate.Remove(this._propertyChanged, value);
      }
    }

    /// <summary>
    /// Raises PropertyChanged only when a handler is attached; each property setter below calls it
    /// only when the new value differs from the stored one.
    /// </summary>
    protected virtual void OnPropertyChanged(string propertyName)
    {
      if (this._propertyChanged != null)
      {
        this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
    public LogisticsCompany Company
    {
      get;
      private set;
    }

    #region Construct
    /// <summary>
    /// Original orders, kept so MappingWays can collect their distinct old shipping ways.
    /// </summary>
    private ReadOnlyCollection<LogisticsOrder2> SourceDatas;
    ShopType shopType;
    /// <summary>
    /// Each source order becomes a RusOrder built from its Number and the order itself. Work that
    /// needs the window is deferred to its Loaded event.
    /// </summary>
    public ViewModels(LogisticsOrders logisticsOrders, LogisticsCompany company, ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
    {
      _owner = logisticsOrders;
      Company = company;
      SourceDatas = datas;
      shopType = type;
      List<RusOrder> orders = new List<RusOrder>();
      foreach (var item in datas)
      {
        orders.Add(new RusOrder(item.Number, item));
      }
      Datas = new ObservableCollection<RusOrder>(orders);
      //托付
      _owner.Loaded += _owner_Loaded;
    }


    void _owner_Loaded(object sender, RoutedEventArgs e)
    {
      // Ralvivan.xls beside the assembly supplies country, mct and declare-unit options from sheets
      // 0, 4 and 7; when the file is missing those lists stay null.
      var path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Ralvivan.xls");
      if (File.Exists(path))
      {
        using (Stream fs = new FileStream(path, FileMode.Open))
        {
          var book = new HSSFWorkbook(fs);
          CountriyList = GetOptions(book.GetSheetAt(0));
          MctList = GetOptions(book.GetSheetAt(4));
          DeclareUnitList = GetOptions(book.GetSheetAt(7));
        }
      }

      // The channel list is requested even when the spreadsheet is missing, and
      // GetLogisticsWayCallback receives the result.
      JSON.GTA.Utilities.ThreadProxy.Execute<BasicOption[]>(GetLogisticsWays, GetLogisticsWayCallback);
    }

    /// <summary>
    /// A fetch error is shown and closes the window if it is still open. A null channel array
    /// closes it at once, and a valid one becomes ProductList before mapping.
    /// </summary>
    private void GetLogisticsWayCallback(ThreadProxyCallbackResult obj)
    {
      if (obj.HasError)
      {
        MessageBoxHelper.ShowDialogMessage(obj.Error.Message);
        //关闭当前窗体
        if(_owner.IsOpen()) _owner.DialogResult = false;
      }
      else
      {
        var shippingways = (BasicOption[])obj.Result;
        if (shippingways == null) { _owner.DialogResult = false; return; }
        this.ProductList = new ReadOnlyCollection<BasicOption>(shippingways);

        MappingWays();
      }
    }

    public void MappingWays()
    {
        // LogisticsHelper.Mapping receives the distinct old shipping ways and every channel's
        // Chinese name. It returns a lookup from old way to channel name, or null, in which case
        // product codes are left untouched.
        var result = new LogisticsHelper().Mapping(shopType, Company, SourceDatas.Select(s => s.OldLogistics.ShippingWay).Distinct().ToArray(), ProductList.Select(c => c.NameCN).ToArray(), true);
        if (result != null)
        {
            foreach (var daum in Datas)
            {
                // If old way "X" maps to channel name "Y", the order's ProductCode becomes the Id
                // of the first channel named "Y".
                daum.ProductCode = ProductList.First(p => p.NameCN == result[daum.SourceData.OldLogistics.ShippingWay]).Id;
            }
        }
    }

    /// <summary>
    /// Runs on the ThreadProxy worker, raising IsWaiting and WaitMessage for the duration. It reads
    /// the code and name attributes of each child of the first "products" element, and each becomes
    /// a BasicOption whose third value is a single space.
    /// </summary>
    private BasicOption[] GetLogisticsWays()
    {
      IsWaiting = true;
      WaitMessage = JSON.GTA.Lang.LoadingShippingWays;
      List<BasicOption> customerTypes = new List<BasicOption>();
      try
      {
        using (var client = new WebClient())
        {
          string value = Encoding.UTF8.GetString(client.DownloadData(Helper.GetChannelUrl(Company)));

          XmlDocument xmlDoc = new XmlDocument();
          xmlDoc.LoadXml(value);
          foreach (XmlNode node in xmlDoc.GetElementsByTagName("products")[0].ChildNodes)
          {
            string code = node.GetAttributeValue("code");
            string name = node.GetAttributeValue("name");
            customerTypes.Add(new BasicOption(code, name, " "));
          }
        }
        return customerTypes.ToArray();
      }
      catch
      {
        // Any failure during download or parsing is replaced by NotFoundServiceException, so the
        // caller never sees the original error; the finally block still clears the waiting state.
        throw new NotFoundServiceException();
      }
      finally
      {
        IsWaiting = false;
        WaitMessage = string.Empty;
      }
    }

    /// <summary>
    /// Row 0 is skipped as a header, and rows 1 through LastRowNum inclusive are read. With
    /// LastRowNum 3, rows 1, 2 and 3 are read, and missing rows or rows with a blank code column
    /// add nothing. A non-blank emptyNameCN puts an entry with empty code first.
    /// </summary>
    static ReadOnlyCollection<BasicOption> GetOptions(ISheet sheet,string emptyNameCN=null)
    {
      IList<BasicOption> options = new List<BasicOption>();
      if (!string.IsNullOrWhiteSpace(emptyNameCN))
      {
        options.Add(new BasicOption(string.Empty, emptyNameCN, string.Empty));
      }
      if (sheet != null)
      {
        for (int r = 1; r <= sheet.LastRowNum; r++)
        {
          var row = sheet.GetRow(r);
          if (row == null) continue;
          var itemCode = GetCellValue(row, 0);
          var nameCN = GetCellValue(row, 1);
          var nameEN = GetCellValue(row, 2);
          if (!string.IsNullOrWhiteSpace(itemCode))
          {

            options.Add(new BasicOption(itemCode, nameCN, nameEN));
          }
        }
      }
      return new ReadOnlyCollection<BasicOption>(options);
    }

    #endregion

    #region Public Property

    public ReadOnlyCollection<BasicOption> CountriyList
    {
      get;
      private set;
    }

    ReadOnlyCollection<BasicOption> _productlist;
    public ReadOnlyCollection<BasicOption> ProductList
    {
      get { return _productlist; }
      set
      {
        if (_productlist != value)
        {
          _productlist = value;
          this.OnPropertyChanged("ProductList");
        }
      }
    }

    ReadOnlyCollection<BasicOption> mctlist;
    public ReadOnlyCollection<BasicOption> MctList
    {
      get { return mctlist; }
      set
      {
        if (mctlist != value)
        {
          mctlist = value;

          this.OnPropertyChanged("MctList");
        }
      }
    }

    /// <summary>
    /// Returns the static list held by RusOrder, so every view model shares the same insurance
    /// entries.
    /// </summary>
    public List<Map> InsureTypes
    {
      get { return RusOrder.InsureTypes; }
    }
    ReadOnlyCollection<BasicOption> declareUnitList;

    public ReadOnlyCollection<BasicOption> DeclareUnitList
    {
      get { return declareUnitList; }
      set
      {
        if (declareUnitList != value)
        {
          declareUnitList = value;

          this.OnPropertyChanged("DeclareUnitList");
        }
      }
    }

    public ObservableCollection<RusOrder> Datas
    {
      get;
      private set;
    }

    #endregion

    #region Helper
    /// <summary>
    /// Returns null for a missing cell; otherwise it uses the cell's own ToString text, so numeric
    /// cells come back as their displayed string.
    /// </summary>
    static string GetCellValue(IRow row, int cellIndex)
    {
      var cell = row.GetCell(cellIndex);
      if (cell != null)
      {
        return cell.ToString();
      }
      return null;
    }


    string _waitMessage;
    public string WaitMessage
    {
      get
      {
        return _waitMessage;
      }
      set
      {
        if (_waitMessage != value)
        {
          _waitMessage = value;
          this.OnPropertyChanged("WaitMessage");
        }
      }
    }

    bool _isWaiting;
    public bool IsWaiting
    {
      get
      {
        return _isWaiting;
      }
      set
      {
        if (_isWaiting != value)
        {
          _isWaiting = value;
          this.OnPropertyChanged("IsWaiting");
        }
      }
    }


    /// <summary>
    /// Keeps IsWaiting raised only for the duration of one Submit call.
    /// </summary>
    internal bool SubmitSingle(RusOrder order)
    {
      IsWaiting = true;
      bool result = Submit(order);
      IsWaiting = false;
      return result;
    }

    bool Submit(RusOrder order)
    {
      // Assigning Token also saves it through its setter, so this lazy load writes the saved
      // account back.
      if (string.IsNullOrWhiteSpace(Token))
      {
        Token = Helper.GetAccount(Company)[0];
      }
      // Sender problems are checked before the order's own Error, and the request is sent only
      // when both are blank. Otherwise the first non-blank message becomes ErrorMessage.
      string err = VerifySender();
      if (string.IsNullOrWhiteSpace(err))
      {
        err = order.Error;
        if (string.IsNullOrWhiteSpace(err))
        {
          string postData = GetPostXmlData(order);
          using (var client = new System.Net.WebClient())
          {
            client.Headers.Add("Content-Type", "application/x-www-form-urlencoded;charset=utf-8");

            try
            {
              string value = Encoding.UTF8.GetString(
                  client.UploadData(Helper.GetEstSeverice(Company), "POST", Encoding.UTF8.GetBytes(postData)));

              XmlDocument xmlDoc = new XmlDocument();
              xmlDoc.LoadXml(value);
              if (xmlDoc.GetElementInnerText("ack") == "Success")
              {
                //获得物流查询单号
                string num = xmlDoc.GetElementInnerText("trackingNumber");
                double totalWeight = 0;
                foreach (var product in order.ContainProducts)
                {
                  totalWeight += product.UnitPrice*product.DeclarePieces;
                }
                order.SourceData.NewLogistics = new LogisticsResult2(num, GetShippingWay(order.ProductCode),totalWeight);
                order.IsSubmitted = true;
                return true;
              }
              // On any ack other than "Success", the first "errors" element's text becomes
              // ErrorMessage. If the request throws, the message is shown in a dialog, and
              // ErrorMessage gets the blank err left from the earlier checks.
              err = xmlDoc.GetElementsByTagName("errors")[0].InnerText;
            }
            catch(Exception ex){
              MessageBoxHelper.ShowDialogMessage(ex.Message);
            }
          }
        }
      }
      order.ErrorMessage = err;

      return false;
    }

    /// <summary>
    /// Element order follows the service's argument layout, with one declareInvoice block per
    /// contained product. Values go through EscapeXml, while numbers use default ToString.
    /// </summary>
    private string GetPostXmlData(RusOrder order)
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\">");
      sb.Append("<s:Body xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
      sb.Append("<createAndPreAlertOrderService xmlns=\"entity.orderonline.api.fpx\">");
      sb.Append("<arg0 xmlns=\"\">" + EscapeXml(Token) + "</arg0>");
      sb.Append("<arg1 xmlns=\"\">");
      sb.Append("<cargoCode>P</cargoCode>");
      sb.Append("<city>" + EscapeXml(order.City) + "</city>");
      sb.Append("<consigneeName>" + EscapeXml(order.ConsigneeName) + "</consigneeName>");
      sb.Append("<consigneePostCode>" + EscapeXml(order.ConsigneePostCode) + "</consigneePostCode>");
      sb.Append("<consigneeTelephone>" + EscapeXml(order.ConsigneeTelephone) + "</consigneeTelephone>");
      sb.Append("<customerWeight>" + order.CustomerWeight.ToString() + "</customerWeight>");
      foreach (var invoke in order.ContainProducts)
      {
        sb.Append("<declareInvoice>");
        sb.Append("<declareNote>" + EscapeXml(invoke.DeclareNote) + "</declareNote>");
        sb.Append("<declarePieces>" + invoke.DeclarePieces.ToString() + "</declarePieces>");
        sb.Append("<declareUnitCode>" + EscapeXml(invoke.DeclareUnitCode) + "</declareUnitCode>");
        sb.Append("<name>" + EscapeXml(invoke.Name) + "</name>");
        sb.Append("<unitPrice>" + invoke.UnitPrice.ToString() + "</unitPrice>");
        sb.Append("<eName>" + EscapeXml(invoke.EName) + "</eName>");
        sb.Append("</declareInvoice>");
      }
      sb.Append("<destinationCountryCode>" + EscapeXml(order.Country) + "</destinationCountryCode>");
      sb.Append("<mctCode>" + EscapeXml(order.MctCode) + "</mctCode>");
      sb.Append("<orderNo>" + EscapeXml(order.OrderNo) + "</orderNo>");

      // Insurance elements are sent only when the chosen insurance Value is not "NO". InsurValue
      // uses "0.##", so 12.5 is sent as "12.5" and 3 as "3".
      if (order.InsurType.Value != "NO")
      {
        sb.Append("<insurType>" + EscapeXml(order.InsurType.Value) + "</insurType>");
        sb.Append("<insurValue>" + order.InsurValue.ToString("0.##") + "</insurValue>");
      }

      sb.Append("<prealertintegrationtype>YOUR_PREALERT_INTEGRATION_TYPE</prealertintegrationtype>");
      sb.Append("<productCode>" + EscapeXml(order.ProductCode) + "</productCode>");
      // GetSender is called again here; Submit reaches this method only after VerifySender has
      // confirmed that a sender exists.
      var sender = GetSender();
      sb.Append("<shipperAddress>" + EscapeXml(sender.Street) + "</shipperAddress>");
      sb.Append("<shipperCity>" + EscapeXml(sender.City) + "</shipperCity>");
      sb.Append("<shipperName>" + EscapeXml(sender.Name) + "</shipperName>");
      sb.Append("<shipperStateOrProvince>" + EscapeXml(sender.Province) + "</shipperStateOrProvince>");
      sb.Append("<shipperPostCode>" + EscapeXml(sender.Zip) + "</shipperPostCode>");
      // Mobile is preferred, and Tel is used when Mobile is blank; VerifySender requires at least
      // one of them.
      if (!string.IsNullOrWhiteSpace(sender.Mobile))
      {
        sb.Append("<shipperTelephone>" + EscapeXml(sender.Mobile) + "</shipperTelephone>");
      }
      else
      {
        sb.Append("<shipperTelephone>" + EscapeXml(sender.Tel) + "</shipperTelephone>");
      }
      sb.Append("<stateOrProvince>" + EscapeXml(order.Province) + "</stateOrProvince>");
      sb.Append("<street>" + EscapeXml(order.Street) + "</street>");
      sb.Append("</arg1></createAndPreAlertOrderService></s:Body></s:Envelope>");
      return sb.ToString();
    }

    private static string EscapeXml(string value)
    {
      // Ampersands are replaced with spaces before escaping, so "A&B" is sent as "A B", not
      // "A&amp;B".
      return value == null ? null : SecurityElement.Escape(value.Replace("&", " "));
    }

    private string GetShippingWay(string p)
    {
      // Maps a channel Id back to its Chinese name, which is recorded as the new shipping way on
      // success.
      return ProductList.FirstOrDefault(s => s.Id == p).NameCN;
    }

    /// <summary>
    /// Collects one message per missing sender field and joins them with newlines. An empty result
    /// means the sender is complete, and a missing sender gives a single message.
    /// </summary>
    private string VerifySender()
    {
      var sender = GetSender();

      List<string> list = new List<string>();
      if (sender == null)
      {
        list.Add(lang.SenderNotNull);
      }
      else
      {
        if (string.IsNullOrWhiteSpace(sender.Name))
        {
          list.Add(lang.SenderNameNotNull);
        }
        if (string.IsNullOrWhiteSpace(sender.Mobile) && string.IsNullOrWhiteSpace(sender.Tel))
        {
          list.Add(lang.SenderPhoneNotNull);
        }
        if (string.IsNullOrWhiteSpace(sender.Province))
        {
          list.Add(lang.SenderProvinceNotNull);
        }
        if (string.IsNullOrWhiteSpace(sender.City))
        {
          list.Add(lang.SenderCityNotNull);
        }
        if (string.IsNullOrWhiteSpace(sender.Street))
        {
          list.Add(lang.SenderStreetNotNull);
        }
      }
      return string.Join(Environment.NewLine, list);
    }

    internal void SetSender()
    {
      SenderSetter.ShowDialog(_owner);
    }

    /// <summary>
    /// Returns null when the current shop has no default from-address. Otherwise it returns the
    /// Addresser whose ID matches it, or null if there is none.
    /// </summary>
    private Addresser GetSender()
    {
      if (AppContext.CurrentShop.DefaultFromAddress == null) return null;
      return AddresserBLL.EnsureInstance().Addressers.FirstOrDefaultForThread(item => item.ID == AppContext.CurrentShop.DefaultFromAddress.Value);
    }

    string _token;
    public string Token
    {
      get { return _token; }
      // Each change is saved as a one-element array, the shape GetAccount accepts when the token
      // is read back.
      set { if (_token != value)
      {
        _token = value;
        this.OnPropertyChanged("Token");
        LogisticsClientHelper.Save(Company, new string[] { value });
      } }

    }

    #endregion

    /// <summary>
    /// Orders are submitted one after another, and the return value reflects only the last order.
    /// An empty array returns false.
    /// </summary>
    internal bool SubmitAll(RusOrder[] orders)
    {
      bool result = false;
      IsWaiting = true;
      foreach (var item in orders)
      {
          result = Submit(item);
      }
      IsWaiting = false;
      return result;
    }

    /// <summary>
    /// Prompts when forced or when no token is set, showing the current token in the dialog. Blank
    /// input returns false and leaves Token unchanged, while an existing token with no force
    /// returns true without prompting.
    /// </summary>
    internal bool InputToken(bool isForce=false)
    {
      //是否强制输入
      if (isForce || string.IsNullOrWhiteSpace(Token))
      {
        string token = InputTokenDialog.ShowDialog(Company, Token);
        if (!string.IsNullOrWhiteSpace(token))
        {
          Token = token;
          return true;
        }
        return false;
      }
      return true;
    }
  }
}
