/*
 * Turns service RequestPayment objects into RequestPavment display models, either one at a time or
 * as a list with indexes starting at 1.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace JSON.GTA.ControlLibrary
{
    public static class RequestPavmentExtensionMethod
    {
        /// <summary>
        /// 将服务端的终端请求对象转换成终端请求模型,用于展示
        /// </summary>
        /// <param name="requestPavmentAPI"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static RequestPavment ToRequestPavment(this RequestPayment requestPavmentAPI, int index)
        {
            // The new model already lists the Ali shops from AppContext, so selection can only be
            // restored for those. Ids for any other shops are dropped.
            RequestPavment requestPavment = new RequestPavment();
            requestPavment.Index = index;
            requestPavment.SeqId = requestPavmentAPI.SeqId;
            // The service's UpdateTime is shown as the creation time.
            requestPavment.CreateTime = requestPavmentAPI.UpdateTime;
            requestPavment.Interval = requestPavmentAPI.Interval;
            requestPavment.Message = requestPavmentAPI.Message;

            foreach (ShopItem item in requestPavment.ShopItems)
            {
                    // A shop is marked selected when its ShopId appears in ShopIds.
                    if (requestPavmentAPI.ShopIds.ToList().FindIndex(p => p == item.Shop.ShopId) != -1)
                    {
                        item.IsSelected = true;
                    }
            }
            return requestPavment;
        }
        /// <summary>
        /// 将服务端的终端请求对象集合转换成终端请求模型集合，用于展示
        /// </summary>
        /// <param name="requestPavmentAPIs"></param>
        /// <returns></returns>
        public static List<RequestPavment> ToRequestPavments(this List<RequestPayment> requestPavmentAPIs)
        {
            List<RequestPavment> requestPavments = new List<RequestPavment>();
            // The index is increased before use, so the first request gets index 1.
            int index = 0;
            foreach (RequestPayment requestPavmentAPI in requestPavmentAPIs)
            {
                index++;
                requestPavments.Add(requestPavmentAPI.ToRequestPavment(index));
            }
            return requestPavments;
        }
    }
}
