/*
 * Stores LoginProvider objects in CollectionBase's inner list. It finds them by case-insensitive
 * name or by position, and on Dispose it disposes each of them and empties the list.
 */
using System.Collections;
using System;
namespace JSON.GTA.LoginCore
{
    public class LoginProviderCollection : System.Collections.CollectionBase, IDisposable
    {
        public void Add(LoginProvider provider)
        {
            List.Add(provider);
        }
        public LoginProvider this[string name]
        {
            get
            {
                for (int i = 0; i < this.List.Count; i++)
                {
                    LoginProvider provider = this.List[i] as LoginProvider;
                    // The comparison ignores case, so "QQ" and "qq" match. With duplicate names
                    // the provider added first is returned, and the result is null when none
                    // matches.
                    if (string.Compare(provider.Name, name, true) == 0)
                    {
                        return this.List[i] as LoginProvider;
                    }
                }
                return null;
            }
        }

        public LoginProvider this[int Index]
        {
            get
            {
                // An index outside the list throws from the inner list rather than returning null.
                return this.List[Index] as LoginProvider;
            }
        }

        public void Dispose()
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                LoginProvider current = this.List[i] as LoginProvider;
                if (current != null)
                {
                    current.Dispose();
                }
            }
            // Clearing after disposal means disposed providers can no longer be reached through
            // either indexer.
            this.List.Clear();
        }
    }
}
