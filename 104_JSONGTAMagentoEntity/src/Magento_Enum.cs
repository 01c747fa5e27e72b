using System;
using System.Linq;

namespace JSON.GTA.Magento.Entity
{
    #region Enum

    /// <summary>
    /// product(simple) type
    /// </summary>
    public enum MgtProductType : byte
    {
        /// <summary>
        /// Simple Product
        /// </summary>
        Simple = 0,
        /// <summary>
        /// Grouped Product
        /// </summary>
        Grouped = 1,
        /// <summary>
        /// Configurable Product
        /// </summary>
        Configurable = 2,
        /// <summary>
        /// Virtual Product
        /// </summary>
        Virtual = 3,
        /// <summary>
        /// Bundle Product
        /// </summary>
        Bundle = 4,
        /// <summary>
        /// Downloadable Product
        /// </summary>
        Downloadable = 5
    }

    /// <summary>
    /// product status
    /// </summary>
    public enum MgtProductStatus : byte
    {
        /// <summary>
        /// enabled
        /// </summary>
        Enabled = 1,
        /// <summary>
        /// disabled
        /// </summary>
        Disabled = 2
    }

    /// <summary>
    /// product visibility
    /// </summary>
    public enum MgtProductVisibility : byte
    {
        /// <summary>
        /// NotVisibleIndividually
        /// </summary>
        NotVisibleIndividually = 1,
        /// <summary>
        /// Category
        /// </summary>
        Category = 2,
        /// <summary>
        /// Search
        /// </summary>
        Search = 3,
        /// <summary>
        /// CategoryAndSearch
        /// </summary>
        CategoryAndSearch = 4
    }

    /// <summary>
    /// product customer group
    /// </summary>
    public enum MgtProductCustomerGroup : byte
    {
        /// <summary>
        /// These values have no doc comments of their own. All = 4 is a separate value and not a
        /// combination of the others, so test it with equality, not bit masks. Casting a byte
        /// outside 0 to 4 still succeeds, because C# enums do not check their range.
        /// </summary>
        NotLoggedIn = 0,
        General = 1,
        Wholesale = 2,
        /// <summary>
        /// Retailer = 3 and All = 4 come straight after Wholesale = 2. Renumbering any of them
        /// changes the stored byte each one maps to.
        /// </summary>
        Retailer = 3,
        /// <summary>
        /// The underlying type is byte, so values must stay within 0 to 255. Adding a member above
        /// 255 will not compile.
        /// </summary>
        All = 4
    }

    /// <summary>
    /// product stock state
    /// </summary>
    public enum MgtProductStock : byte
    {
        /// <summary>
        /// OutOfStock
        /// </summary>
        OutOfStock = 0,
        /// <summary>
        /// InStock
        /// </summary>
        InStock = 1
    }

    /// <summary>
    /// product Tax class
    /// </summary>
    [Flags]
    public enum MgtProductTaxClass : byte
    {
        /// <summary>
        /// None
        /// </summary>
        None = 0,
        /// <summary>
        /// Taxable Goods
        /// </summary>
        TaxableGoods = 2,
        /// <summary>
        /// Shipping
        /// </summary>
        Shipping = 4
    }

    /// <summary>
    /// aggregated load state
    /// </summary>
    public enum MgtLoadStatus
    {
        /// <summary>
        /// state of before loaded
        /// </summary>
        NoLoad = 0,
        /// <summary>
        /// now loaded, but not load complete
        /// </summary>
        Loading,
        /// <summary>
        /// state of load completion
        /// </summary>
        Loaded
    }

    /// <summary>
    /// local update state of products
    /// </summary>
    public enum MgtProductLocalStatus : byte
    {
        /// <summary>
        /// same as shop
        /// </summary>
        Online = 0,
        /// <summary>
        /// update in local
        /// </summary>
        Update,
        /// <summary>
        /// insert in local
        /// </summary>
        New,
        /// <summary>
        /// delete from local
        /// </summary>
        Delete
    }

    /// <summary>
    /// option type of product
    /// </summary>
    public enum MgtProductOptionType : byte
    {
        /// <summary>
        /// Field
        /// </summary>
        Field = 0,
        /// <summary>
        /// Area
        /// </summary>
        Area = 1,
        /// <summary>
        /// File
        /// </summary>
        File = 2,
        /// <summary>
        /// Drop-down
        /// </summary>
        DropDown = 3,
        /// <summary>
        /// Radio Button
        /// </summary>
        Radio = 4,
        /// <summary>
        /// Checkbox
        /// </summary>
        Checkbox = 5,
        /// <summary>
        /// Multiple Select
        /// </summary>
        Multiple = 6,
        /// <summary>
        /// Date
        /// </summary>
        Date = 7,
        /// <summary>
        /// Date and Time
        /// </summary>
        DateTime = 8,
        /// <summary>
        /// Time
        /// </summary>
        Time = 9,
    }

    /// <summary>
    /// option price type
    /// </summary>
    public enum MgtPriceType : byte
    {
        /// <summary>
        /// Fixed
        /// </summary>
        Fixed = 0,
        /// <summary>
        /// Percent
        /// </summary>
        Percent = 1,
    }

    /// <summary>
    /// order address type
    /// </summary>
    public enum MgtOrderAdressType : byte
    {
        /// <summary>
        /// billing address
        /// </summary>
        Billing = 1,
        /// <summary>
        /// shipping address
        /// </summary>
        Shipping = 2
    }

    #endregion
}
