/*
 * Shows the cross-platform product picker, limited to shops whose SHOP_TYPE is 1. When an existing
 * task is being edited, it preselects that task's stored shop and products. If the user confirms
 * with a selection, it builds text with a Shop: line and a Products: line of online ids separated
 * by semicolons, drops the old Shop and Products properties from the edited task, and returns that
 * text; otherwise it returns null. TaskName exposes the OfflineProduct resource string.
 */
using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;
using JSON.Libraries.TaskService.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace JSON.GTA.Ali.Schedules
{
    public partial class OfflineProductSchedule
    {
        public string TaskName
        {
            get
            {
                return RSSchedule.OfflineProduct;
            }
        }

        public string Config(Task editTask=null)
        {
            // listform is the shared field, and it is reset to null on both return paths after the
            // dialog ends.
            listform = CommonDialogs.GetCrossPlatformSelectProductForm();
            var form = listform as IListForm;
            form.ShopFilter = (shop) => { return shop.SHOP_TYPE == 1; };
            listform.Owner = ApplicationExpand.GetActiveWindow(System.Windows.Application.Current);
          
            if(editTask!=null)
            {
                if (editTask.Definition.Properties.ContainsKey("Shop") && editTask.Definition.Properties.ContainsKey("Products"))
                {
                    var shop = long.Parse(editTask.Definition.Properties["Shop"].ToString());
                    var products = editTask.Definition.Properties["Products"].ToString();
                    // Split keeps empty entries, so "1;;2" yields three slots and the empty middle
                    // one stays 0 in aeproducts.
                    var arr = products.Split(';');
                    var aeproducts = new long[arr.Length];
                    for(int i=0;i<arr.Length;i++)
                    {
                        if (!string.IsNullOrEmpty(arr[i]))
                        {
                            aeproducts[i] = long.Parse(arr[i]);
                        }
                    }
                    form.Bind(shop, aeproducts);
                }
            }

            // ShowDialog blocks until the form closes, and Result and the selection are read from
            // the same form afterward.
            listform.ShowDialog();
            var r = form.Result;
            if (r && form.HasSelected)
            {
                var builder = new StringBuilder();
                var f = listform as IListForm;
                ONLINE_SHOP shop = f.SelectedShop;
                // The text starts with a newline, and Products: is written only when at least one
                // selected item exists. Each id gets a trailing semicolon, for example
                // Products:11;22;.
                builder.Append(Environment.NewLine);
                builder.Append("Shop:").Append(shop.SHOP_ID);
                builder.Append(Environment.NewLine);
                var datas = form.GetSelectedDatas(true);
                if (datas != null && datas.Count() > 0)
                {
                    builder.Append("Products:");
                    foreach (var d in datas)
                    {
                        var productid = d.GetProductOnlineId();
                        if (!string.IsNullOrEmpty(productid))
                        {
                            builder.Append(productid).Append(";");
                        }
                    }
                }

                // The edited task loses its Shop and Products properties here, and the new values
                // exist only in the returned string.
                if (editTask != null)
                {
                    if (editTask.Definition.Properties.ContainsKey("Shop"))
                    {
                        editTask.Definition.Properties.Remove("Shop");
                    }
                    if (editTask.Definition.Properties.ContainsKey("Products"))
                    {
                        editTask.Definition.Properties.Remove("Products");
                    }
                }
                listform = null;
                return builder.ToString();
            }
            listform = null;
            return null;
        }

        /// <summary>
        /// Cancels the close and hides the window instead, so the listform instance stays alive.
        /// </summary>
        private void listform_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            listform.Hide();
        }
    }
}
