/*
 * Fills in missing pickup, refund and sender addresses on warehouse orders that carry an error,
 * using per-shop address ids saved as JSON in a settings file. setAddress reads the file, matches
 * each listed shop id against an order's current shop, and takes the address with the saved id
 * from that order's warehouse address lists. When the file gives no entries, it opens the
 * QuickWarehouseAddress dialog and reads again after the user confirms, stopping if the dialog is
 * not confirmed. IsShowDialog moves itself onto the UI thread, so setAddress may be called from a
 * background thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity.Warehouse;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.Ali.Views;
using System.Windows;

namespace JSON.GTA.Ali.ViewModels
{
    public class VerifyAddress
    {
        /// <summary>
        /// The file content is expected to be a JSON object whose addressList array holds objects
        /// with ShopId, RefundAddressId, SenderAddressId and PickUpAddressId.
        /// </summary>
        private string _configFileName = System.IO.Path.Combine(AppUtility.SettingsPath, "Ali.OnlineDeliveryLigisticsAddressSetter.txt");

        public VerifyAddress()
        {
            this.GetConfig();
        }

        public void setAddress(WarehouseOrder[] datas)
        {
            List<ShopAddress> addrs = new List<ShopAddress>();
            // Each pass rereads the file, so settings saved through the dialog are seen on the
            // next pass; the loop ends on the first pass that finds entries, or when the dialog
            // returns anything but true.
            do
            {
                //获取序列化的字符串
                string config = this.GetAddressConfig();
                // A null config, from an unreadable or missing file, leaves addrs empty, which
                // leads to the dialog.
                if (config != null)
                {
                    // A null root gives null here through the ?. operator, and a null or empty
                    // array adds nothing, so both lead to the dialog.
                    JArray arrys = JsonConvert.DeserializeObject<JObject>(config)?.Value<JArray>("addressList");
                    if (arrys != null && arrys.Count > 0)
                    {
                        foreach (var s in arrys)
                        {
                            ShopAddress addr = new ShopAddress();
                            if (addr != null)
                            {
                                addr.ShopId = s.Value<int>("ShopId");
                                addr.RefundAddressId = s.Value<long?>("RefundAddressId");
                                addr.SenderAddressId = s.Value<long?>("SenderAddressId");
                                addr.PickUpAddressId = s.Value<long?>("PickUpAddressId");
                            }
                            addrs.Add(addr);
                        }
                    }
                }
                if(addrs.Count>0)
                {
                    // Only orders with non-blank Error text are touched; if there are none, the
                    // method returns without changes.
                    var errorDatas = datas.Where(s => !string.IsNullOrWhiteSpace(s.Error));
                    if (errorDatas == null || errorDatas.Count()<= 0)
                    {
                        break;
                    }
                    foreach (var addr in addrs)
                    {
                        foreach (var s in errorDatas)
                        {
                            if (s.CurrentShop.ShopId ==addr.ShopId)
                            {
                                //整取地址为空 设置地址
                                if (s.GetIsPickup() && s.PickupAddress == null)
                                {
                                    s.PickupAddress = s.WarehouseAddress.PickUpAddress.FirstOrDefault(t => t.AddressId == addr.PickUpAddressId);
                                }
                                // Each address is set only while it is still null, so existing
                                // choices are kept; when no address in the warehouse list has the
                                // saved id, FirstOrDefault yields null and the field stays empty.
                                if (s.RefundAddress == null)
                                {
                                    s.RefundAddress = s.WarehouseAddress.RefundAddress.FirstOrDefault(t => t.AddressId == addr.RefundAddressId);
                                }
                                if (s.SendAddress == null)
                                {
                                    s.SendAddress = s.WarehouseAddress.SenderAddreaa.FirstOrDefault(t => t.AddressId == addr.SenderAddressId);
                                }
                            }
                        }
                    }
                    
                    // Reached after filling, so a config with entries never brings up the dialog.
                    break;
                }

            }
            while (IsShowDialog(datas));
        }


        /// <summary>
        /// 是否显示地址设置界面
        /// </summary>
        /// <param name="datas"></param>
        /// <returns></returns>
        public static bool IsShowDialog(WarehouseOrder[] datas)
        {
            // Off the UI thread, the same method is invoked synchronously through the dispatcher,
            // so the caller blocks until the dialog closes and then gets its result.
            if (ApplicationExt.IsUIThread(Application.Current))
            {
                QuickWarehouseAddress quick = new QuickWarehouseAddress(datas);
                bool? msg = quick.ShowDialog();
                // A null or false dialog result counts as false and stops the retry loop in
                // setAddress.
                if (msg == true)
                {
                    return true;
                }

                return false;
            }
            else
            {
                return (bool)Application.Current.Dispatcher.Invoke(new Func<WarehouseOrder[], bool>(VerifyAddress.IsShowDialog), new object[] { datas });
            }
        }

        protected string GetAddressConfig()
        {
            try
            {
                // Any read failure, such as a missing file, returns null instead of throwing.
                return System.IO.File.ReadAllText(this._configFileName);
            }
            catch
            {
                return null;
            }
        }

        protected string GetConfig()
        {
            try
            {
                return System.IO.File.ReadAllText(_configFileName);

            }
            catch
            {
                return null;
            }
        }

    }
}
