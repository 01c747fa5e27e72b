/*
 * A single shared helper that loads ITranslateProvider plugins from the "Translate" folder under
 * AppContext.PluginsPath and translates text through a given or default provider. ComposeParts
 * drops disabled providers and then picks the default: the provider whose Title matches
 * GTASetting.Default.USETranslateProvider, or else the first one. A settings listener picks the
 * default again when that setting changes. Both Translate overloads need at least one provider and
 * return an empty string for empty text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Windows;
using System.ComponentModel.Composition.Primitives;
using System.ComponentModel;
using MyDownloader.Core;
using System.Collections;
using JSON.GTA.Service;
using JSON.GTA.Tasks;
using JSON.GTA.Plugins.Verification;
using JSON.GTA.BLL;
using JSON.GTA.Verification;
using JSON.GTA.Plugins.Exceptions;
using JSON.GTA.Utilities;
using JSON.GTA.Install.Core;

namespace JSON.GTA.Plugins.Translate
{
    [Plugin(TranslateHelper.ExtentId)]
    public class TranslateHelper : BasePluginImport
    {
        public const string ExtentId = "BED7F4EA-1A96-11d2-8F08-00A0C9A6186D";

        private static object objlock = new object();
        /// <summary>
        /// Created lazily by EnsureInstance under objlock.
        /// </summary>
        private static TranslateHelper Instance = null;

        private List<ITranslateProvider> translatePlugins;

        [ImportMany(typeof(ITranslateProvider))]
        public List<ITranslateProvider> TranslatePlugins
        {
            get { return translatePlugins; }
            set { translatePlugins = value; }
        }
        public ITranslateProvider DefaultTranslateProvider
        {
            get;
            set;
        }

        protected override IList<ComposablePartCatalog> GetCatalogs()
        {
            IList<ComposablePartCatalog> list = new List<ComposablePartCatalog>();
            list.Add(new DirectoryCatalog(GetPluginsFolder()));
            return list;
        }

        /// <summary>
        /// Uses the shop-less base constructor, since the plugin folder comes from AppContext.
        /// </summary>
        public TranslateHelper()
            : base()
        {
            // The default provider follows later changes to the setting without composing again.
            GTASetting.Default.PropertyChanged += new PropertyChangedEventHandler(Default_PropertyChanged);
        }

        void Default_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // If no provider's Title matches the new value, the previous default is kept.
            if (string.Compare(e.PropertyName, "USETranslateProvider", true) == 0)
            {
                if (TranslatePlugins != null)
                {
                    foreach (var plugin in TranslatePlugins)
                    {
                        if (string.Compare(plugin.Title, GTASetting.Default.USETranslateProvider, true) == 0)
                        {
                            this.DefaultTranslateProvider = plugin;
                            break;
                        }
                    }
                }
            }
        }

        public override void ComposeParts()
        {
            base.ComposeParts();
            if (TranslatePlugins != null)
            {
                // Disabled providers are gathered first and removed in a second pass. Removing
                // inside the indexed loop would shift later items: with [A, B] both disabled,
                // removing A at index 0 would move B to 0 and skip it.
                var items = new List<ITranslateProvider>();
                for (int i = 0; i < TranslatePlugins.Count; i++)
                {
                    var item = TranslatePlugins[i];
                    if (item.Enable==false)
                    {
                        items.Add(item);
                    }
                }
                foreach (var item in items)
                {
                    this.TranslatePlugins.Remove(item);
                }
            }
            // A default left over from an earlier composition is replaced only when a title
            // matches.
            if (TranslatePlugins != null && !string.IsNullOrEmpty(GTASetting.Default.USETranslateProvider))
            {
                foreach (var plugin in TranslatePlugins)
                {
                    if (string.Compare(plugin.Title, GTASetting.Default.USETranslateProvider, true) == 0)
                    {
                        this.DefaultTranslateProvider = plugin;
                        break;
                    }
                }
            }
            if (TranslatePlugins != null && TranslatePlugins.Count > 0)
            {
                // Falls back to the first enabled provider when the setting is empty or matches no
                // title.
                if (DefaultTranslateProvider == null)
                {
                    DefaultTranslateProvider = TranslatePlugins[0];
                }
            }
        }

        protected string GetPluginsFolder()
        {
            // ExtentFolder is overridden, so a PluginsPath of "P" gives "P\Translate".
            string path = Path.Combine(AppContext.PluginsPath, ExtentFolder.ToString());
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        public static TranslateHelper EnsureInstance()
        {
            lock (objlock)
            {
                if (Instance == null)
                {
                    Instance = new TranslateHelper();
                }
                return Instance;
            }
        }

        public override string ExtentFolder
        {
            get
            {
                return "Translate";
            }
        }

        /// <summary>
        /// The attribute asks for an install check but no permission check.
        /// </summary>
        [PluginVerify(CheckPluginInstall = true, CheckPluginPermission = false)]
        public List<ITranslateProvider> GetTranslateProviders()
        {
            return this.TranslatePlugins;
        }

        [PluginVerify(CheckPluginInstall = true, CheckPluginPermission = false)]
        public string Translate(string fromLanguage, string toLanguage, string text, ContentType ctType,
            ITranslateProvider provider = null)
        {
            // Throws PluginError when composition found no enabled provider.
            if (TranslatePlugins == null || TranslatePlugins.Count <= 0)
            {
                throw new PluginError(RSPlugins.NoTranslateProvider);
            }
            if (string.IsNullOrEmpty(fromLanguage) || string.IsNullOrEmpty(toLanguage))
            {
                // Both languages are checked before the text, so an empty language throws even
                // when the text is empty.
                throw new ArgumentNullException();
            }
            if (provider == null)
            {
                provider = this.DefaultTranslateProvider;
            }
            // Empty or null text returns string.Empty without calling the provider.
            if (!string.IsNullOrEmpty(text))
            {
                return provider.Translate(fromLanguage, toLanguage, text, ctType);
            }
            return string.Empty;
        }

        [PluginVerify(CheckPluginInstall = true, CheckPluginPermission = false)]
        public string Translate(string text, ContentType ctType, ITranslateProvider provider = null)
        {
            if (TranslatePlugins == null || TranslatePlugins.Count <= 0)
            {
                throw new PluginError(RSPlugins.NoTranslateProvider);
            }
            if (provider == null)
            {
                provider = this.DefaultTranslateProvider;
            }
            if (!string.IsNullOrEmpty(text))
            {
                // Uses the provider's own default source and target languages.
                return provider.Translate(provider.DefaultFromLanguage, provider.DefaultToLanguage, text, ctType);
            }
            return string.Empty;
        }

        protected override string GetExtentId()
        {
            return ExtentId;
        }
    }
}
