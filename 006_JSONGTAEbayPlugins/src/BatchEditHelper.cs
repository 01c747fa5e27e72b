/*
 * Finds an eBay batch-edit implementation through MEF and passes product batches to it.
 * EnsureInstance creates one shared helper from the shop's plugin path. GetCatalogs supplies a
 * catalog built from the BatchEdit subfolder of that path. ExcuteBatchEdit hands the products and
 * an image-URL selector to the imported IEbayBatchEdit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Reflection;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Plugins;
using JSON.GTA.Plugins.Verification;

namespace JSON.GTA.Ebay.Plugins
{
    [Plugin(BatchEditHelper.ExtentId)]
    public class BatchEditHelper : BasePluginImport
    {
        public const string ExtentId = "F86D8E91-97C6-4140-A01A-9C403893A475";
        private IEbayBatchEdit batchEdit;
        /// <summary>
        /// MEF composition fills this with the exported IEbayBatchEdit. Until then the field is
        /// null, and ExcuteBatchEdit dereferences it.
        /// </summary>
        [Import(typeof(IEbayBatchEdit))]
        public IEbayBatchEdit BatchEdit
        {
            get { return batchEdit; }
            set { batchEdit = value; }
        }

        public BatchEditHelper(string pluginFolder) :
            base()
        {
            this.pluginFolder = pluginFolder;
        }

        protected override IList<ComposablePartCatalog> GetCatalogs()
        {
            IList<ComposablePartCatalog> li = new List<ComposablePartCatalog>();
            string folder = GetPluginsFolder();
            // A missing or empty folder yields an empty catalog list. Only the folder's existence
            // is tested before the fixed DLL name is loaded from it.
            if (!String.IsNullOrEmpty(folder) && Directory.Exists(folder))
            {
                li.Add(new AssemblyCatalog(Assembly.LoadFile(Path.Combine(folder, "JSON.GTA.Ebay.Plugins.BatchEdit.dll"))));
            }
            return li;
        }

        private string GetPluginsFolder()
        {
            // For pluginFolder "Plugins" this returns "Plugins\BatchEdit". An empty pluginFolder
            // returns an empty string, which GetCatalogs treats as no folder.
            if (!string.IsNullOrEmpty(pluginFolder) && !string.IsNullOrEmpty(ExtentFolder))
            {
                return Path.Combine(pluginFolder, ExtentFolder);
            }
            return string.Empty;
        }
        private string pluginFolder;

        public override string ExtentFolder
        {
            get { return "BatchEdit"; }
        }


        private static BatchEditHelper instances = null;
        private static object objlock = new object();

        protected override string GetExtentId()
        {
            return ExtentId;
        }

        public static BatchEditHelper EnsureInstance(ONLINE_SHOP shop)
        {
            lock (objlock)
            {
                // Only the first caller's shop path is used; later calls return the same helper
                // whatever shop they pass.
                if (BatchEditHelper.instances == null)
                {
                    BatchEditHelper Instance = new BatchEditHelper(shop.PluginsPath);
                    BatchEditHelper.instances = Instance;
                    return Instance;
                }
                else
                {
                    return instances;
                }
            }
        }

        [PluginVerify]
        public bool ExcuteBatchEdit(EbayItemBusinessProduct[] products,Func<ONLINE_SHOP,SelectImageType, Uri> selectImageUrl)
        {
            return this.batchEdit.BatchEdit(products, selectImageUrl);
        }
    }

    /// <summary>
    /// InheritedExport makes every class that implements this interface an MEF export of
    /// IEbayBatchEdit.
    /// </summary>
    [InheritedExport]
    public interface IEbayBatchEdit
    {
        bool BatchEdit(EbayItemBusinessProduct[] products, Func<ONLINE_SHOP, SelectImageType, Uri> selectImageUrl);
    }
}
