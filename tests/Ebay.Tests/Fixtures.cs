/*
 * Builds the XML the tests load into the server: one fixed-price listing and one order whose
 * single line buys two of it. The order line's ItemID, title and SKU match the listing, so order
 * downloads find the listing they refer to. The order id is the only value a caller chooses.
 */
using System.Xml.Linq;

namespace Ebay.Tests
{
    /// <summary>
    /// What the stand-in holds for the tests: one paid order of two pieces of one listing.
    /// </summary>
    static class Fixtures
    {
        public static XElement Listing()
        {
            // Item 110000000500 with SKU MUG-BLUE, price 12.5, 10 in stock and status Active. The
            // listing tests read and revise this item and end it.
            return XElement.Parse(@"<Item><ItemID>110000000500</ItemID><Title>Blue ceramic mug</Title><Site>US</Site><Currency>USD</Currency>
  <SellingStatus><CurrentPrice currencyID='USD'>12.5</CurrentPrice><ListingStatus>Active</ListingStatus></SellingStatus>
  <StartPrice currencyID='USD'>12.5</StartPrice><SKU>MUG-BLUE</SKU><Quantity>10</Quantity><ListingType>FixedPriceItem</ListingType><ListingDuration>GTC</ListingDuration>
  <PrimaryCategory><CategoryID>20625</CategoryID><CategoryName>Mugs</CategoryName></PrimaryCategory><ShipToLocations>Worldwide</ShipToLocations>
  <ListingDetails><StartTime>2026-12-01T00:00:00.000Z</StartTime><EndTime>2026-12-31T00:00:00.000Z</EndTime><ViewItemURL>http://www.ebay.com/itm/110000000500</ViewItemURL></ListingDetails></Item>");
        }

        public static XElement Order(string orderId)
        {
            // orderId goes into the markup as is, so it must hold no XML markup characters or
            // Parse throws. The amounts agree: 2 × 12.5 = 25.0 subtotal, plus 3.0 shipping = 28.0
            // total and amount paid.
            return XElement.Parse(@"<Order><OrderID>" + orderId + @"</OrderID><OrderStatus>Completed</OrderStatus>
  <CheckoutStatus><eBayPaymentStatus>NoPaymentFailure</eBayPaymentStatus><LastModifiedTime>2026-12-01T08:00:00.000Z</LastModifiedTime><Status>Complete</Status></CheckoutStatus>
  <AmountPaid currencyID='USD'>28.0</AmountPaid><Subtotal currencyID='USD'>25.0</Subtotal><Total currencyID='USD'>28.0</Total>
  <ShippingServiceSelected><ShippingService>USPSFirstClass</ShippingService><ShippingServiceCost currencyID='USD'>3.0</ShippingServiceCost></ShippingServiceSelected>
  <ShippingAddress><Name>Ann Buyer</Name><Street1>1 Main St</Street1><CityName>Springfield</CityName><StateOrProvince>IL</StateOrProvince>
    <Country>US</Country><CountryName>United States</CountryName><Phone>555-0100</Phone><PostalCode>62701</PostalCode><AddressOwner>eBay</AddressOwner></ShippingAddress>
  <CreatedTime>2026-12-01T07:00:00.000Z</CreatedTime><PaidTime>2026-12-01T07:30:00.000Z</PaidTime><BuyerUserID>annbuyer</BuyerUserID>
  <ShippingDetails><SellingManagerSalesRecordNumber>1001</SellingManagerSalesRecordNumber></ShippingDetails>
  <TransactionArray><Transaction><Buyer><Email>ann@example.com</Email></Buyer>
    <Item><ItemID>110000000500</ItemID><Site>US</Site><Title>Blue ceramic mug</Title><SKU>MUG-BLUE</SKU></Item>
    <QuantityPurchased>2</QuantityPurchased><TransactionID>900001</TransactionID><TransactionPrice currencyID='USD'>12.5</TransactionPrice>
    <OrderLineItemID>110000000500-900001</OrderLineItemID><TransactionSiteID>US</TransactionSiteID><Platform>eBay</Platform></Transaction></TransactionArray>
</Order>");
        }
    }
}
