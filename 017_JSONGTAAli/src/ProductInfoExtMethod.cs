/*
 * Converts Ali product items into ProductInfoUOD rows for the control library, numbering them from
 * 1, and adds a helper that plays the system error sound.
 */
using JSON.GTA.ControlLibrary;
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using System;

namespace JSON.GTA.Ali
{
    public static class AliProductInfoExtMethod
    {
        public static ProductInfoUOD ToProductInfoUOD(this AliProductItem aliProduct, int index)
        {
            // OnlineState is mapped by enum name, so a name that is not in ProductOnlineState
            // makes Enum.Parse throw.
            return new ProductInfoUOD
            {
                ImageUrl = aliProduct.Image,
                Index = index,
                IsTaobao = aliProduct.IsTaobao,
                ProductId = aliProduct.ProductId.Value,
                Title = aliProduct.Subject,
                OnlineState = (ProductOnlineState)Enum.Parse(typeof(ProductOnlineState), aliProduct.OnlineState.ToString())
            };
        }

        public static IList<ProductInfoUOD> ToProductInfoUODs(this IList<AliProductItem> aliProducts)
        {
            int index = 0;
            List<ProductInfoUOD> list = new List<ProductInfoUOD>();
            foreach (AliProductItem item in aliProducts)
            {
                // Incremented before use, so the first item gets Index 1 and the last gets the
                // list's count.
                index++;
                list.Add(item.ToProductInfoUOD(index));
            }
            return list;
        }
    }


    public class Sounds
    {

        public static void ErrorSounds()
        {
            System.Media.SystemSounds.Hand.Play();
        }
    }



}
