/*
 * Copies products from one shop to another, using save plugins loaded from the ShopInteraction
 * folder under the shop's plugin path. EnsureInstance keeps one helper per shop type. ComposeParts
 * imports IProductSavePlugin implementations, tags each one with the source shop type from its
 * ShopCrossPlatformAttribute, and collects the associated shops of that type as SupportShops.
 * ExcuteInteraction(shop) shows a product-selection dialog and queues a GTATask. That task runs
 * the private overload, which picks the save plugin whose tag matches the source shop type and
 * saves each selected item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Windows;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Infrastructure;
using System.ComponentModel.Composition;
using JSON.GTA.Tasks;
using System.IO;
using JSON.GTA.Exceptions;
using JSON.GTA.Plugins.Verification;

namespace JSON.GTA.Plugins.ShopInteraction
{
    [Plugin(ShopInteractionPluginHelper.ExtentId)]
    public class ShopInteractionPluginHelper : BasePluginImport
    {
        #region Field
        /// <summary>
        /// Upper-case GUID; the downloader stores a lower-case id, and the two are matched
        /// case-insensitively in GetDownloader.
        /// </summary>
        public const string ExtentId = "F7446E1A-9E87-4407-9D01-E0D80339AA28";

        private static object objlock = new object();
        /// <summary>
        /// Cache keyed by SHOP_TYPE.Value; it is created lazily and only touched under objlock.
        /// </summary>
        private static Hashtable instances = null;
        
        /// <summary>
        /// Stays null until ComposeParts runs, because MEF fills it through the ImportMany setter.
        /// </summary>
        private List<IProductSavePlugin> savePlugins;

        private Window listform = null;
        #endregion
        #region Property
        /// <summary>
        /// 所有适用于本平台的保存程序集
        /// </summary>
        [ImportMany(typeof(IProductSavePlugin))]
        public List<IProductSavePlugin> SavePlugins
        {
            get { return savePlugins; }
            set { savePlugins = value; }
        }

        public ShopCollection SupportShops { get; set; }
        #endregion
        #region Constructor
        public ShopInteractionPluginHelper(ONLINE_SHOP shop)
            : base(shop)
        {
        }
        #endregion
        #region Method
        /// <summary>
        /// 合成插件，并筛选出支持的来源平台
        /// </summary>
        public override void ComposeParts()
        {
            // The base composes first so that savePlugins is filled before HandSupportShops reads
            // it.
            base.ComposeParts();
            HandSupportShops();
        }
        /// <summary>
        /// 将插件目录添加到AggregateCatalog中
        /// </summary>
        protected override IList<ComposablePartCatalog> GetCatalogs()
        {
            IList<ComposablePartCatalog> list = new List<ComposablePartCatalog>();
            // The folder is created if missing, because DirectoryCatalog throws for a directory
            // that does not exist.
            list.Add(new DirectoryCatalog(GetPluginsFolder()));
            return list;
        }

        protected string GetPluginsFolder()
        {
            // ExtentFolder is overridden, so a PluginsPath of "P" gives "P\ShopInteraction".
            string path = Path.Combine(Shop.PluginsPath, ExtentFolder.ToString());
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// 遍历所有插件，查看插件支持的的来源平台。将来源平台相同的店铺筛选出来
        /// </summary>
        private void HandSupportShops()
        {
            // Only the first ShopCrossPlatformAttribute declared directly on a plugin type is
            // used. SupportShops is only ever appended to, so each call adds the matching shops
            // again, and a shop that matches two plugins appears twice.
            if (savePlugins != null)
            {
                object[] attrs;
                ShopCrossPlatformAttribute dhspAttr;
                foreach (IProductSavePlugin dhpSavePlugin in savePlugins)
                {
                    attrs = dhpSavePlugin.GetType().GetCustomAttributes(typeof(ShopCrossPlatformAttribute), false);
                    if (attrs != null && attrs.Length > 0)
                    {
                        dhspAttr = attrs[0] as ShopCrossPlatformAttribute;
                        if (dhspAttr != null)
                        {
                            // The private ExcuteInteraction later compares this tag with
                            // fromShop.SHOP_TYPE.ToString() to choose a plugin.
                            dhpSavePlugin.Tag = dhspAttr.FromShopType.ToString();
                            foreach (ONLINE_SHOP item in AppContext.AssociatedShops)
                            {
                                if (item.SHOP_TYPE == dhspAttr.FromShopType)
                                {
                                    if (SupportShops == null)
                                    {
                                        SupportShops = new ShopCollection();
                                    }

                                    SupportShops.Add(item);
                                }
                            }
                        }
                    }
                }
            }
        }

        public static ShopInteractionPluginHelper EnsureInstance(ONLINE_SHOP shop)
        {
            lock (objlock)
            {
                if (instances == null)
                {
                    instances = new Hashtable();
                }

                // Hashtable returns null for a missing key, so null means no helper exists yet for
                // this type. A second shop of the same type gets the helper built with the first
                // shop, so its Shop is that first shop.
                if (instances[shop.SHOP_TYPE.Value] == null)
                {
                    ShopInteractionPluginHelper instance = new ShopInteractionPluginHelper(shop);
                    instances.Add(shop.SHOP_TYPE.Value, instance);
                    return instance;
                }
                return instances[shop.SHOP_TYPE.Value] as ShopInteractionPluginHelper;
            }
        }

        /// <summary>
        /// 商品互相保存
        /// </summary>
        [PluginVerify]
        public void ExcuteInteraction(ONLINE_SHOP shop)
        {
            listform = CommonDialogs.GetCrossPlatformSelectProductForm();
            IListForm dialog = listform as IListForm;
            // Hides the target shop from the list of source shops, so products are never copied
            // from a shop into itself.
            dialog.ShopFilter = theShop => theShop.SHOP_ID != shop.SHOP_ID;
            dialog.CurrentShop = shop;
            listform.Owner = ApplicationExpand.GetActiveWindow(Application.Current);
            // ShowDialog blocks until the user closes the form, and only then are Result and the
            // selection read.
            listform.ShowDialog();
            bool result = dialog.Result;
            if (result && dialog.HasSelected)
            {
                IListForm view = listform as IListForm;
                ONLINE_SHOP fromShop = view.SelectedShop;
                // The delegate's parameter order matches the private overload. The task is run
                // with fromShop, the target shop, the selected items and their count.
                GTATask task = new GTATask(string.Format(RSPlugins.ShopInteractionTitle, shop.ToString()), new Action<ONLINE_SHOP, ONLINE_SHOP, IEnumerable<ICrossPlatform>, uint, GTATask>(ExcuteInteraction), true, true, fromShop, shop, dialog.GetSelectedDatas(), dialog.Count);
                TaskEngine.AddTask(task);
            }
            listform = null;
        }
        void listform_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            listform.Hide();
        }

        /// <summary>
        /// Runs inside the queued task. Total is set to dataCount and PercentProgress rises by one
        /// per item. For example, three items where one throws SaveProductImagesErrorException and
        /// one throws another exception end with 2 successes and 1 failure.
        /// </summary>
        private void ExcuteInteraction(ONLINE_SHOP fromShop, ONLINE_SHOP toShop, IEnumerable<ICrossPlatform> datas,uint dataCount, GTATask task)
        {
            task.Title = string.Format(RSPlugins.ShopInteractionTitle, toShop.ToString());
            task.Message = RSPlugins.GetingDetails;
            task.Total = dataCount;
            uint success = 0, fail = 0;
            // Picks the first plugin whose tag matches the source shop type, ignoring case.
            IProductSavePlugin product = savePlugins.FirstOrDefault<IProductSavePlugin>(p => string.Compare(p.Tag.ToString(), fromShop.SHOP_TYPE.ToString(), true) ==0);
            if(product!=null)
            {
                foreach (ICrossPlatform item in datas)
                {
                    task.Message = item.Subject;
                    try
                    {
                        product.SaveOne(fromShop, toShop, item);
                        success++;
                    }
                    catch (SaveProductImagesErrorException imageEx)
                    {
                        task.Message = imageEx.Message;
                        // An image-save error still counts as a success; only its message is
                        // shown.
                        success++;
                    }
                    catch (Exception saveEx)
                    {
                        task.Message = saveEx.Message;
                        fail++;
                    }
                    finally
                    {
                        task.PercentProgress++;
                        task.Title = string.Format(RSPlugins.ShopInteraction, toShop.ToString(), success, fail);
                        // Checked after each item, so a pause takes effect between saves and never
                        // in the middle of one.
                        task.CheckIsPause();
                    }
                }
            }
            else
            {
                task.Title = string.Format(RSPlugins.ShopInteractionTitle, toShop.ToString());
                // No plugin for the source type: the message names the source type and this
                // helper's shop type, and no result summary is written.
                task.Message = string.Format(RSPlugins.NoSavePlugin, fromShop.SHOP_TYPE.ToString(), Shop.SHOP_TYPE.Value.ToString());
                return;
            }
            // Keeps the last title, which carries the success and failure counts, as the first
            // line of the final message before the title is reset.
            string message = task.Title + Environment.NewLine + RSPlugins.ShopInteractionResult;
            task.Title = string.Format(RSPlugins.ShopInteractionTitle, toShop.ToString());
            task.Message = message;
        }

        #endregion // Method 

        public override string ExtentFolder
        {
            get 
            {
                return "ShopInteraction";
            }
        }

        protected override string GetExtentId()
        {
            return ExtentId;
        }
    }
}
