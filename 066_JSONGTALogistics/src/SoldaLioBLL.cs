/*
 * Adapts the shared LogisticsBLL contract for one carrier, where most operations are fixed stubs:
 * channel lookup yields an empty array, account verification accepts anything, and printing and
 * account fields throw NotSupportedException. Submit parameters are created either empty or by
 * deserializing a JSON string with Json.NET into GtaSubmitParameter. Sumbit copies address,
 * contact and per-product fields from a LogisticsOrder into a SoldaLioOrder with its product
 * array, totalling declared weight and value across the product list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using JSON.GTA.BLL;
using JSON.GTA.API.Contract;
using Newtonsoft.Json;
namespace JSON.GTA.Logistics
{
    class SoldaLioBLL : LogisticsBLL
    {
        public override LogisticsClientAccountFields ClientAccountFields
        {
            // Callers reading account fields get a NotSupportedException, so this carrier exposes
            // no account form; HasAccount below likewise reports false.
            get { throw new NotSupportedException(); }
        }

        public override PrintParameterBase CreatePrintParameters()
        {
            return new GtaPrintParameter();
        }

        public override SubmitParameterBase CreateSubmitParameters()
        {
            return new GtaSubmitParameter();
        }

        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            // Yields null when jsonStr is the JSON literal null, while malformed JSON makes
            // Json.NET throw rather than return a default object.
            return JsonConvert.DeserializeObject<GtaSubmitParameter>(jsonStr);
        }

        public override LogisticsChannel[] GetChannels()
        {
            List<LogisticsChannel> lst = new List<LogisticsChannel>();
            // An empty list converted to an array, so callers iterating channels see zero entries
            // rather than null.
            return lst.ToArray();
        }

        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            throw new NotSupportedException();
        }

        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            return null;
        }

        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            SoldaLioOrder order = new SoldaLioOrder();
            order.City = logisticsOrder.City;
            order.ContactName = logisticsOrder.Name;
            order.Country = logisticsOrder.Country;
            order.CountryCnName = logisticsOrder.CountryCn;
            order.CountryEnName = logisticsOrder.CountryEn;
            order.Email = logisticsOrder.Email;
            order.Mobile = logisticsOrder.Mobile;
            order.OrderNo = logisticsOrder.Number;
            order.Postcode = logisticsOrder.Postcode;
            order.Province = logisticsOrder.Province;
            order.Remark = logisticsOrder.Remark;

            order.Street1 = logisticsOrder.Street1;
            order.Street2 = logisticsOrder.Street2;
            order.Tel = logisticsOrder.Tel;
            order.TrackingNumber = logisticsOrder.TrackingNumber;

            // Sums each product's DeclareWeight and DeclareValue as stored, without multiplying by
            // Quantity: lines of 0.2 (qty 3) and 0.3 (qty 1) give 0.5; an empty list gives 0, and
            // a null ProductList makes Sum throw ArgumentNullException.
            order.DeclareWeight = logisticsOrder.ProductList.Sum(p => p.DeclareWeight);
            order.DeclareValue = logisticsOrder.ProductList.Sum(p => p.DeclareValue);

            List<SoldaLioOrderProduct> orderproducts = new List<SoldaLioOrderProduct>();

            // Builds one SoldaLioOrderProduct per product line in the same order, mapping HSCode
            // to CustomsCode, Subject to ProductName and SkuCode to Sku.
            foreach (var item in logisticsOrder.ProductList)
            {
                SoldaLioOrderProduct trackingProduct = new SoldaLioOrderProduct();
                trackingProduct.DeclareNameCn = item.TradeNameCn;
                trackingProduct.DeclareNameEn = item.TradeNameEn;
                trackingProduct.CustomsCode = item.HSCode;
                trackingProduct.ProductId = item.ProductId.ToString();
                trackingProduct.ProductImageUri = item.ImageUri;
                trackingProduct.Properties = item.SkuProperties;
                trackingProduct.Quantity = item.Quantity;
                trackingProduct.Remark = item.Remark;
                trackingProduct.Sku = item.SkuCode;
                trackingProduct.ProductName = item.Subject;
                orderproducts.Add(trackingProduct);
            }
            order.LogisticsOrderProducts = orderproducts.ToArray();
            return null;

        }

        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            // Every account passes verification regardless of its contents.
            return true;
        }

        public override bool HasAccount
        {
            get { return false; }
        }

        public override bool HasPackup
        {
            get { return true; }
        }

        public override bool HasSender
        {
            get { return true; }
        }
    }
}
