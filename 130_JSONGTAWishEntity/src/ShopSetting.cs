/*
 * Stores per-shop defaults for declarations, order loading and mergeable marking, and converts
 * them to and from a string through GenericSerializer.
 */
using JSON.GTA.Entity;
using System;
using JSON.GTA.Utilities;

namespace JSON.GTA.Wish.Entity
{
    [Serializable]
    public class ShopSetting : IShopSetting
    {
        /// <summary>
        /// A new instance starts with Local declaration and an order load window of 1 Month.
        /// DeSerialization returns these same defaults as its fallback.
        /// </summary>
        private DefaultDeclare _declareSetting = DefaultDeclare.Local;
        public DefaultDeclare DeclareSetting
        {
            get { return _declareSetting; }
            set { _declareSetting = value; }
        }
        private int _orderDefaultLoadValue = 1;

        public int OrderDefaultLoadValue
        {
            get { return _orderDefaultLoadValue; }
            set { _orderDefaultLoadValue = value; }
        }
        private bool _isMergeableMark;
        public bool IsMergeableMark
        {
            get { return _isMergeableMark; }
            set
            {
                // No change notification is raised here. The comparison only skips a redundant
                // assignment.
                if (_isMergeableMark != value)
                {
                    _isMergeableMark = value;
                }
            }
        }
        private DateTimeUnit _orderDefaultLoadUnit = DateTimeUnit.Month;

        public DateTimeUnit OrderDefaultLoadUnit
        {
            get { return _orderDefaultLoadUnit; }
            set { _orderDefaultLoadUnit = value; }
        }
        public string Serialization()
        {
            return GenericSerializer.Serialize<ShopSetting>(this);
        }

        /// <summary>
        /// Ignores this instance's values and builds a new object from the string. A null result or
        /// any exception from the serializer yields a default ShopSetting, so callers never receive
        /// null.
        /// </summary>
        public IShopSetting DeSerialization(string settingstring)
        {
            try
            {
                ShopSetting setting = GenericSerializer.Deserialize<ShopSetting>(settingstring);
                return setting == null ? new ShopSetting() : setting;
            }
            catch
            {
                return new ShopSetting();
            }
        }

    }
}
