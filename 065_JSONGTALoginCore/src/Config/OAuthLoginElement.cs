/*
 * Maps one OAuth provider entry in the configuration file to typed properties: name (the required
 * key), type, appKey, appSecret, callBackUrl, enable, authorizeUrl and accessTokenUrl. Each
 * attribute is described by a static ConfigurationProperty object. The static constructor gathers
 * these objects into one collection, and the Properties override hands that collection to the
 * configuration system. Every accessor reads or writes through the base indexer using those
 * objects. The login classes fetch an element by passing their ProviderName to the OAuthLogins
 * collection, then read AppKey, AppSecret and CallbackUrl from it.
 */
using System.Configuration;

namespace JSON.GTA.LoginCore.Config
{
    public class OAuthLoginElement : ConfigurationElement
    {


        /// <summary>
        /// IsKey makes name the identity of the element within its collection, and it has no
        /// default value.
        /// </summary>
        private static ConfigurationProperty s_propName = new ConfigurationProperty("name", typeof(string), null, ConfigurationPropertyOptions.IsKey);
        /// <summary>
        /// The remaining string attributes default to an empty string, so an attribute that is left
        /// out reads as "" rather than null, and the login classes' IsNullOrEmpty checks still
        /// reject it.
        /// </summary>
        private static ConfigurationProperty s_propType = new ConfigurationProperty("type", typeof(string), "", ConfigurationPropertyOptions.None);
        private static ConfigurationProperty s_propAppKey = new ConfigurationProperty("appKey", typeof(string), "", ConfigurationPropertyOptions.None);
        private static ConfigurationProperty s_propAppSecret = new ConfigurationProperty("appSecret", typeof(string), "", ConfigurationPropertyOptions.None);
        private static ConfigurationProperty s_propCallbackUrl = new ConfigurationProperty("callBackUrl", typeof(string), "", ConfigurationPropertyOptions.None);
        /// <summary>
        /// enable defaults to true, so an entry written without the attribute counts as enabled.
        /// </summary>
        private static ConfigurationProperty s_propEnable = new ConfigurationProperty("enable", typeof(bool), true);
        private static ConfigurationProperty s_propAuthorizeUrl = new ConfigurationProperty("authorizeUrl", typeof(string), "", ConfigurationPropertyOptions.None);
        private static ConfigurationProperty s_propAccessTokenUrl = new ConfigurationProperty("accessTokenUrl", typeof(string), "", ConfigurationPropertyOptions.None);
        private static ConfigurationPropertyCollection s_properties;

        /// <summary>
        /// The static constructor runs once, before first use. A new attribute needs both a static
        /// field and an Add call here, or it will not be part of the collection returned by
        /// Properties.
        /// </summary>
        static OAuthLoginElement()
        {
            s_properties = new ConfigurationPropertyCollection();
            s_properties.Add(s_propName);
            s_properties.Add(s_propType);
            s_properties.Add(s_propAppKey);
            s_properties.Add(s_propAppSecret);
            s_properties.Add(s_propCallbackUrl);
            s_properties.Add(s_propEnable);
            s_properties.Add(s_propAuthorizeUrl);
            s_properties.Add(s_propAccessTokenUrl);
        }

        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get
            {
                // The get and set go through the static s_propName object, so the key string
                // appears only in its declaration.
                return (string)this[s_propName];
            }
            set
            {
                this[s_propName] = value;
            }
        }

        [ConfigurationProperty("type")]
        public string Type
        {
            get
            {
                return (string)this[s_propType];
            }
            set
            {
                this[s_propType] = value;
            }
        }

        [ConfigurationProperty("appKey")]
        public string AppKey
        {
            get
            {
                return (string)this[s_propAppKey];
            }
            set
            {
                this[s_propAppKey] = value;
            }
        }

        [ConfigurationProperty("appSecret")]
        public string AppSecret
        {
            get
            {
                return (string)this[s_propAppSecret];
            }
            set
            {
                this[s_propAppSecret] = value;
            }
        }

        [ConfigurationProperty("callBackUrl")]
        public string CallbackUrl
        {
            get
            {
                return (string)this[s_propCallbackUrl];
            }
            set
            {
                this[s_propCallbackUrl] = value;
            }
        }

        [ConfigurationProperty("enable")]
        public bool Enable
        {
            get
            {
                // The value is stored as bool because s_propEnable was declared with typeof(bool),
                // so the cast matches what the configuration system parses.
                return (bool)this[s_propEnable];
            }
            set
            {
                this[s_propEnable] = value;
            }
        }

        /// <summary>
        /// 授权页地址（没有写在代码中的服务商用）
        /// </summary>
        [ConfigurationProperty("authorizeUrl")]
        public string AuthorizeUrl
        {
            // There is no setter, so this value comes only from the configuration file.
            get { return (string)this[s_propAuthorizeUrl]; }
        }

        /// <summary>
        /// 用授权码换令牌的地址
        /// </summary>
        [ConfigurationProperty("accessTokenUrl")]
        public string AccessTokenUrl
        {
            get { return (string)this[s_propAccessTokenUrl]; }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                // The same static collection is returned for every instance, so all elements of
                // this type share one attribute schema.
                return s_properties;
            }
        }
    }
}
