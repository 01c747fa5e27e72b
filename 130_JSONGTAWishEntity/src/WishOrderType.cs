using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Wish.Entity
{
    /// <summary>
    /// Each value is a distinct power of two, so an order can carry several of these at once as a
    /// combined bit mask. A new member must take the next unused power of two, 4096, or it will
    /// overlap an existing flag.
    /// </summary>
    public enum WishOrderType
    {
        /// <summary>
        /// 1: Wish Express order
        /// </summary>
        WISH_EXPRESS = 1,

        /// <summary>
        /// 2: order is fulfilled by Wish
        /// </summary>
        FULFILLED_BY_WISH = 2,

        /// <summary>
        /// 4: order is fulfilled by own store ("Fulfilled by Merchant")
        /// </summary>
        FULFILLED_BY_STORE = 4,

        /// <summary>
        /// 8: LTL order
        /// </summary>
        LESS_THAN_TRUCKLOAD = 8,

        /// <summary>
        /// 16: premium shipping carrier upgrade required
        /// </summary>
        PREMIUM_SHIPPING_CARRIER_UPGRADE = 16,

        /// <summary>
        /// 32: advanced logisitics required
        /// </summary>
        ADVANCED_LOGISTICS = 32,

        /// <summary>
        /// 64: advanced logistics fee optional
        /// </summary>
        OPTIONAL_ADVANCED_LOGISTICS = 64,

        /// <summary>
        /// 128: confirmed delivery policy
        /// </summary>
        CONFIRMED_DELIVERY_POLICY = 128,

        /// <summary>
        /// 256: order has a VAT requirement
        /// </summary>
        VAT = 256,

        /// <summary>
        /// 512 sits between the VAT bit and the unification bit and keeps the power-of-two pattern,
        /// so it can be tested with a mask like any other flag here.
        /// </summary>
        PC_VAT = 512,

        /// <summary>
        /// 1024: unification initiative
        /// </summary>
        UNIFICATION_INITIATIVE = 1024,

        /// <summary>
        /// 2048: Max Delivery Days requirement
        /// </summary>
        MAX_DELIVERY_DAY_REQUIREMENT = 2048,

        // 同一类型的其它名称（OrderAPI）
        PREMIUMCARRIER_UPGRADED = PREMIUM_SHIPPING_CARRIER_UPGRADE,
        FBW = FULFILLED_BY_WISH,
        FBS = FULFILLED_BY_STORE,
        WISH_ADVANCED_LOGISTICS = ADVANCED_LOGISTICS,
    }
}
