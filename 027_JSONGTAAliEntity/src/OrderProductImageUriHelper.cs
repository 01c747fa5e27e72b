/*
 * Rewrites product image addresses to the thumbnail size a shop prefers. The shop overload looks
 * up the size, caching it per shop id in a static dictionary, and hands off to the size overload.
 * That overload normalises the address and swaps a 50x50 suffix for the chosen size.
 */
using System.Collections.Generic;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.Entity
{
    internal static class OrderProductImageUriHelper
    {
        public static string GetImageUri(OnlineShop currentShop, string imageUri)
        {
            // Without a shop the address is returned untouched, so not even the blank-address
            // placeholder applies.
            if (currentShop != null)
            {
                OrderProductImgSizes size = GetImageSize(currentShop);
                return GetImageUri(imageUri, size);
            }
            return imageUri;
        }

        public static string GetImageUri(string imageUri, OrderProductImgSizes imageSize)
        {
            if (string.IsNullOrWhiteSpace(imageUri))
            {
                // Blank input is replaced by a fixed placeholder image address.
                imageUri = "https://erp.shop.example/static/img/timg.jpg";
            }

            // Every '_200x200.jpg' is removed. Example: 'x.jpg_200x200.jpg' becomes 'x.jpg', which
            // then lacks the 50x50 suffix and is returned as 'x.jpg'.
            imageUri = imageUri?.Replace("_200x200.jpg", "");

            const string dest = ".jpg_50x50.jpg";
            // Only addresses that end in '.jpg_50x50.jpg', compared case-insensitively, and are
            // longer than it are resized; others come back as they are.
            if (string.IsNullOrEmpty(imageUri) || imageUri.Length <= dest.Length ||
                string.Compare(imageUri.Substring(imageUri.Length - dest.Length), dest, true) != 0)
            {
                return imageUri;
            }
            // Example: 'a/b.jpg_50x50.jpg' gives src 'a/b', so PixelsFor100 returns
            // 'a/b.jpg_100x100.jpg' and Original returns 'a/b.jpg'. Default and any other size
            // keep the 50x50 form.
            string src = imageUri.Replace(dest, "");
            switch (imageSize)
            {
                case OrderProductImgSizes.PixelsFor100:
                    return src + ".jpg_100x100.jpg";
                case OrderProductImgSizes.PixelsFor200:
                    return src + ".jpg_200x200.jpg";
                case OrderProductImgSizes.Original:
                    return src + ".jpg";
                default:
                    return imageUri;
            }
        }

        static OrderProductImgSizes GetImageSize(OnlineShop currentShop)
        {
            OrderProductImgSizes size;
            // The lock guards the shared dictionary across threads. A shop's size is read once and
            // then cached, so later changes to its setting are not picked up. Shops without an
            // AliShopSetting get Default.
            lock (_dictionary)
            {
                if (!_dictionary.TryGetValue(currentShop.ShopId, out size))
                {
                    var shopSetting = currentShop.Setting as AliShopSetting;
                    if (shopSetting != null)
                    {
                        size = shopSetting.OrderProductImgSize;
                    }
                    else
                    {
                        size = OrderProductImgSizes.Default;
                    }
                    _dictionary[currentShop.ShopId] = size;
                }
            }
            return size;
        }

        static readonly Dictionary<long, OrderProductImgSizes> _dictionary = new Dictionary<long, OrderProductImgSizes>();
    }
}
