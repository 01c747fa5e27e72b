// Stand-in for CommonServiceLocator 1.x (namespace Microsoft.Practices.ServiceLocation), which no
// registry serves: the members this program calls, handing the work on to CommonServiceLocator 2.
using System;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// The locator the program asks for its services (GetInstance&lt;T&gt;() and the rest come from
    /// CommonServiceLocator 2).
    /// </summary>
    public interface IServiceLocator : CommonServiceLocator.IServiceLocator
    {
    }

    /// <summary>
    /// Base of a locator over a container: the container adapter writes DoGetInstance and
    /// DoGetAllInstances.
    /// </summary>
    public abstract class ServiceLocatorImplBase : CommonServiceLocator.ServiceLocatorImplBase, IServiceLocator
    {
    }

    public delegate IServiceLocator ServiceLocatorProvider();

    /// <summary>
    /// The process-wide locator that the bootstrapper sets.
    /// </summary>
    public static class ServiceLocator
    {
        public static IServiceLocator Current
        {
            get { return (IServiceLocator)CommonServiceLocator.ServiceLocator.Current; }
        }

        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            CommonServiceLocator.ServiceLocator.SetLocatorProvider(() => newProvider());
        }
    }
}
