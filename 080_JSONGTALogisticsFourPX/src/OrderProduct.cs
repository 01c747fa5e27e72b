/*
 * Builds one line of a customs declaration from a LogisticsProduct2 and its LogisticsOrder2, and
 * exposes it to data binding with change notification and per-field validation. The constructor
 * copies product data into the bindable properties, then reads two small settings files through
 * Helper.GetPath to decide what goes into Name and DeclareNote. DeclarePieces and UnitPrice each
 * recompute Total whenever either is set, so the two always stay in step. The string indexer
 * checks the length or range of four fields, and Error gathers all of its messages into one text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace JSON.GTA.Logistics.FourPX
{
    public class OrderProduct : IDataErrorInfo, INotifyPropertyChanged
    {
        #region

        private string _sku;
        private string _properties;
        private string _tradeNameCn;
        private string _storecode;

        #endregion



        /// <summary>
        /// Sets DeclarePieces before UnitPrice, but either order gives the same Total because both
        /// setters recompute it from the current pair.
        /// </summary>
        public OrderProduct(LogisticsProduct2 product,LogisticsOrder2 order)
        {
            Owner = product;
            LogisticsOrder2 = order;
            EName =  product.TradeNameEn;
            Sku = product.SkuCode;
            Properties = product.SkuProperties;
            TradeNameCn = product.TradeNameCn;
            // Storecode starts out equal to Sku, since both are copied from SkuCode.
            Storecode = product.SkuCode;

            // First settings file: Name becomes the Chinese trade name only when this file holds
            // exactly one line that parses as true, case-insensitively; no file, a different line
            // count, or text that does not parse (TryParse leaves check false) all give SkuCode.
            var excelPath = Helper.GetPath(string.Empty);

            if (File.Exists(excelPath))
            {
                var list = new List<string>();
                using (var sr=new StreamReader(excelPath))
                {
                    while (!sr.EndOfStream)
                    {
                        list.Add( sr.ReadLine());
                    }
                }
                if (list.Count==1)
                {
                    bool check = false;
                    bool.TryParse(list[0], out check);

                    Name = check ? product.TradeNameCn  : product.SkuCode;
                }
                else
                {
                    Name = product.SkuCode;
                }
            }
            else
            {
                Name = product.SkuCode;
            }



            DeclarePieces = (uint)product.Quantity;
            // A product whose DeclareValue prints as empty gets a unit price of 2; any other value
            // is converted to double and rounded to two decimals, e.g. 3.456 becomes 3.46.
            UnitPrice =string.IsNullOrEmpty( product.DeclareValue.ToString())?2: Math.Round(Convert.ToDouble(product.DeclareValue),2);
            DeclareUnitCode = "PCE";
            DeclareNote = product.Remark;

            // Second settings file: a single line that is exactly "B" gives the Chinese trade
            // name, exactly "A" gives SkuCode and SkuProperties joined by a space (e.g. "X1 Red"),
            // and any other content, line count or missing file keeps the remark. The match is
            // case-sensitive and the line is not trimmed, so "b" or "A " fall back to the remark.
            var excelPath2 = Helper.GetPath("1");

            if (File.Exists(excelPath2))
            {
                var list = new List<string>();
                using (var sr = new StreamReader(excelPath2))
                {
                    while (!sr.EndOfStream)
                    {
                        list.Add(sr.ReadLine());
                    }
                }
                if (list.Count == 1)
                {
                    var bol = list[0];
                    if (bol=="B")
                    {
                        DeclareNote = product.TradeNameCn;
                        // Each branch ends the constructor, so nothing may be added after this
                        // block expecting to run.
                        return;
                    }
                    else if (bol=="A")
                    {
                        DeclareNote =string.Join(" " ,product.SkuCode, product.SkuProperties);
                        return;

                    }
                    else
                    {
                        DeclareNote = product.Remark;

                        return;
                    }

                }
                else
                {
                    DeclareNote = product.Remark;

                    return;
                }
            }
            else
            {
                DeclareNote = product.Remark;

                return;
            }


        }

        public LogisticsProduct2 Owner { get; private set; }
        public LogisticsOrder2 LogisticsOrder2 { get; private set; }
       
        /// <summary>
        /// Leaves every field at its default: Owner and LogisticsOrder2 are null, DeclarePieces is
        /// 1, UnitPrice is 0 and Total stays 0 until one of them is set.
        /// </summary>
        public OrderProduct()
        {
        }

        /// <summary>
        /// Sku, Properties, TradeNameCn, Storecode, DeclareNote and HsCode raise PropertyChanged
        /// only when the value really changes, while EName, Name and DeclareUnitCode raise it on
        /// every set.
        /// </summary>
        public string Sku
        {
            get { return _sku; }
            set
            {
                if (_sku != value)
                {
                    _sku = value;
                    OnPropertyChanged("Sku");
                }
            }
        }

        public string Properties
        {
            get { return _properties; }
            set
            {
                if (_properties != value)
                {
                    _properties = value;
                    OnPropertyChanged("Properties");
                }
            }
        }

        public string TradeNameCn
        {
            get { return _tradeNameCn; }
            set
            {
                if (_tradeNameCn != value)
                {
                    _tradeNameCn = value;
                    OnPropertyChanged("TradeNameCn");
                }
            }
        }

        public string Storecode
        {
            get { return _storecode; }
            set
            {
                if (_storecode != value)
                {
                    _storecode = value;
                    OnPropertyChanged("Storecode");
                }
            }
        }

        #region

        public string EName
          {
              get { return enName; }
              // Whitespace or null becomes an empty string and every percent sign is removed, e.g.
              // "10% cotton" is stored as "10 cotton"; Name follows the same rule.
              set
              {
                  if (string.IsNullOrWhiteSpace(value))
                  {
                      enName = string.Empty;
                  }
                  else
                  {
                      enName = value.Replace("%", "");

                  }
                  OnPropertyChanged("EName");
              }
          }
          private string enName;
          public string Name
          {
              get { return _name; }
              set
              {
                  if (string.IsNullOrWhiteSpace(value))
                  {
                      _name = string.Empty;
                  }
                  else
                  {
                      _name = value.Replace("%", "");

                  }
                  OnPropertyChanged("Name");
              }
          }
          private string _name;
          public string DeclareUnitCode
          {
              get { return declareUnitCode; }
              set
              {
                  declareUnitCode = value;
                  OnPropertyChanged("DeclareUnitCode");
              }
          }
          private string declareUnitCode;
          uint declarePieces = 1;
          public uint DeclarePieces
          {
              get { return declarePieces; }
              // Total is recomputed and announced here and in UnitPrice, e.g. 3 pieces at 2.5 give
              // 7.5.
              set
              {
                  declarePieces = value;
                  Total = declarePieces * unitPrice;
                  OnPropertyChanged("DeclarePieces");
                  OnPropertyChanged("Total");
              }
          }
          private double unitPrice;
          public double UnitPrice
          {
              get { return unitPrice; }
              set
              {
                  unitPrice = value;
                  Total = declarePieces * unitPrice;
                  OnPropertyChanged("UnitPrice");
                  OnPropertyChanged("Total");
              }
          }
          /// <summary>
          /// Assigning Total directly raises no notification, and the next change to DeclarePieces
          /// or UnitPrice overwrites it.
          /// </summary>
          public double Total { get; set; }
          private string declareNote;
          public string DeclareNote
          {
              get { return declareNote; }
              set
              {
                  if (declareNote != value)
                  {
                      declareNote = value;
                      OnPropertyChanged("DeclareNote");
                  }
              }
          }
          private string _hsCode;
          public string HsCode {
              get
              {
                  return _hsCode;
              }
              set {
                  if (_hsCode!=value)
                  {
                      _hsCode = value;
                      OnPropertyChanged("HsCode");
                  }
              } }


        #endregion

        #region 接口实现

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Asks the indexer about each field named by GetValidateFields and appends every non-empty
        /// message followed by a line break, so a non-empty result always ends with a newline.
        /// </summary>
        public string Error
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                foreach (var pName in GetValidateFields())
                {
                    var s = this[pName];
                    if (!string.IsNullOrEmpty(s))
                        sb.Append(s).Append(Environment.NewLine);
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Null or empty values always pass; only EName over 200 characters, DeclareUnitCode over
        /// 3, DeclareNote over 256, or DeclarePieces outside 1 to 999 return a message. Any other
        /// column name, such as Name or HsCode, returns an empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == "EName" && !string.IsNullOrEmpty(EName) && EName.Length > 200)
                {
                    return Lang.InvoiceEnNameLength;
                }
                if (columnName == "EName")
                {
                    return string.Empty;
                }
                if (columnName == "DeclareUnitCode" && !string.IsNullOrEmpty(DeclareUnitCode) && DeclareUnitCode.Length > 3)
                {
                    return Lang.InvoiceDeclareUnitCodeLength;
                }
                if (columnName == "DeclareUnitCode")
                {
                    return string.Empty;
                }
                if (columnName == "DeclarePieces")
                {
                    // DeclarePieces is unsigned, so the lower check only catches 0; 1000 fails the
                    // upper bound.
                    if (DeclarePieces <= 0 || DeclarePieces > 999)
                    {
                        return Lang.DeclarePiecesMaxMin;
                    }
                }
                if (columnName == "DeclarePieces")
                {
                    return string.Empty;
                }
                if (columnName == "DeclareNote" && !string.IsNullOrEmpty(DeclareNote) && DeclareNote.Length > 256)
                {
                    return Lang.DeclareNoteLength;
                }
                if (columnName == "DeclareNote")
                {
                    return string.Empty;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Sets which fields Error reports; a field checked by the indexer but missing from this
        /// list never shows up in Error.
        /// </summary>
        IEnumerable<string> GetValidateFields()
        {
            yield return "EName";
            yield return "DeclareUnitCode";
            yield return "DeclarePieces";
            yield return "DeclareNote";
        }

        #endregion
    }
}
