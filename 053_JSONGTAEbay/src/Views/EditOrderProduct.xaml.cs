/*
 * Edits one eBay order line item in a dialog. The constructor binds the item as DataContext and
 * keeps the order and invoice. Save copies the text boxes back onto the item and passes it, with
 * the invoice, to OrderBLL's UpdatePrduct. Cancel closes the dialog with a false result. Variation
 * text becomes EbayItemAttr entries: lines or '^' separate rows, ':' separates columns, so each
 * line is meant to read name:value.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Ebay.BLL;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace JSON.GTA.Ebay.Views
{
    /// <summary>
    /// EditOrderProduct.xaml 的交互逻辑
    /// </summary>
    public partial class EditOrderProduct : BaseWindow
    {
        private EbayItem _item;
        private EbayOrder _order;
        private EbayInvoice _invoice; 

        private const char RowSplitChar = '^';

        private const char ColumnSplitChar = ':';

        public EditOrderProduct(EbayItem item,EbayOrder order,EbayInvoice invoice)
        {
            InitializeComponent();
           // InitializeComponent runs first, so a null item still throws after the window has been
           // built.
           if(item==null)
               throw new ArgumentNullException("item"); 
            DataContext=_item=item;
            _order = order;
            _invoice = invoice;

        }
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Values are written one at a time, so if a later conversion fails (for example
                // price text "abc"), the fields set before it stay changed on the item even though
                // nothing is saved.
                _item.QuantityPurchased = Convert.ToInt32(this.txtQuantityPurchased.Text);
                _item.Specification = txtSpecification.Text;
                _item.CurrentPrice = Convert.ToDouble(txtCurrentPrice.Text);
                _item.Title = txtTitle.Text;
                //不经过换算不能改变价格
                _item.TotalPrice = Convert.ToDouble(txtTotalPrice.Text);
                _item.OrderLineItemID = _item.OrderLineItemID;

                _item.Variation = EncryptAttr(txtVariation.Text);

                OrderBLL.CreateInstance(AppContext.CurrentShop).UpdatePrduct(_item,_invoice);
                // DialogResult is set to true, which closes the dialog, only after the update call
                // returns.
                DialogResult = true;
            }
            catch
            {
                // Any conversion or update exception lands here, and the window stays open so the
                // input can be corrected.
                MessageBoxHelper.Confirm(Keywords.VariationInputError);
                return;
            }
        }
        /// <summary>
        /// 将Varition转成EbayItemAttr[]
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private EbayItemAttr[] EncryptAttr(string source)
        {
            var arrys = Decrypt(source); 

            if (arrys == null || arrys.Length==0) 
                return null; 

            EbayItemAttr[] itemattrs = new EbayItemAttr[arrys.Length];
            for (int i = 0; i < arrys.Length;i++ )
            {
                itemattrs[i] = new EbayItemAttr();
                // A row that does not split into exactly two parts leaves an attribute with no
                // Name or Value, so the array length always equals the row count.
                if (arrys[i].Length == 2)
                {
                    itemattrs[i].Name = arrys[i][0];
                    itemattrs[i].Value = new string[] { arrys[i][1] };
                }
            }

            return itemattrs.ToArray();
        }

        private string DecryptString(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return source;
            }

            // Each separator character is replaced by its character code written as decimal text.
            return source.Replace(RowSplitChar.ToString(), ((int)RowSplitChar).ToString("#0;"))
                          .Replace(ColumnSplitChar.ToString(), ((int)ColumnSplitChar).ToString("#0;"));
        }
        public string[][] Decrypt(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            // Example: "Color:Red\r\nSize:L" becomes "Color:Red^Size:L", then rows
            // ["Color:Red","Size:L"], then [["Color","Red"],["Size","L"]]; an empty row, such as
            // one from a trailing line break, yields a one-element row.
            source = source.Replace("\r\n", RowSplitChar.ToString());
            string[] rows = source.Split(RowSplitChar);
            string[][] dstString = new string[rows.Length][];

            for (int i = 0; i < rows.Length; i++)
            {
                dstString[i] = rows[i].Split(ColumnSplitChar);

                for (int j = 0; j < dstString[i].Length; j++)
                {
                    dstString[i][j] = DecryptString(dstString[i][j]);
                }
            }
            return dstString;
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
