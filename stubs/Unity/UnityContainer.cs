// Stand-in for Unity 2 (namespace Microsoft.Practices.Unity), which no registry serves: the members
// this program calls, handing the container work on to Unity 5 (package Unity, namespace Unity).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.Unity
{
    /// <summary>
    /// Only five of the members of Unity 2's IUnityContainer are here: there is no
    /// CreateChildContainer, Parent, AddExtension, BuildUp, Teardown or Registrations, so code that
    /// needs them has nothing to call in this stub.
    /// </summary>
    public interface IUnityContainer : IDisposable
    {
        IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers);

        IUnityContainer RegisterInstance(Type t, string name, object instance, LifetimeManager lifetime);

        object Resolve(Type t, string name);

        IEnumerable<object> ResolveAll(Type t);

        bool IsRegistered(Type t, string name);
    }

    /// <summary>
    /// The container: every call goes to a Unity 5 container, which also resolves this interface
    /// to this instance.
    /// </summary>
    public class UnityContainer : IUnityContainer
    {
        private readonly global::Unity.IUnityContainer container = new global::Unity.UnityContainer();

        public UnityContainer()
        {
            container.RegisterInstance(typeof(IUnityContainer), null, this, new global::Unity.Lifetime.ExternallyControlledLifetimeManager());
        }

        public IUnityContainer RegisterType(Type from, Type to, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers)
        {
            container.RegisterType(from, to, name,
                lifetimeManager == null ? null : (global::Unity.Lifetime.ITypeLifetimeManager)lifetimeManager.CreateLifetime(),
                (injectionMembers ?? new InjectionMember[0]).Select(m => m.CreateMember()).ToArray());
            return this;
        }

        public IUnityContainer RegisterInstance(Type t, string name, object instance, LifetimeManager lifetime)
        {
            container.RegisterInstance(t, name, instance, (global::Unity.Lifetime.IInstanceLifetimeManager)(lifetime ?? new ContainerControlledLifetimeManager()).CreateLifetime());
            return this;
        }

        public object Resolve(Type t, string name)
        {
            return container.Resolve(t, name);
        }

        public IEnumerable<object> ResolveAll(Type t)
        {
            return global::Unity.UnityContainerExtensions.ResolveAll(container, t);
        }

        public bool IsRegistered(Type t, string name)
        {
            return container.IsRegistered(t, name);
        }

        public void Dispose()
        {
            container.Dispose();
        }
    }

    /// <summary>
    /// How long the container keeps what it builds; each registration gets a fresh Unity 5 manager.
    /// </summary>
    public abstract class LifetimeManager
    {
        /// <summary>
        /// Unlike Unity 2, where a lifetime manager is written by overriding the public GetValue,
        /// SetValue and RemoveValue, the only abstract member here is internal, so no lifetime
        /// manager can be derived outside this assembly, and the container-controlled one is the
        /// only kind given.
        /// </summary>
        internal abstract global::Unity.Lifetime.LifetimeManager CreateLifetime();
    }

    /// <summary>
    /// One instance per container: the first resolve builds it, later ones return it.
    /// </summary>
    public class ContainerControlledLifetimeManager : LifetimeManager
    {
        internal override global::Unity.Lifetime.LifetimeManager CreateLifetime()
        {
            return new global::Unity.Lifetime.ContainerControlledLifetimeManager();
        }
    }

    /// <summary>
    /// Something the container does to what it builds.
    /// </summary>
    public abstract class InjectionMember
    {
        internal abstract global::Unity.Injection.InjectionMember CreateMember();
    }

    /// <summary>
    /// Sets the named property to the given value on each object the container builds.
    /// </summary>
    public class InjectionProperty : InjectionMember
    {
        private readonly string name;
        private readonly object value;

        public InjectionProperty(string propertyName, object propertyValue)
        {
            name = propertyName;
            value = propertyValue;
        }

        internal override global::Unity.Injection.InjectionMember CreateMember()
        {
            return new global::Unity.Injection.InjectionProperty(name, value);
        }
    }

    public static class UnityContainerExtensions
    {
        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return container.RegisterType(typeof(TFrom), typeof(TTo), null, lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterType<TFrom, TTo>(this IUnityContainer container, string name, LifetimeManager lifetimeManager, params InjectionMember[] injectionMembers) where TTo : TFrom
        {
            return container.RegisterType(typeof(TFrom), typeof(TTo), name, lifetimeManager, injectionMembers);
        }

        public static IUnityContainer RegisterInstance<TInterface>(this IUnityContainer container, TInterface instance)
        {
            return container.RegisterInstance(typeof(TInterface), null, instance, null);
        }

        public static IUnityContainer RegisterInstance<TInterface>(this IUnityContainer container, string name, TInterface instance)
        {
            return container.RegisterInstance(typeof(TInterface), name, instance, null);
        }

        public static T Resolve<T>(this IUnityContainer container)
        {
            return (T)container.Resolve(typeof(T), null);
        }

        public static IEnumerable<T> ResolveAll<T>(this IUnityContainer container)
        {
            return container.ResolveAll(typeof(T)).Cast<T>();
        }

        public static bool IsRegistered<T>(this IUnityContainer container, string name)
        {
            return container.IsRegistered(typeof(T), name);
        }
    }
}
