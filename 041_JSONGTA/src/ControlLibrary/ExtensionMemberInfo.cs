/*
 * Converts member permission records between the editing model, MemberInfoPRE with its selectable
 * menu and shop items, and the service contract MemberInfo. Going to the service, selected menu
 * items are folded into one NavigationMenus value and selected shops become ShopInfo objects.
 * Coming back, that value and the shop list are expanded into selection flags on the model's
 * existing items. Passwords travel only outward: they are hashed on the way out and blanked on the
 * way back.
 */
using JSON.GTA.API.Contract;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Security;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 权限对象代码的扩展方法
    /// </summary>
    public static class ExtensionMemberInfo
    {

        /// <summary>
        /// 将权限仓储对象转换成权限服务对象
        /// </summary>
        /// <param name="memberInfoPRE"></param>
        /// <returns></returns>
        public static MemberInfo ToMemberInfoAPI(this MemberInfoPRE memberInfoPRE)
        {
            //把本身就有的网店权限带上去
            MemberInfo memberInfo = new MemberInfo(memberInfoPRE.Id,
                memberInfoPRE.Account,
                memberInfoPRE.Password,
                memberInfoPRE.ShopItems.ToShopInfos());
            // A blank password keeps the raw value already passed to the constructor, so an empty
            // entry is not hashed.
            if (!string.IsNullOrWhiteSpace(memberInfoPRE.Password))
            {
                // The FormsAuthentication MD5 hash replaces the plain text before the object
                // leaves the client.
                memberInfo.Password = FormsAuthentication.HashPasswordForStoringInConfigFile(memberInfoPRE.Password, "MD5");
            }
            memberInfo.ParentId = memberInfoPRE.ParentId;
            memberInfo.IsEnable = memberInfoPRE.IsEnabled;

            IEnumerable<NavigationMenusItem> selectedNavigationItem = memberInfoPRE.NavigationMenusItems.Where(p => p.IsSelected);

            // Each selected menu counts as a flag, and their integer values are added. With
            // selected values 1 and 4 the result is 5. Adding gives the same result as combining
            // the flags only when the values use distinct bits.
            memberInfo.NavigationMenu = (NavigationMenus)selectedNavigationItem.Sum(p => (int)p.NavigationMenus);
            return memberInfo;
        }


        /// <summary>
        /// 将网店对象转换成服务已的网店对象
        /// </summary>
        /// <param name="shopItems"></param>
        /// <returns></returns>
        public static List<API.Contract.ShopInfo> ToShopInfos(this IList<ShopItem> shopItems)
        {
            // Unselected items are skipped, so an empty or fully unselected list gives an empty
            // list, not null.
            var list = new List<API.Contract.ShopInfo>();
            foreach (var item in shopItems)
            {
                if (item.IsSelected)
                {
                    var isDefault = AppContext.CheckUpShopIsPurchase(item.Shop.ShopIdentity);
                    // A fresh Guid is made on every call and the owner is the signed-in member, so
                    // converting the same selection twice gives different ShopInfo ids.
                    API.Contract.ShopInfo shopInfo = new API.Contract.ShopInfo(
                        Guid.NewGuid(),
                        item.Shop.ShopId,
                        AppContext.OnlineAccount.GetMemberId(),
                        item.Shop.ShopIdentity,
                        item.Shop.ShopType, isDefault,
                        item.Shop.ExpirationDate,
                        item.Shop.Nickname,
                        null, null, null,
                        ShopSite.China, false
                        );

                    list.Add(shopInfo);
                }
            }
            return list;
        }



        /// <summary>
        /// 将权限对象服务对象转换这仓储对象
        /// </summary>
        /// <param name="memberInfo"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static MemberInfoPRE ToMemberInfoPRE(this MemberInfo memberInfo, int index)
        {
            MemberInfoPRE model = new MemberInfoPRE();
            model.Id = memberInfo.Id;//id
            model.Index = index;
            model.ParentId = memberInfo.ParentId;
            // The stored hash is not brought back, and leaving Password empty means
            // ToMemberInfoAPI will not hash it again.
            model.Password = "";
            model.IsEnabled = memberInfo.IsEnable;
            model.Account = memberInfo.Account;

            foreach (NavigationMenusItem item in model.NavigationMenusItems)
            {
                // A menu item is selected when all of its bits are set in the combined value. For
                // example, item 4 against 5 gives 4 & 5 = 4, so it is selected, while item 2 gives
                // 0 and stays clear.
                if (((item.NavigationMenus) & memberInfo.NavigationMenu) == item.NavigationMenus)
                {
                    item.IsSelected = true;
                }
            }
            foreach (ShopItem item in model.ShopItems)
            {
                // A shop is selected when the member's Shops has an entry whose Id equals the
                // shop's ShopId. A null Shops leaves every shop unselected.
                if (memberInfo.Shops!=null&&memberInfo.Shops.FirstOrDefault(p => p.Id == item.Shop.ShopId)!=null)
                {
                    item.IsSelected = true;
                }
            }

            return model;

        }

        /// <summary>
        /// 将权限服务对象集合转换成权限仓储对象结合
        /// </summary>
        /// <param name="memberInfos"></param>
        /// <returns></returns>
        public static List<MemberInfoPRE> ToMemberInfoPREs(this List<MemberInfo> memberInfos)
        {
            List<MemberInfoPRE> memberInfoPRE = new List<MemberInfoPRE>();
            // The index is increased before use, so the first member gets 1.
            int index = 0;
            foreach (MemberInfo memberInfo in memberInfos)
            {
                index++;
                memberInfoPRE.Add(memberInfo.ToMemberInfoPRE(index));
            }
            return memberInfoPRE;
        }


    }
}
