/*
 * Checks the order filter's product-property condition and its round trip through XmlSerializer.
 * An invoice passes when any one listed property set matches its order's colour and size, with
 * case ignored, since "Color:red" matches "Red". After reloading, ProductProperties holds each set
 * in its text form in list order, and the reloaded filter must still match.
 */
using System.IO;
using System.Xml.Serialization;
using JSON.GTA.Entity.Filter;
using JSON.GTA.Wish.Entity;
using Xunit;

namespace Wish.Tests
{
    /// <summary>
    /// The order filter's product-property condition (126 OrderFilterManager over 130 OrderFilterConditions)
    /// </summary>
    public class OrderFilterTests
    {
        [Fact]
        public void ProductPropertiesMatchTheOrdersColourAndSizeAndSurviveSaving()
        {
            OrderProductPropertyCollection red, blueM;
            Assert.True(OrderProductPropertyCollection.TryCreate("Color:red", out red));
            Assert.True(OrderProductPropertyCollection.TryCreate("Color:blue;Size:M", out blueM));
            var filter = new OrderFilterConditions { ProductPropertyList = new[] { blueM } };
            var invoice = new WishInvoice(new WishOrder { OrderID = "f-1", Color = "Red", Size = "M" }, new WishShop());

            // "Color:blue;Size:M" fails even though the size matches, because the colour must
            // match too. Adding "Color:red" makes it pass, since one matching set is enough.
            Assert.False(OrderFilterConditions.Filter(invoice, filter, null));
            filter.ProductPropertyList = new[] { blueM, red };
            Assert.True(OrderFilterConditions.Filter(invoice, filter, null));

            var serializer = new XmlSerializer(typeof(OrderFilterConditions));
            var text = new StringWriter();
            serializer.Serialize(text, filter);
            var loaded = (OrderFilterConditions)serializer.Deserialize(new StringReader(text.ToString()));
            Assert.Equal(new[] { "Color:blue;Size:M", "Color:red" }, loaded.ProductProperties);
            Assert.True(OrderFilterConditions.Filter(invoice, loaded, null));
        }
    }
}
