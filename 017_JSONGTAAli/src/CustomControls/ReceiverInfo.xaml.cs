/*
 * Shows one order's receiver address and lets the user edit, copy, paste or restore it. The Source
 * dependency property hands the order to a private ViewModel as ReadData. Starting an edit builds
 * a DataInfo copy (WriteData) from that order, optionally overlaid with receiver details fetched
 * by Oaid, and turns IsRead off. Ending an edit compares WriteData with ReadData, validates it
 * through DataInfo's IDataErrorInfo rules, saves it with MSOrderBLL.UpdateContact, then adds or
 * removes order marks according to the shop's settings. The copy handlers put a readable text
 * block or a byte-encoded JSON form on the clipboard, and the paste handler reads that byte form
 * back into WriteData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.API;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using static JSON.GTA.Lang;
using JSON.GTA.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Formats = JSON.GTA.Logistics.Formats;

namespace JSON.GTA.Ali.CustomControls
{
    /// <summary>
    /// ReceiverInfo.xaml 的交互逻辑
    /// </summary>
    public partial class ReceiverInfo : UserControl
    {
        /// <summary>
        /// Source Dependency Property
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(AliOrder), typeof(ReceiverInfo),
                new PropertyMetadata(null, OnSourceChanged));

        /// <summary>
        /// Gets or sets the Source property.  
        /// </summary>
        public AliOrder Source
        {
            // Reads the dependency property value. A new order set here reaches the view model
            // only through OnSourceChanged, which copies it into ReadData.
            get { return (AliOrder)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Source Changed
        /// </summary>
        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ReceiverInfo)d)._viewModel.ReadData = e.NewValue as AliOrder;
        }

        /// <summary>
        /// Created only at runtime, so it stays null in the designer. Every click handler and
        /// OnSourceChanged read it, and each new Source replaces its ReadData.
        /// </summary>
        private readonly ViewModel _viewModel;

        public ReceiverInfo()
        {
            InitializeComponent();
            // In design mode no view model exists, so the designer keeps whatever
            // InitializeComponent produced.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // The control's Content becomes the view model object itself, replacing the
                // content InitializeComponent set. The same instance is also kept in _viewModel
                // for the handlers.
                Content = _viewModel = new ViewModel();
            }
        }

        private void beginEdit_Click(object sender, RoutedEventArgs e)
        {

            // Archived orders may not be edited, so they get a message and no edit state is
            // created.
            if (Source.IsArchive == false)
            {
                progressBar.IsShow = true;

                // BeginEdit runs as the ThreadProxy work item. The result callback hides the
                // progress bar and shows any error, including the one BeginEdit rethrows after an
                // Oaid lookup fails.
                ThreadProxy.Execute(() =>
                {
                    _viewModel.BeginEdit();
                },
                    result =>
                    {
                        progressBar.IsShow = false;
                        if (result.HasError)
                        {
                            MessageBoxHelper.ShowMessage(result.Error);
                        }
                    },
                    null);
            }
            else
            {
                MessageBoxHelper.ShowMessage(lang.OrderArchiveNotOperate);
            }
        }

        private void saveEdit_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.EndEdit(true);
        }

        private void cancelEdit_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.EndEdit(false);
        }

        private void CopyAddress_Click(object sender, RoutedEventArgs e)
        {
            // Builds a plain-text block with one "Label: value" line per field. Contact name and
            // address are always written. ZIP, mobile, tel and DutyCpf lines appear only when that
            // field is not blank.
            StringBuilder sb = new StringBuilder();
            sb.Append("Contact Name: ").AppendLine(Source.ContactName);
            sb.Append("Address: ").AppendLine(Source.Address);
            if (!string.IsNullOrWhiteSpace(Source.ZIP))
            {
                sb.Append("Zip Code: ").AppendLine(Source.ZIP);
            }
            if (!string.IsNullOrWhiteSpace(Source.Mobile))
            {
                // The phone country prefix and the mobile number are joined by one space, for
                // example "7 9001234567".
                sb.Append("Mobile: ").AppendLine(Source.PhoneCountry + " " + Source.Mobile);
            }
            if (!string.IsNullOrWhiteSpace(Source.Tel))
            {
                sb.Append("Tel: ").AppendLine(Source.Tel);
            }

            if (!string.IsNullOrWhiteSpace(Source.DutyCpf))
            {
                sb.Append("DutyCpf: ").AppendLine(Source.DutyCpf);
            }
            // For a merged order, the number line lists every child order ID separated by commas,
            // for example "No: 11,12". Otherwise it holds the order's own ID.
            if (Source.MergeFlag == true)
            {
                sb.Append("No: ").AppendLine(string.Join(",", Source.ChildOrders.Select(o => o.OrderID)));
            }
            else
            {
                sb.Append("No: ").AppendLine(Source.OrderID.ToString());
            }

            // The success message appears only when the clipboard write reports success.
            if (ClipboardUtility.SetText(sb.ToString()))
            {
                MessageBoxHelper.ShowMessage("复制成功");
            }
        }

        private void CopyAddressJson_Click(object sender, RoutedEventArgs e)
        {
            // Serializes a fixed set of receiver fields, with null values replaced by empty
            // strings. The paste handler reads back these same property names.
            var json =
                JsonConvert.SerializeObject(
                    new
                    {
                        ContactName = Source.ContactName ?? "",
                        DetailAddress = Source.DetailAddress ?? "",
                        DetailAddress1 = Source.DetailAddress1 ?? "",
                        City = Source.City ?? "",
                        Province = Source.Province ?? "",
                        PhoneArea = Source.PhoneArea ?? "",
                        PhoneCountry = Source.PhoneCountry ?? "",
                        PhoneNumber = Source.PhoneNumber ?? "",
                        ZIP = Source.ZIP ?? "",
                        CountryCode = Source.CountryCode ?? "",
                        DutyCpf = Source.DutyCpf ?? "",
                        Mobile = Source.Mobile ?? ""
                    });

            // Encodes the JSON as UTF-16 little-endian and writes each byte as a decimal number
            // followed by a comma. For example, "{" becomes "123,0,". The trailing comma is
            // trimmed before the text goes to the clipboard.
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(json);
            StringBuilder sb = new StringBuilder();
            foreach (byte item in bytes)
            {
                sb.Append(item.ToString() + ",");
            }
            if (ClipboardUtility.SetText(sb.ToString().TrimEnd(new char[] { ',' })))
            {
                MessageBoxHelper.ShowMessage("复制成功");
            }

        }

        /// <summary>
        /// Splits at the first colon. "Tel: 123" sets title to "Tel", gives content "123" and
        /// returns true. Text with no colon leaves title unchanged, gives the whole trimmed text as
        /// content and returns false.
        /// </summary>
        private bool GetTextTitle(string item, ref string title, out string content)
        {
            int index = item.IndexOf(":");
            if (index != -1)
            {
                title = item.Substring(0, index);
                content = item.Substring(index + 1).Trim();
                return true;
            }
            else
            {
                content = item.Trim();
                return false;
            }
        }

        private void pasteAddress_Click(object sender, RoutedEventArgs e)
        {
            string clipboardText = ClipboardUtility.GetText();
            // Blank clipboard text is ignored without any message.
            if (!string.IsNullOrWhiteSpace(clipboardText))
            {
                try
                {
                    // Reverses the CopyAddressJson_Click format. Entries that are blank after
                    // splitting on commas, such as a trailing one, are skipped. Any entry that is
                    // not a number from 0 to 255 makes byte.Parse throw, which ends in the catch
                    // block below.
                    var arr = clipboardText.Split(',');
                    List<byte> bytes = new List<byte>();
                    foreach (var item in arr)
                    {
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            bytes.Add(byte.Parse(item));
                        }
                    }


                    // The bytes are decoded as UTF-16, the same encoding the copy handler used,
                    // then parsed as a JSON object.
                    var jObject = JsonConvert.DeserializeObject<JObject>(System.Text.Encoding.Unicode.GetString(bytes.ToArray()));

                    // Values go straight into WriteData, which exists only after BeginEdit has
                    // run. A missing key yields null for that field.
                    _viewModel.WriteData.ContactName = jObject.Value<string>("ContactName");
                    _viewModel.WriteData.DetailAddress = jObject.Value<string>("DetailAddress");
                    _viewModel.WriteData.DetailAddress1 = jObject.Value<string>("DetailAddress1");
                    _viewModel.WriteData.City = jObject.Value<string>("City");
                    _viewModel.WriteData.Province = jObject.Value<string>("Province");
                    _viewModel.WriteData.PhoneArea = jObject.Value<string>("PhoneArea");
                    _viewModel.WriteData.PhoneCountry = jObject.Value<string>("PhoneCountry");
                    _viewModel.WriteData.ZIP = jObject.Value<string>("ZIP");
                    _viewModel.WriteData.Mobile = jObject.Value<string>("Mobile");
                    _viewModel.WriteData.PhoneNumber = jObject.Value<string>("PhoneNumber");
                    _viewModel.WriteData.DutyCpf = jObject.Value<string>("DutyCpf");
                    // CountryCode is assigned last. Its setter upper-cases the code and, when the
                    // code is known, also sets Country.
                    _viewModel.WriteData.CountryCode = jObject.Value<string>("CountryCode");
                }
                catch
                {
                    // Every exception raised in the try block ends here, whether it comes from
                    // number parsing, decoding, JSON parsing or the field assignments, and each
                    // one shows the same format-error message.
                    MessageBoxHelper.ShowMessage("格式错误，粘贴失败。");
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Auto-repeated Return presses from a held-down key are marked handled, so only the
            // first press reaches the rest of the control.
            if (e.Key == Key.Return && e.IsRepeat)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        /// <summary>
        /// 还原地址
        /// </summary>
        private void ReductionAddress_Click(object sender, RoutedEventArgs e)
        {

            // Asks for confirmation before overwriting the stored contact with the receiver
            // information queried online.
            if (MessageBoxHelper.ConfirmYesNo("还原地址后将还原回线上收件人地址，是否确定还原？"))
            {
                MSOrderBLL msOrderBLL = MSOrderBLL.CreateInstance();
                if (msOrderBLL != null)
                {
                    var order = _viewModel.ReadData;
                    // When OrderID is 0, the first child order ID is used for the query. The
                    // returned record's fields, including its Oaid, are written as-is through
                    // UpdateContact.
                    var addrss = OrderQmApi.Current.QueryRecipientInformation(order.CurrentShop, (order.OrderID == 0 ? order.ChildOrderIds[0] : order.OrderID));
                    if (addrss != null)
                    {
                        msOrderBLL.UpdateContact(_viewModel.ReadData, addrss.ContactName, addrss.DetailAddress, addrss.DetailAddress1, addrss.City, addrss.Province, addrss.Country, addrss.CountryCode, addrss.Mobile, addrss.PhoneCountry, addrss.PhoneArea, addrss.PhoneNumber, addrss.DutyCpf, addrss.ZIP, addrss.Oaid);
                    }
                }
            }
        }

        /// <summary>
        /// Editable copy of the receiver fields that the edit form binds to. Setters raise
        /// PropertyChanged, and the indexer and Error provide IDataErrorInfo validation messages.
        /// </summary>
        private class DataInfo : INotifyPropertyChanged, IDataErrorInfo
        {
            /// <summary>
            /// Backing delegate for the explicitly implemented PropertyChanged event below. It is
            /// excluded from serialization.
            /// </summary>
            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            private string _detailAddress;
            private string _detailAddress1;
            private string _city;
            private string _province;
            private string _countryCode;
            private CountryCode _country;
            private string _ZIP;
            private string _contactName;
            private string _mobile;
            private string _phoneCountry;
            private string _phoneArea;
            private string _phoneNumber;
            private string _dutyCpf;
            public string _fax;

            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    _propertyChanged += value;
                }
                remove
                {
                    _propertyChanged -= value;
                }
            }

            protected void OnPropertyChanged(string propertyName)
            {
                // No event is raised while no handler is attached.
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            public string DetailAddress
            {
                get { return _detailAddress; }
                set
                {
                    _detailAddress = value;
                    OnPropertyChanged("DetailAddress");
                }
            }

            public string DetailAddress1
            {
                get { return _detailAddress1; }
                set
                {
                    _detailAddress1 = value;
                    OnPropertyChanged("DetailAddress1");
                }
            }

            public string City
            {
                get { return _city; }
                set
                {
                    // Besides City, a change is also raised for AddressArea, so anything bound to
                    // that name refreshes whenever city or province changes.
                    _city = value;
                    OnPropertyChanged("City");
                    OnPropertyChanged("AddressArea");
                }
            }

            public string Province
            {
                get { return _province; }
                set
                {
                    _province = value;
                    OnPropertyChanged("Province");
                    OnPropertyChanged("AddressArea");
                }
            }

            public string CountryCode
            {
                get { return _countryCode; }
                set
                {
                    // Assigning an equal value does nothing. This guard stops the CountryCode and
                    // Country setters from calling each other forever.
                    if (_countryCode != value)
                    {
                        if (string.IsNullOrWhiteSpace(value))
                        {
                            // A blank value is stored as an empty string, and Country keeps its
                            // previous value.
                            _countryCode = string.Empty;
                        }
                        else
                        {
                            // Trace for " ru": the stored code becomes "RU". If the CountryCodeBll
                            // lookup finds it, Country is set, and Country's setter assigns "RU"
                            // back here, which the equality guard turns into a no-op. An unknown
                            // code leaves Country unchanged.
                            _countryCode = value.Trim().ToUpper();
                            CountryCode country = CountryCodeBll.EnsureInstance()[_countryCode];
                            if (country != null)
                                Country = country;
                        }
                        OnPropertyChanged("CountryCode");

                    }
                }
            }

            public CountryCode Country
            {
                get { return _country; }
                set
                {
                    // Setting a country writes its Code into CountryCode, which keeps the two
                    // properties consistent. Setting null clears Country but leaves CountryCode as
                    // it was.
                    if (_country != value)
                    {
                        _country = value;
                        OnPropertyChanged("Country");
                        if (value != null)
                            CountryCode = value.Code;
                    }
                }
            }

            public string ZIP
            {
                get { return _ZIP; }
                set { _ZIP = value; OnPropertyChanged("ZIP"); }
            }

            public string ContactName
            {
                get { return _contactName; }
                set { _contactName = value; OnPropertyChanged("ContactName"); }
            }

            public string Mobile
            {
                get { return _mobile; }
                set
                {
                    _mobile = value; OnPropertyChanged("Mobile");
                }
            }

            public string PhoneCountry
            {
                get { return _phoneCountry; }
                set
                {
                    // Each phone part also raises a change for Tel, so a combined phone display
                    // refreshes when any part changes. Equal values raise nothing.
                    if (_phoneCountry != value)
                    {
                        _phoneCountry = value; OnPropertyChanged("PhoneCountry");
                        OnPropertyChanged("Tel");
                    }
                }
            }

            public string PhoneArea
            {
                get { return _phoneArea; }
                set
                {
                    if (_phoneArea != value)
                    {
                        _phoneArea = value;
                        OnPropertyChanged("PhoneArea");
                        OnPropertyChanged("Tel");
                    }
                }
            }

            public string PhoneNumber
            {
                get { return _phoneNumber; }
                set
                {
                    if (_phoneNumber != value)
                    {
                        _phoneNumber = value;
                        OnPropertyChanged("PhoneNumber");
                        OnPropertyChanged("Tel");
                    }
                }
            }

            public string DutyCpf
            {
                get { return _dutyCpf; }
                set
                {
                    if (_dutyCpf != value)
                    {
                        _dutyCpf = value;
                        OnPropertyChanged("DutyCpf");
                    }
                }
            }

            public string Fax
            {
                get { return _fax; }
                set { _fax = value; OnPropertyChanged("Fax"); }
            }

            /// <summary>
            /// Collects the messages for the six validated fields and joins the non-empty ones with
            /// newlines. An empty result means every rule passes, which is exactly what Verify
            /// checks.
            /// </summary>
            public string Error
            {
                get
                {
                    string[] properties = new string[]
                    {
                        this["ContactName"],
                        this["DetailAddress"],
                        this["City"],
                        this["Province"],
                        this["Country"],
                        this["ZIP"]
                    };
                    return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrEmpty(e)));
                }
            }

            public string this[string columnName]
            {
                get
                {
                    // Only ContactName, DetailAddress, City, Province, Country and ZIP are
                    // checked, each for being empty or null. Any other column name, such as
                    // Mobile, gets an empty string, meaning no error.
                    switch (columnName)
                    {
                        case "ContactName":
                            if (string.IsNullOrEmpty(ContactName))
                            {
                                return string.Format(Formats.NotNull, Keywords.ContactName);
                            }
                            break;
                        case "DetailAddress":
                            if (string.IsNullOrEmpty(DetailAddress))
                            {
                                return string.Format(Formats.NotNull, Keywords.Street);
                            }
                            break;
                        case "City":
                            if (string.IsNullOrEmpty(City))
                            {
                                return string.Format(Formats.NotNull, Keywords.City);
                            }
                            break;
                        case "Province":
                            if (string.IsNullOrEmpty(Province))
                            {
                                return string.Format(Formats.NotNull, Keywords.Province);
                            }
                            break;
                        case "Country":
                            // Country is checked as an object, so a CountryCode that the lookup
                            // could not resolve still fails here.
                            if (Country == null)
                            {
                                return string.Format(Formats.NotNull, Keywords.Country);
                            }
                            break;
                        case "ZIP":
                            if (string.IsNullOrEmpty(ZIP))
                            {
                                return string.Format(Formats.NotNull, "邮编");
                            }
                            break;
                    }
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Holds the order being shown (ReadData), its editable copy (WriteData) and the IsRead
        /// flag that switches between display and edit mode. It also runs the begin, save and
        /// cancel steps of an edit.
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            [NonSerialized]
            private System.ComponentModel.PropertyChangedEventHandler _propertyChanged;
            public BLL.Order _OrderName { get; set; }

            private DataInfo _writeData;
            private AliOrder _readData;
            /// <summary>
            /// Starts in read mode. BeginEdit sets it to false, and EndEdit or a new ReadData sets
            /// it back to true.
            /// </summary>
            private bool _isRead = true;

            public ViewModel()
            {
            }

            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    _propertyChanged += value;
                }
                remove
                {
                    _propertyChanged -= value;
                }
            }

            protected void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

            public DataInfo WriteData
            {
                get { return _writeData; }
                set
                {
                    if (_writeData != value)
                    {
                        _writeData = value;
                        OnPropertyChanged("WriteData");
                    }
                }
            }

            public AliOrder ReadData
            {
                get { return _readData; }
                set
                {
                    // When a different order arrives during an edit, the control returns to read
                    // mode. The old WriteData is left in place until the next BeginEdit replaces
                    // it.
                    if (_readData != value)
                    {
                        _readData = value;
                        OnPropertyChanged("ReadData");
                        if (!IsRead)
                        {
                            IsRead = !IsRead;
                        }
                    }
                }
            }

            public bool IsRead
            {
                get { return _isRead; }
                set
                {
                    if (_isRead != value)
                    {
                        _isRead = value;
                        OnPropertyChanged("IsRead");
                    }
                }
            }

            public void BeginEdit()
            {
                // With no order loaded, WriteData is cleared and the mode is not changed.
                if (ReadData != null)
                {
                    MSOrderBLL msOrderBLL;
                    // In Single shop mode the business object is created for the order's own shop.
                    // Otherwise the parameterless factory is used. EndEdit makes the same choice.
                    if (GTASetting.Current.AliShopModelValue == AliShopModelType.Single)
                    {
                        msOrderBLL = MSOrderBLL.CreateInstance(ReadData.CurrentShop);
                    }
                    else
                    {
                        msOrderBLL = MSOrderBLL.CreateInstance();
                    }
                    AliOrderReceiveInfo receiveInfo = null;
                    // Receiver details are fetched by Oaid only when the order has one. For merged
                    // orders the first child order ID is sent, and 0 is sent when there are no
                    // children.
                    if (!string.IsNullOrWhiteSpace(ReadData.Oaid))
                    {
                        long orderId = ReadData.MergeFlag ? ReadData.ChildOrderIds.FirstOrDefault() : ReadData.OrderID;
                        try
                        {
                            receiveInfo = msOrderBLL.GetOaidAdderess(ReadData.CurrentShop, ReadData.Oaid, orderId);
                        }
                        catch (Exception ex)
                        {
                            // On a failed lookup the control stays in read mode and the exception
                            // is rethrown. beginEdit_Click's callback then reports it from
                            // result.Error.
                            IsRead = true;
                            throw ex;
                        }
                    }
                    // Street, second address line, phone number, contact name and mobile come from
                    // the fetched receiver info when it exists. All other fields always come from
                    // the order. Setting CountryCode here also resolves Country through its
                    // setter.
                    WriteData = new DataInfo
                    {
                        DetailAddress = receiveInfo == null ? ReadData.DetailAddress : receiveInfo.DetailAddress,
                        DetailAddress1 = receiveInfo == null ? ReadData.DetailAddress1 : receiveInfo.Address2,
                        City = ReadData.City,
                        Province = ReadData.Province,
                        PhoneArea = ReadData.PhoneArea,
                        PhoneCountry = ReadData.PhoneCountry,
                        PhoneNumber = receiveInfo == null ? ReadData.PhoneNumber : receiveInfo.PhoneNumber,
                        ZIP = ReadData.ZIP,
                        ContactName = receiveInfo == null ? ReadData.ContactName : receiveInfo.ContactPerson,
                        CountryCode = ReadData.CountryCode,
                        DutyCpf = ReadData.DutyCpf,
                        Mobile = receiveInfo == null ? ReadData.Mobile : receiveInfo.MobileNo
                    };
                    IsRead = false;
                }
                else
                {
                    WriteData = null;
                }
            }

            public void EndEdit(bool isSave)
            {
                // Nothing is saved unless the form is in edit mode and at least one field differs
                // from the order. In every path that does not return early, the form falls back to
                // read mode at the end.
                if (CheckCantactIsChanage())
                {
                    if (isSave)
                    {
                        // Orders whose shop has ShopId 0 skip the yes/no confirmation. If the user
                        // answers no, nothing is saved and the edit is closed the same way as a
                        // cancel.
                        if (ReadData.CurrentShop.ShopId == 0 || MessageBoxHelper.ConfirmYesNo("修改收件国家后将无法提交线上发货，是否确定修改？"))
                        {
                            // When validation fails, Verify shows the errors and the form stays in
                            // edit mode so the user can correct them.
                            if (Verify())
                            {
                                MSOrderBLL msOrderBLL;
                                if (GTASetting.Current.AliShopModelValue == AliShopModelType.Single)
                                {
                                    msOrderBLL = MSOrderBLL.CreateInstance(ReadData.CurrentShop);
                                }
                                else
                                {
                                    msOrderBLL = MSOrderBLL.CreateInstance();
                                }

                                if (msOrderBLL != null)
                                {

                                    // Runs of spaces in the contact name collapse to one, for
                                    // example "Ivan   Petrov" becomes "Ivan Petrov". This happens
                                    // before the save and before the RU name check, so both see
                                    // the cleaned name.
                                    WriteData.ContactName = Regex.Replace(WriteData.ContactName, "[ ]+", " ");

                                    // Country is non-null here because Verify requires it, so its
                                    // English name and code can be passed without a null check.
                                    // The Oaid argument is an empty string.
                                    msOrderBLL.UpdateContact(ReadData, WriteData.ContactName, WriteData.DetailAddress, WriteData.DetailAddress1, WriteData.City, WriteData.Province, WriteData.Country.EnName, WriteData.Country.Code, WriteData.Mobile, WriteData.PhoneCountry, WriteData.PhoneArea, WriteData.PhoneNumber, WriteData.DutyCpf, WriteData.ZIP, String.Empty);

                                    AliOrder order = ReadData;
                                    List<MemberMark> addMarks = new List<MemberMark>();
                                    List<MemberMark> deleteMarks = new List<MemberMark>();
                                    // Marks are recalculated only when the shop has settings. Each
                                    // enabled setting either adds its mark or removes it,
                                    // depending on the new address, so a corrected address clears
                                    // a mark set earlier.
                                    if (order.CurrentShop.Setting != null)
                                    {
                                        AliShopSetting setting = (AliShopSetting)(object)order.CurrentShop.Setting;
                                        if (setting.IsZipAbnormalMark)
                                        {
                                            // The mark with SeqId 96 is added when ZipHelper
                                            // returns a non-blank error message for the country
                                            // code and ZIP, and removed otherwise.
                                            if (!string.IsNullOrWhiteSpace(ZipHelper.GetZipErrorMessage(WriteData.Country.Code, WriteData.ZIP)))
                                            {
                                                addMarks.Add(MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 96));
                                            }
                                            else
                                            {
                                                deleteMarks.Add(MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 96));
                                            }
                                        }
                                        if (setting.IsAbnormalNameMark)
                                        {
                                            // The mark with SeqId 97 follows IsAbnormalAddressTag
                                            // for the cleaned contact name and the upper-cased
                                            // country code.
                                            if (this.IsAbnormalAddressTag(WriteData.ContactName, WriteData.CountryCode))
                                            {
                                                addMarks.Add(MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 97));
                                            }
                                            else
                                            {
                                                deleteMarks.Add(MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 97));
                                            }
                                        }

                                        if (setting.IsAddressMark)
                                        {
                                            // Both address lines are joined with a comma and
                                            // tested together. The mark with SeqId 95 is added
                                            // when the joined text contains no digit.
                                            if (IsAddressAbnormal(string.Join(",", WriteData.DetailAddress, WriteData.DetailAddress1)))
                                            {
                                                addMarks.Add(MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 95));
                                            }
                                            else
                                            {
                                                deleteMarks.Add(MarkBLL.Instance.Items.FirstOrDefault(m => m.SeqId == 95));
                                            }
                                        }
                                    }
                                    // All marks to add go out in one AddMark call, while
                                    // RemoveMark is called once for each mark to delete.
                                    if (addMarks.Count > 0)
                                    {
                                        msOrderBLL.AddMark(new[] { order }, addMarks.ToArray());
                                    }
                                    if (deleteMarks.Count > 0)
                                    {
                                        foreach (var item in deleteMarks)
                                        {
                                            msOrderBLL.RemoveMark(new[] { order }, item);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                IsRead = false;
                                return;
                            }
                        }
                    }
                }
                // Reached after a save, a cancel, a declined confirmation or an unchanged form.
                // All of these return to read mode.
                IsRead = true;
            }

            /// <summary>
            /// 判断地址异常规则
            /// 1、地址中不包含数字
            /// </summary>
            /// <param name="street"></param>
            /// <returns></returns>
            private bool IsAddressAbnormal(string street)
            {
                // Any single digit anywhere counts as a number. "Main St,Apt" has none and returns
                // true, while "Main St 5," returns false. A null second line is joined as an empty
                // string.
                if (!Regex.IsMatch(street, @"\d+"))
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// 是否是国家是俄国，并且收件人姓名空格小于3个
            /// </summary>
            /// <returns></returns>
            private bool IsAbnormalAddressTag(string name, string code)
            {
                // Counts the non-blank parts separated by spaces. "Ivan Petrov" has 2 parts, so it
                // returns true when the code is exactly "RU". A three-part name, or any other
                // country code, returns false.
                return name.Split(' ').Where(n => n.Trim() != string.Empty).Count() < 3 && code == "RU"  ;
            }

            private bool Verify()
            {
                // Error is recomputed on each read, because it runs every indexer rule again.
                string error = WriteData.Error;
                if (string.IsNullOrEmpty(WriteData.Error))
                {
                    return true;
                }
                else
                {
                    MessageBoxHelper.ShowMessage(error);
                    return false;
                }
            }

            public bool CheckCantactIsChanage()
            {
                // Always false in read mode. A null Country counts as a change, and that check
                // stops evaluation before Country.EnName is read. The country is compared both by
                // code and by English name.
                return (!IsRead) &&
                             ((!CompareString(ReadData.ContactName, WriteData.ContactName)) ||
                             (!CompareString(ReadData.City, WriteData.City)) ||
                             (WriteData.Country == null || !CompareString(ReadData.CountryCode, WriteData.Country.Code)) ||
                         (!CompareString(ReadData.Country, WriteData.Country.EnName)) ||
                         (!CompareString(ReadData.DetailAddress, WriteData.DetailAddress)) ||
                         (!CompareString(ReadData.DetailAddress1, WriteData.DetailAddress1)) ||
                         (!CompareString(ReadData.DutyCpf, WriteData.DutyCpf)) ||
                             (!CompareString(ReadData.Mobile, WriteData.Mobile)) ||
                             (!CompareString(ReadData.PhoneArea, WriteData.PhoneArea)) ||
                             (!CompareString(ReadData.PhoneCountry, WriteData.PhoneCountry)) ||
                             (!CompareString(ReadData.PhoneNumber, WriteData.PhoneNumber)) ||
                             (!CompareString(ReadData.Province, WriteData.Province)) ||
                             (!CompareString(ReadData.ZIP, WriteData.ZIP)));
            }

            private bool CompareString(string strA, string strB)
            {
                // Null and empty count as equal, so a field that went from null to "" is not
                // treated as a change. Otherwise string.Compare is case-sensitive, so "a" and "A"
                // count as different.
                if (string.IsNullOrEmpty(strA) && string.IsNullOrEmpty(strB))
                {
                    return true;
                }
                return string.Compare(strA, strB) == 0;
            }
        }
    }
}
