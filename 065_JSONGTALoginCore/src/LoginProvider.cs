/*
 * Wraps a login implementation that is created by reflection from a type string, and exposes its
 * name, auth kind, logo and shop type for data binding. The public constructor loads the assembly
 * and instantiates the type. Logo, ShopType and Dispose then forward to that instance through
 * whichever of ILogin, IOAuthLogin, IShopLogin or IDisposable it implements. The protected
 * constructor creates no instance, so those members yield null or do nothing unless a subclass
 * assigns Instance.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.IO;

namespace JSON.GTA.LoginCore
{
    public abstract class LoginProvider : IDisposable, INotifyPropertyChanged, IDataErrorInfo
    {
        protected Object Instance = default(Object);

        public LoginProvider(String name, AuthType oauthType, String type)
        {
            this.Name = name;
            this.OAuthType = oauthType;
            this.Type = type;

            if (Instance == null)
            {
                // Type is expected as "TypeName,AssemblyName": the part before the first comma
                // names the type and the part after it names the assembly to load. Anything after
                // a second comma is ignored.
                var typeSplit = Type.Split(',');

                var assembly = Assembly.Load(typeSplit[1]);
                var t = assembly.GetType(typeSplit[0]);
                Instance = Activator.CreateInstance(t);

                // ShopType stays null when the created instance does not implement IShopLogin.
                if (Instance is IShopLogin)
                {
                    this.ShopType = (Instance as IShopLogin).ShopType;
                }
            }
        }
        protected LoginProvider(String name, AuthType oauthType)
        {
            this.Name = name;
            this.OAuthType = oauthType;
        }

        public String Name { get; private set; }

        public AuthType OAuthType { get; private set; }

        public String Type { get; private set; }


        public Stream Logo
        {
            get
            {
                if (Instance != null)
                {
                    // An instance implementing both interfaces supplies its logo through ILogin.
                    if (Instance is ILogin)
                    {
                        return (Instance as ILogin).Logo;
                    }
                    else if(Instance is IOAuthLogin)
                    {
                        return (Instance as IOAuthLogin).Logo;
                    }
                }

                return null;
            }
        }

        public Object LoginProviderInstance
        {
            get { return Instance; }
        }

        public Byte? ShopType { get; protected set; }


        #region IDisposable Members

        public void Dispose()
        {
            if (Instance != null && Instance is IDisposable)
            {
                (Instance as IDisposable).Dispose();
            }
        }

        #endregion


        #region INotifyPropertyChanged Members

        protected void OnPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IDataErrorInfo Members

        /// <summary>
        /// Returning null from both IDataErrorInfo members reports no validation errors unless a
        /// subclass overrides them.
        /// </summary>
        public virtual string Error
        {
            get { return null; }
        }

        public virtual string this[string columnName]
        {
            get { return null; }
        }

        #endregion
    }
}
