/*
 * Turns a shop id into the nickname of the matching shop in AppContext.AssociatedShops. The
 * original value is returned unchanged when the id is not positive or no associated shop has it.
 */
using System;
using System.Linq;
using System.Windows.Data;
using JSON.GTA.Entity;

namespace JSON.GTA.Converter
{
    public class ShopNicknameConverter:IValueConverter
    {

        public object Convert(object value,Type targetType,object parameter,System.Globalization.CultureInfo culture)
        {
            int? shopId = value.ToInt32();
            // If the conversion yields null, the lifted comparison is false and the raw value is
            // returned.
            if (shopId > 0)
            {
                OnlineShop olShop = AppContext.AssociatedShops.FirstOrDefault(s => s.ShopId == shopId);
                if (olShop != null)
                {
                    return (object)olShop.Nickname;
                }
            }
            return value;
        }

        public object ConvertBack(object value,Type targetType,object parameter,System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
