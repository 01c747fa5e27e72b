/*
 * Looks up the AuthorizeAttribute declared on an object's runtime type and returns the first one,
 * or null.
 */
using System.Reflection;

namespace JSON.GTA.Security.AutoLogin
{
    class Utility
    {
        public static AuthorizeAttribute GetVeriyAttribute(object verifyOjb)
        {
            // Passing false skips base classes, so only a declaration on the exact type counts.
            object[] attrs = verifyOjb.GetType().GetCustomAttributes(typeof(AuthorizeAttribute), false);
            if (attrs != null && attrs.Length > 0)
            {
                AuthorizeAttribute setAttr = attrs[0] as AuthorizeAttribute;

                return setAttr;
            }

            return null;
        }
    }
}
