/*
 * Plain data classes shaped like the shop's SOAP v2 messages, used as arguments and results of
 * MagentoServiceClient calls. They hold only public fields and no logic. Most numbers, prices,
 * quantities and dates travel as strings, so callers parse them; MgtProductApi, for instance,
 * reads prices with the invariant culture. Nested types (addresses, item lines, status history,
 * payment, stock data, child categories) are referenced by field, so a whole order or product
 * arrives as one object graph. catalogCategoryTree inherits from catalogCategoryEntity, and
 * catalogProductReturnEntity inherits from catalogProductCreateEntity.
 */
namespace JSON.GTA.Magento.IAPI.MagentoService
{
    // Magento SOAP v2 的数据类型：只含调用处读写的字段

    public class filters { }

    /// <summary>
    /// One order line and the quantity to act on; qty is a double, so fractional quantities fit,
    /// and salesOrderCreditmemoData carries an array of these.
    /// </summary>
    public class orderItemIdQty
    {
        public int order_item_id;
        public double qty;
    }

    /// <summary>
    /// Node of a category tree: children holds nested nodes of the same type, so the tree is walked
    /// recursively. Ids, flags and positions are ints here, unlike most order fields.
    /// </summary>
    public class catalogCategoryEntity
    {
        public int category_id;
        public string name;
        public int is_active;
        public int position;
        public int level;
        public catalogCategoryEntity[] children;
    }

    /// <summary>
    /// Adds no fields, so a tree root has the same shape as any child node.
    /// </summary>
    public class catalogCategoryTree : catalogCategoryEntity { }

    public class salesOrderInvoiceEntity
    {
    }
    public class salesOrderShipmentEntity
    {
    }
    public class salesOrderCreditmemoEntity
    {
        public string base_grand_total;
        public string base_shipping_amount;
        public string created_at;
    }
    /// <summary>
    /// Credit memo input: qtys gives per-line quantities, and the shipping and adjustment amounts
    /// are doubles rather than strings.
    /// </summary>
    public class salesOrderCreditmemoData
    {
        public orderItemIdQty[] qtys;
        public double shipping_amount;
        public double adjustment_positive;
        public double adjustment_negative;
    }
    /// <summary>
    /// Summary row of an order list; every total and date is a string, so any arithmetic needs
    /// parsing first.
    /// </summary>
    public class salesOrderListEntity
    {
        public string order_id;
        public string increment_id;
        public string billing_name;
        public string shipping_name;
        public string created_at;
        public string updated_at;
        public string status;
        public string store_name;
        public string order_currency_code;
        public string subtotal;
        public string shipping_amount;
        public string grand_total;
        public string total_paid;
        public string total_refunded;
    }
    /// <summary>
    /// Full order: the list fields plus customer data, both addresses, item lines, status history
    /// and payment; reference fields stay null unless filled.
    /// </summary>
    public class salesOrderEntity
    {
        public string order_id;
        public string increment_id;
        public string created_at;
        public string updated_at;
        public string status;
        public string store_name;
        public string order_currency_code;
        public string subtotal;
        public string shipping_amount;
        public string grand_total;
        public string total_paid;
        public string total_refunded;
        public string customer_firstname;
        public string customer_lastname;
        public string customer_group_id;
        public string customer_email;
        public salesOrderAddressEntity billing_address;
        public salesOrderAddressEntity shipping_address;
        public salesOrderItemEntity[] items;
        public salesOrderStatusHistoryEntity[] status_history;
        public salesOrderPaymentEntity payment;
    }
    public class customerCustomerEntity { }
    public class customerCustomerEntityToCreate { }
    public class customerGroupEntity
    {
        public int customer_group_id;
        public string customer_group_code;
    }
    public class customerAddressEntityItem { }
    public class customerAddressEntityCreate { }
    public class directoryCountryEntity { }
    public class directoryRegionEntity { }
    public class salesOrderStatusHistoryEntity
    {
        public string comment;
        public string created_at;
        public string status;
        public string is_customer_notified;
    }
    /// <summary>
    /// Quantities (ordered, invoiced, shipped, refunded) and money amounts are all strings, and
    /// product_options is a single string.
    /// </summary>
    public class salesOrderItemEntity
    {
        public string item_id;
        public string product_id;
        public string name;
        public string sku;
        public string base_original_price;
        public string tax_amount;
        public string discount_amount;
        public string row_total;
        public string base_price;
        public string qty_ordered;
        public string qty_invoiced;
        public string qty_shipped;
        public string qty_refunded;
        public string product_options;
    }
    public class salesOrderAddressEntity
    {
        public string firstname;
        public string lastname;
        public string company;
        public string street;
        public string city;
        public string region;
        public string postcode;
        public string country_id;
        public string telephone;
        public string fax;
    }
    public class salesOrderPaymentEntity
    {
        public string method;
    }

    /// <summary>
    /// Row of catalogProductList; MgtProductApi converts product_id to an int and matches sku with
    /// exact, case-sensitive equality.
    /// </summary>
    public class catalogProductEntity
    {
        public string product_id;
        public string sku;
        public string name;
    }

    /// <summary>
    /// Publish sends this for both create and update; numbers go out as invariant-culture strings,
    /// and the id arrays are null when the source list is null.
    /// </summary>
    public class catalogProductCreateEntity
    {
        public string name;
        public string description;
        public string short_description;
        public string weight;
        public string status;
        public string url_key;
        public string visibility;
        public string price;
        public string special_price;
        public string tax_class_id;
        public string meta_title;
        public string meta_keyword;
        public string meta_description;
        public string[] category_ids;
        public string[] website_ids;
        public catalogInventoryStockItemUpdateEntity stock_data;
    }

    /// <summary>
    /// Adds the identity fields a product read returns; GetFullInfo parses type ignoring case.
    /// </summary>
    public class catalogProductReturnEntity : catalogProductCreateEntity
    {
        public string product_id;
        public string sku;
        public string type;
        public string set;
    }

    /// <summary>
    /// is_in_stock counts as in stock only when it equals 1, and Publish writes 1 or 0.
    /// </summary>
    public class catalogInventoryStockItemUpdateEntity
    {
        public string qty;
        public int is_in_stock;
    }

    public class catalogProductAttributeSetEntity
    {
        public int set_id;
        public string name;
    }

    /// <summary>
    /// MgtWebsiteApi groups these by website_id and treats a store as active only when is_active
    /// equals 1.
    /// </summary>
    public class storeEntity
    {
        public int store_id;
        public string code;
        public int website_id;
        public int group_id;
        public string name;
        public int sort_order;
        public int is_active;
    }
}
