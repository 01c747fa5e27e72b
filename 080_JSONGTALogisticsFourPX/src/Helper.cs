/*
 * Gathers the 4PX module's static support code. Reference lists for countries, products, insurance
 * types and units come from sheets of 4PX.xls beside the assembly. Products and units are cached
 * in static lists after the first successful load. GetAccounts parses account records from the
 * stored FourPX data and WriteAccounts rewrites them, and the first open account supplies Token
 * for service calls. Order defaults round-trip through FourPX.xml. ConvertToOrderRequest maps an
 * OrderInfo to the web service request, and the remaining members build file paths and map error
 * codes to messages.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using JSON.GTA.API;
using System.Text.RegularExpressions;

namespace JSON.GTA.Logistics.FourPX
{
    internal static class Helper
    {
        private static string dir = string.Empty;
        public static readonly string WebSite = "http://order.4px.com/";
        /// <summary>
        /// Evaluated once when the type is initialized, so changing FourPXServiceUri after that
        /// does not affect label printing.
        /// </summary>
        public static readonly string PrintUri = GetUri("http://aeapi.4px.com/label/printOrder");

        /// <summary>
        /// 4PX 服务的地址：设置了 appSettings FourPXServiceUri 时，其 scheme://host:port 换掉 4PX 的(路径不变)
        /// </summary>
        internal static string GetUri(string uri)
        {
            var server = System.Configuration.ConfigurationManager.AppSettings["FourPXServiceUri"];
            // A blank setting returns uri unchanged. Otherwise only the setting's scheme, host and
            // port are kept, so any path inside the setting itself is dropped in favour of the
            // path and query of uri.
            return string.IsNullOrWhiteSpace(server) ? uri : new Uri(server).GetLeftPart(UriPartial.Authority) + new Uri(uri).PathAndQuery;
        }
        /// <summary>
        /// Caches filled by GetUnits and GetProducts; nothing here clears them, so later
        /// spreadsheet edits are not picked up within the same process.
        /// </summary>
        private static IList<UnitInfo> Units = new List<UnitInfo>();
        private static IList<FourPXChannel> Products = new List<FourPXChannel>();

        public static string GetdataExcel()
        {
            // Resolves the spreadsheet next to the executing assembly on every call.
            dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(dir, "4PX.xls");
        }

        public static IList<CountryInfo> GetCountries()
        {
            IList<CountryInfo> infos = new List<CountryInfo>();
            if (File.Exists(GetdataExcel()))
            {
                // Sheet 0 holds countries. Row 0 is skipped as a header and LastRowNum is
                // inclusive, so rows 0 to 3 yield three entries. Each row's first three cells are
                // read as strings, and the file is read again on every call.
                using (Stream stream = new FileStream(GetdataExcel(), FileMode.Open))
                {
                    HSSFWorkbook book = new HSSFWorkbook(stream);
                    ISheet sheet = book.GetSheetAt(0);
                    for (int j = 1; j <= sheet.LastRowNum; j++)
                    {
                        IRow row = sheet.GetRow(j);
                        CountryInfo info = new CountryInfo(row.GetCell(0).StringCellValue, row.GetCell(1).StringCellValue, row.GetCell(2).StringCellValue);
                        infos.Add(info);
                    }
                }
            }
            return infos;
        }

        public static IList<InsurType> GetInsurTypes()
        {
            IList<InsurType> types = new List<InsurType>();
            if (File.Exists(GetdataExcel()))
            {
                // Same layout as GetCountries but from sheet 5, and likewise re-read on every
                // call.
                using (Stream stream = new FileStream(GetdataExcel(), FileMode.Open))
                {
                    HSSFWorkbook book = new HSSFWorkbook(stream);
                    ISheet sheet = book.GetSheetAt(5);
                    for (int j = 1; j <= sheet.LastRowNum; j++)
                    {
                        IRow row = sheet.GetRow(j);
                        InsurType info = new InsurType(row.GetCell(0).StringCellValue, row.GetCell(1).StringCellValue, row.GetCell(2).StringCellValue);
                        types.Add(info);
                    }
                }
            }
            return types;
        }

        /// <summary>
        /// 获取默认信息
        /// </summary>
        /// <returns></returns>
        public static OrderInfo GetDefault()
        {
            try
            {
                #region  获取记录信息

                // Without FourPX.xml in the config folder the method returns null, meaning no
                // saved defaults.
                if (File.Exists(GetConfigPath() + "\\FourPX.xml"))
                {
                    OrderInfo info = new OrderInfo();
                    XmlDocument doc = new XmlDocument();
                    doc.Load(GetConfigPath() + "\\FourPX.xml");
                    string sign = doc.GetElementInnerText("ReturnSign");
                    string insurType = doc.GetElementInnerText("InsurType");
                    string insurValue = doc.GetElementInnerText("InsurValue");
                    // An empty ReturnSign becomes null; otherwise the text must be exactly one
                    // character for Convert.ToChar to succeed.
                    info.ReturnSign = string.IsNullOrEmpty(sign) ? (char?)null : Convert.ToChar(doc.GetElementInnerText("ReturnSign"));
                    info.InsurType = insurType;
                    info.InsurValue = string.IsNullOrEmpty(insurValue) ? (double?)null : Convert.ToDouble(doc.GetElementInnerText("InsurValue"));
                    return info;
                }
                return null;

                #endregion
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 保存默认信息
        /// </summary>
        /// <param name="info"></param>
        public static void SaveDefault(OrderInfo info)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("OrderInfo");
            doc.AppendChild(root);
            XmlElement rereturnSign = doc.CreateElement("ReturnSign");
            // A null ReturnSign or InsurValue writes an empty element, which GetDefault reads back
            // as null, so unset values survive the round trip.
            rereturnSign.InnerText = info.ReturnSign.ToString();
            XmlElement insurType = doc.CreateElement("InsurType");
            insurType.InnerText = info.InsurType;
            XmlElement insurValue = doc.CreateElement("InsurValue");
            insurValue.InnerText = info.InsurValue.ToString();
            root.AppendChild(rereturnSign);
            root.AppendChild(insurType);
            root.AppendChild(insurValue);
            // Overwrites any previous defaults file.
            doc.Save(Helper.GetConfigPath() + "\\FourPX.xml");
        }

        internal static string Token()
        {
            // Picks the first account marked open, in stored order, and trims its token; this
            // expects such an account to exist.
            return (from o in Helper.GetAccounts()
                    where o.IsOpen
                    select o).FirstOrDefault().Token.Trim();
        }

        public static string GetConfigPath()
        {
            // Creates the FourPX folder beside the assembly on first use so the defaults file has
            // a place to live.
            string configPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "FourPX");
            if (!Directory.Exists(configPath))
            {
                Directory.CreateDirectory(configPath);
            }
            return configPath;
        }

        public static IList<UnitInfo> GetUnits()
        {
            // Once the list has any entry it is returned as is. A missing spreadsheet leaves it
            // empty, so the load is tried again on the next call.
            if (Units.Count > 0)
            {
                return Units;
            }
            if (File.Exists(GetdataExcel()))
            {
                using (Stream stream = new FileStream(GetdataExcel(), FileMode.Open))
                {
                    HSSFWorkbook book = new HSSFWorkbook(stream);
                    // Units come from sheet 6, with the same header skip and three string columns.
                    ISheet sheet = book.GetSheetAt(6);
                    for (int j = 1; j <= sheet.LastRowNum; j++)
                    {
                        IRow row = sheet.GetRow(j);
                        UnitInfo info = new UnitInfo(row.GetCell(0).StringCellValue, row.GetCell(1).StringCellValue, row.GetCell(2).StringCellValue);
                        Units.Add(info);
                    }
                }
            }
            return Units;
        }

        public static IList<FourPXChannel> GetProducts()
        {
            if (Products.Count > 0)
            {
                return Products;
            }
            if (File.Exists(GetdataExcel()))
            {
                using (Stream stream = new FileStream(GetdataExcel(), FileMode.Open))
                {
                    HSSFWorkbook book = new HSSFWorkbook(stream);
                    // Products come from sheet 1. A missing English-name cell becomes an empty
                    // string, and every channel gets the same tracking page.
                    ISheet sheet = book.GetSheetAt(1);
                    for (int j = 1; j <= sheet.LastRowNum; j++)
                    {
                        IRow row = sheet.GetRow(j);
                        FourPXChannel fourPX = new FourPXChannel(row.GetCell(0).StringCellValue, row.GetCell(1).StringCellValue, row.GetCell(2) != null ? row.GetCell(2).StringCellValue : string.Empty, "http://express.4px.com/trackIndex.html");
                        Products.Add(fourPX);
                    }
                }
            }
            return Products;
        }

        /// <summary>
        /// 是否已验证登陆
        /// </summary>
        /// <returns></returns>
        public static bool Verification()
        {
            string[] JsonData = LogisticsClientHelper.Read(LogisticsCompany.FourPX);
            // True when any stored FourPX data exists. Only when there is none is
            // InputTakenDialog.Login(null) called, and its result decides.
            return ((JsonData == null) ? false : (JsonData.Count() > 0)) || InputTakenDialog.Login(null);
        }

        /// <summary>
        /// 下订单对象
        /// </summary>
        /// <param name="lorder"></param>
        /// <returns></returns>
        public static JSON.GTA.Logistics.FourPX.OrderOnlineService.createAndPreAlertOrderRequest ConvertToOrderRequest(this OrderInfo lorder)
        {
            // A null order maps to null instead of throwing.
            if (null == lorder)
            {
                return null;
            }
            var order = new JSON.GTA.Logistics.FourPX.OrderOnlineService.createAndPreAlertOrderRequest();
            order.orderNo = lorder.OrderNo;
            order.consigneeVatNo = lorder.ConsigneeVatNo;
            order.trackingNumber = lorder.TrackingNumber;
            order.productCode = lorder.ProductCode;
            order.destinationCountryCode = lorder.DestinationCountryCode;
            order.consigneeName = lorder.ConsigneeName;
            order.street = lorder.Street;
            order.city = lorder.City;
            order.consigneeName = lorder.ConsigneeName;
            order.stateOrProvince = lorder.StateOrProvince;
            order.consigneePostCode = lorder.ConsigneePostCode;
            order.returnSign = lorder.ReturnSign.ToString();
            order.initialCountryCode = lorder.InitialCountryCode;
            order.pieces = lorder.Pieces.ToString();
            order.insurType = lorder.InsurType;
            // HasBattery must have a value, because .Value throws InvalidOperationException
            // otherwise.
            order.hasBattery = lorder.HasBattery.Value;
            // The insurance value is sent only with an insurance type, and the weight only when it
            // is set and above zero; otherwise those request fields stay unset.
            if (!string.IsNullOrEmpty(order.insurType)) order.insurValue = lorder.InsurValue.ToString();//保险类型
            if (lorder.CustomerWeight.HasValue && lorder.CustomerWeight > 0) order.customerWeight = lorder.CustomerWeight.ToString();//重量
            //发货地址
            order.shipperCompanyName = lorder.sendAddress.ShipperCompanyName;
            order.shipperName = lorder.sendAddress.ShipperName;
            order.shipperAddress = lorder.sendAddress.ShipperAddress;
            order.shipperTelephone = lorder.sendAddress.ShipperTelephone;
            // A shipper address of exactly three dash-separated parts is split, so
            // "Street-City-State" gives address Street, city City and state State. Any other
            // count, such as "Street-City", or a null address keeps the whole text with no city or
            // state.
            if (lorder.sendAddress.ShipperAddress?.Split('-').Count() == 3)
            {
                order.shipperAddress = lorder.sendAddress.ShipperAddress.Split('-')[0];
                order.shipperCity = lorder.sendAddress.ShipperAddress.Split('-')[1];
                order.shipperStateOrProvince = lorder.sendAddress.ShipperAddress.Split('-')[2];
            }
            order.shipperFax = lorder.sendAddress.ShipperFax;
            order.shipperPostCode = lorder.sendAddress.ShipperPostCode;
            order.consigneeCompanyName = lorder.ConsigneeCompanyName;

            // For Russia only the digits of the consignee telephone are kept, so "+7 (12) 34"
            // becomes "71234"; other countries send it unchanged.
            if (order.destinationCountryCode == "RU")
            {
                order.consigneeTelephone = Regex.Replace(lorder.ConsigneeTelephone, "[^0-9]", string.Empty);
            }
            else
            {
                order.consigneeTelephone = lorder.ConsigneeTelephone;
            }

            order.consigneeFax = lorder.ConsigneeFax;
            order.consigneeEmail = lorder.ConsigneeEmail;
            order.orderNote = lorder.OrderNote;
            order.paymentCode = lorder.PaymentCode;
            // The declare type is sent as its byte value written in decimal.
            order.mctCode = ((byte)lorder.DeclareType).ToString();
            // One request invoice per DeclareInvoices entry, in the same order.
            order.declareInvoice = new JSON.GTA.Logistics.FourPX.OrderOnlineService.declareInvoice[lorder.DeclareInvoices.Count];
            for (int i = 0; i < lorder.DeclareInvoices.Count; i++)
            {
                var dinvoice = new JSON.GTA.Logistics.FourPX.OrderOnlineService.declareInvoice();
                order.declareInvoice[i] = dinvoice;
                dinvoice.declareNote = lorder.DeclareInvoices[i].DeclareNote;
                dinvoice.declarePieces = lorder.DeclareInvoices[i].DeclarePieces.ToString();
                dinvoice.declareUnitCode = lorder.DeclareInvoices[i].DeclareUnitCode;
                // In all three names ampersands become "And" and backslashes become spaces. Sku is
                // sent as name, Name as cName and EName as eName.
                dinvoice.eName = lorder.DeclareInvoices[i].EName.StringReplace("&", "And").StringReplace(@"\", " ");
                dinvoice.name = lorder.DeclareInvoices[i].Sku.StringReplace("&", "And").StringReplace(@"\", " ");
                dinvoice.cName = lorder.DeclareInvoices[i].Name.StringReplace("&", "And").StringReplace(@"\", " ");
                dinvoice.unitPrice = lorder.DeclareInvoices[i].UnitPrice.ToString();
                dinvoice.hsCode = lorder.DeclareInvoices[i].HsCode;
            }
            return order;
        }

        /// <summary>
        /// 替换非法字符
        /// </summary>
        /// <param name="source"></param>
        /// <param name="oldchar"></param>
        /// <param name="newChar"></param>
        /// <returns></returns>
        public static string StringReplace(this string source, string oldchar, string newChar)
        {
            // Null, empty or whitespace-only input is returned unchanged, so chained calls pass
            // missing names through.
            return !string.IsNullOrWhiteSpace(source) ? source.Replace(oldchar, newChar) : source;
        }

        public static ErrorInfo ConvertErrorInfo(this JSON.GTA.Logistics.FourPX.OrderOnlineService.error error)
        {
            // Copies each field of the service error into ErrorInfo one to one.
            return new ErrorInfo() { CnAction = error.cnAction, CnMessage = error.cnMessage, Code = error.code, DefineMessage = error.defineMessage, EnAction = error.enAction, EnMessage = error.enMessage };
        }

        public static string GetPath(string str)
        {
            string path = Path.Combine(AppUtility.ExecPath, "Logistics", "Setting");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Appends FourPX, then str, then .inf to the Logistics\Setting folder under the
            // application path, so str "1" gives FourPX1.inf; the folder is created first if
            // absent.
            path += "\\FourPX" + str + ".inf";
            return path;
        }

        public static void WriterFile(string result, bool isRemark)
        {
            string path = null;
            if (isRemark)
            {
                // isRemark selects FourPX1.inf, otherwise FourPX.inf.
                path = GetPath("1");
            }
            else
            {
                path = GetPath("");
            }
            // FileMode.Create truncates an existing file, and the text is written as UTF-8 without
            // a byte-order mark.
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                byte[] buffer = Encoding.UTF8.GetBytes(result);
                stream.Write(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// 通过返回的错误代码获取对应的错误信息
        /// </summary>
        /// <param name="errorCode"></param>
        /// <returns></returns>
        public static string GetErrorMsgByErrorCode(string errorCode)
        {
            // Codes are matched exactly and case-sensitively; anything else, including null, falls
            // to the unknown-error text.
            switch (errorCode)
            {
                case "S001":
                    return "系统内部异常,请稍后重试";
                case "S101":
                    return "非法的XML/JSON.";
                case "B001":
                    return "非法的TOKEN.";
                case "B002":
                    return "TOKEN没有授权";
                case "B101":
                    return "关键字段缺失.";
                case "B102":
                    return "关键字段格式不正确.";
                case "B201":
                    return "单次请求打印的订单数据量过大,单次请求订单不可超过50";
                case "B202":
                    return "请求打印的订单数据不存在.";
                default:
                    return "未知错误";
            }
        }

        public static ObservableCollection<FourPXSetting> GetAccounts()
        {
            string[] JsonData = LogisticsClientHelper.Read(LogisticsCompany.FourPX);
            List<FourPXSetting> settingList = new List<FourPXSetting>();
            // Fewer than two stored values, or none at all, yields an empty list.
            if (JsonData != null && JsonData.Length >= 2)
            {
                // Two values are always one open account. If the first value is "1" or "0", it is
                // the sort flag and the token follows. Otherwise the token comes first, followed
                // by a boolean text that bool.Parse must accept.
                if (JsonData.Length == 2)
                {
                    if (JsonData[0] == "1" || JsonData[0] == "0")
                    {
                        settingList.Add(new FourPXSetting(JsonData[1], true, JsonData[0] == "1"));
                    }
                    else
                    {
                        settingList.Add(new FourPXSetting(JsonData[0], true, bool.Parse(JsonData[1])));
                    }
                }
                else
                {
                    // Longer data is read as triples of token, sort flag and open flag, in the
                    // order WriteAccounts writes them. The constructor takes the open flag before
                    // the sort flag, hence index +2 before +1. Seven values give two accounts, and
                    // the seventh is ignored.
                    for (int i = 0; i < JsonData.Length / 3; i++)
                    {
                        settingList.Add(new FourPXSetting(JsonData[(i * 3)], bool.Parse(JsonData[i * 3 + 2]), string.Equals(JsonData[i * 3 + 1], "true", StringComparison.OrdinalIgnoreCase)));
                    }
                }
            }
            List<FourPXSetting> list = new List<FourPXSetting>();
            // Duplicate tokens are dropped, keeping the first occurrence and its flags. The
            // comparison is exact, so a difference in case or whitespace counts as a different
            // token.
            foreach (FourPXSetting item in settingList)
            {
                if (list == null || list.Count == 0)
                {
                    list.Add(item);
                }
                else if (list.FirstOrDefault(t => t.Token == item.Token) == null)
                {
                    list.Add(item);
                }
            }
            return new ObservableCollection<FourPXSetting>(list);
        }

        public static void WriteAccounts(LogisticsCompany company, bool isAdd, params string[] datas)
        {
            // When the file exists, every current account is written back as a triple. Then the
            // trimmed new token and datas[1] as its sort flag are appended, marked open only when
            // there were no accounts before. In this branch datas must hold at least two entries.
            string path = GetConfigPath(company);
            if (File.Exists(path))
            {
                List<string> input = new List<string>();
                var list = GetAccounts();
                foreach (FourPXSetting setting in list)
                {
                    input.Add(setting.Token.Trim());
                    input.Add(setting.IsSortSubmit.ToString());
                    input.Add(setting.IsOpen.ToString());
                }
                if (list.Count() > 0)
                {
                    input.Add(datas[0].Trim());
                    input.Add(datas[1]);
                    input.Add("False");
                }
                else
                {
                    input.Add(datas[0].Trim());
                    input.Add(datas[1]);
                    input.Add("True");
                }
                File.WriteAllLines(path, input);
            }
            else
            {
                // With no file yet, datas is written as given, one value per line.
                File.WriteAllLines(path, datas);
            }
        }

        public static bool DeleteFile()
        {
            try
            {
                // File.Delete does not throw for a missing file, so that case returns true; other
                // failures, such as denied access, return false.
                File.Delete(Helper.GetConfigPath(LogisticsCompany.FourPX));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string GetConfigPath(LogisticsCompany company)
        {
            string configPath = Path.Combine(AppUtility.ExecPath, "Logistics", "Config");
            if (!Directory.Exists(configPath))
            {
                Directory.CreateDirectory(configPath);
            }
            // Creates the Logistics\Config folder under the application path if needed and names
            // the file after the company, for example FourPX.config.
            return Path.Combine(configPath, company.ToString() + ".config");
        }
    }
}
