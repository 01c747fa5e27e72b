/*
 * Keeps one shared helper that loads a batch-edit plugin from a subfolder and passes product edits
 * to it. EnsureInstance builds the helper from a shop's plugin path, GetCatalogs points
 * composition at that path plus ExtentFolder, and the imported IAliBatchEdit does the work in
 * ExcuteBatchEdit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Plugins;
using JSON.GTA.Plugins.Verification;

namespace JSON.GTA.Ali.Plugins
{
    [PluginAttribute("F86D8E91-97C6-4140-A01A-9C403893A475")]
   public class BatchEditHelper:BasePluginImport
   {
        public const string ExtentId = "F86D8E91-97C6-4140-A01A-9C403893A475";

        /// <summary>
        /// Created lazily under objlock and never replaced, so later shops with another PluginsPath
        /// still get the first shop's path.
        /// </summary>
        private static BatchEditHelper instances = null;

        private static object objlock = new object();

        private IAliBatchEdit batchEdit;
        /// <summary>
        /// Set by MEF composition; ExcuteBatchEdit calls it directly, so composition must run
        /// first.
        /// </summary>
        [Import(typeof(IAliBatchEdit))]
        public IAliBatchEdit BatchEdit
        {
            get { return this.batchEdit; }
            set { this.batchEdit = value; }
        }

        private string pluginFolder;

        public BatchEditHelper(string pluginFolder)
        {
            this.pluginFolder = pluginFolder;
        }


        protected override IList<ComposablePartCatalog> GetCatalogs()
        {
            IList<ComposablePartCatalog> list = new List<ComposablePartCatalog>();
            string pluginFolder = this.GetPluginsFolder();
            // A missing folder gives an empty list, since DirectoryCatalog throws on a nonexistent
            // path.
            if (!string.IsNullOrEmpty(pluginFolder) && Directory.Exists(pluginFolder))
            {
                list.Add(new DirectoryCatalog(pluginFolder));
            }
            return list;
        }

        private string GetPluginsFolder()
        {
            // Example: pluginFolder "C:\Plugins" gives "C:\Plugins\BatchEdit"; an empty
            // pluginFolder gives an empty string.
            if (!string.IsNullOrEmpty(pluginFolder) && !string.IsNullOrEmpty(ExtentFolder))
            {
                return Path.Combine(pluginFolder, ExtentFolder);
            }
            else { return string.Empty; }
        }


        public static BatchEditHelper EnsureInstance(ONLINE_SHOP shop)
        {
            lock (objlock)
            {
                if (instances == null)
                {
                    instances = new BatchEditHelper(shop.PluginsPath);
                }
            }
            return instances;
        }


        [PluginVerifyAttribute]
        public bool ExcuteBatchEdit(AliProduct[] products, Func<string> selectOnlineImage)
        {
            return batchEdit.BatchEdit(products, selectOnlineImage);
        }


        public override string ExtentFolder
        {
            get { return "BatchEdit"; }
        }

        protected override string GetExtentId()
        {
            return ExtentId;
        }

   }
}
