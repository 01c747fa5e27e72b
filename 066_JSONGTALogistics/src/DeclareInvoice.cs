/*
 * Holds one customs invoice line for an order and checks its fields through IDataErrorInfo, with
 * messages taken from Lang. Setting DeclarePieces or UnitPrice recomputes Total and raises change
 * events for both the edited property and Total, so bound views stay in step. Error walks the
 * names from GetValidateFields, asks the indexer about each one, and joins the non-empty messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 报关发票
    /// </summary>
    public class DeclareInvoice : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// 报关英文名称
        /// </summary>
        private string enName;

        /// <summary>
        /// 报关英文名称;
        /// 最大200个字符
        /// </summary>
        public string EName
        {
            set
            {
                // Every percent sign is stripped before storing, so "10% cotton" is kept as "10
                // cotton" and the length check sees the shortened text.
                this.enName = value.Replace("%", "");
                OnPropertyChanged("EName");
            }
            get
            {
                return this.enName;
            }
        }

        /// <summary>
        /// 品名
        /// </summary>
        public string Name { set; get; }

        /// <summary>
        /// 计量单位代码
        /// </summary>
        public string DeclareUnitCode
        {
            set
            {
                this.declareUnitCode = value;
                OnPropertyChanged("DeclareUnitCode");
            }
            get
            {
                return this.declareUnitCode;
            }
        }

        private string declareUnitCode;

        /// <summary>
        /// 件数
        /// 1-999
        /// </summary>
        public uint DeclarePieces
        {
            set
            {
                this.declarePieces = value;
                // The uint count is widened to double before multiplying, so 3 pieces at 2.5 gives
                // Total 7.5; Total's own setter raises nothing, so "Total" is announced here.
                Total = declarePieces * unitPrice;
                OnPropertyChanged("DeclarePieces");
                OnPropertyChanged("Total");
            }
            get
            {
                return this.declarePieces;
            }
        }

        /// <summary>
        /// Starts at 1 so a new line already passes the 1-999 range check and Total is simply the
        /// unit price.
        /// </summary>
        private uint declarePieces = 1;

        /// <summary>
        /// 单价
        /// </summary>
        public double UnitPrice
        {
            set 
            {
                this.unitPrice = value;
                // Same recomputation as in DeclarePieces, so Total follows whichever of the two
                // values changed last.
                Total = declarePieces * unitPrice;
                OnPropertyChanged("UnitPrice");
                OnPropertyChanged("Total");
            }
            get 
            {
                return this.unitPrice;
            }
        }

        private double unitPrice;

        /// <summary>
        /// 总和
        /// </summary>
        public double Total { set; get; }

        /// <summary>
        /// 备注
        /// 最大256个字符
        /// </summary>
        public string DeclareNote { set; get; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raising the event with no subscribers is a no-op, so the setters can call this before
        /// any view is bound.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region 校验
        /// <summary>
        /// Each non-empty message is followed by a line break, so a 201-character EName plus 0
        /// pieces yields two lines; with no problems the result is the empty string.
        /// </summary>
        public string Error
        {
            get
            {
                System.Text.StringBuilder strbuilder = new System.Text.StringBuilder();
                string temp;
                foreach (var fieldName in GetValidateFields())
                {
                    temp = this[fieldName];
                    if (!string.IsNullOrEmpty(temp))
                    {
                        strbuilder.Append(temp).Append(Environment.NewLine);
                    }
                }
                return strbuilder.ToString();
            }
        }

        /// <summary>
        /// Only these four names are checked; Name, UnitPrice and Total have no rule in the
        /// indexer.
        /// </summary>
        private IEnumerable<string> GetValidateFields()
        {
            yield return "EName";
            yield return "DeclareUnitCode";
            yield return "DeclarePieces";
            yield return "DeclareNote";

            yield break;
        }

        #region IDataErrorInfo 成员

        /// <summary>
        /// Each known name returns as soon as its own rule has been checked, and any other name
        /// falls through to the empty string.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Null or empty passes; only text longer than 200 characters, counted after the
                // percent signs were removed, is flagged.
                if (columnName == "EName"
                    && !string.IsNullOrEmpty(this.EName)
                    && this.EName.Length > 200)
                {
                    return Lang.InvoiceEnNameLength;
                }
                else if (columnName == "EName")
                {
                    return string.Empty;
                }

                if (columnName == "DeclareUnitCode"
                    && !string.IsNullOrEmpty(this.DeclareUnitCode)
                    && this.DeclareUnitCode.Length > 3)
                {
                    return Lang.InvoiceDeclareUnitCodeLength;
                }
                else if (columnName == "DeclareUnitCode")
                {
                    return string.Empty;
                }

                if (columnName == "DeclarePieces")
                {
                    // With an unsigned count, "<= 0" only catches 0, so the valid range is 1 to
                    // 999 and 1000 is rejected.
                    if (this.DeclarePieces <= 0
                        || this.DeclarePieces > 999)
                    {
                        return Lang.DeclarePiecesMaxMin;
                    }
                }
                if (columnName == "DeclarePieces")
                {
                    return string.Empty;
                }

                if (columnName == "DeclareNote"
                    && !string.IsNullOrEmpty(this.DeclareNote)
                    && this.DeclareNote.Length > 256)
                {
                    return Lang.DeclareNoteLength;
                }
                else if (columnName == "DeclareNote")
                {
                    return string.Empty;
                }

                return string.Empty;
            }
        }

        #endregion
        #endregion
    }
}
