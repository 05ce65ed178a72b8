using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WinSDK.Client
{
    /// <summary>
    /// Registry of the SDK's services: each service type maps to the type that implements it.
    /// </summary>
    public interface ICustomServiceProvider
    {
        void AddSingleton(Type service, Type implementation);

        /// <summary>
        /// The one instance of a registered service; null for a type never registered.
        /// </summary>
        object GetService(Type service);
    }

    /// <summary>
    /// Makes each registered service once, on first use. A constructor's parameters are
    /// registered services themselves and are handed in (FreeManagerImpl(ViewManager)); the
    /// constructor with the most parameters is taken.
    /// </summary>
    public class ServiceProvider : ICustomServiceProvider
    {
        private readonly Dictionary<Type, Type> mTypes = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, object> mInstances = new Dictionary<Type, object>();
        private readonly object mLock = new object();

        public void AddSingleton(Type service, Type implementation)
        {
            lock (mLock)
            {
                mTypes[service] = implementation;
                mInstances.Remove(service);
            }
        }

        public object GetService(Type service)
        {
            lock (mLock)
            {
                return getService(service, new List<Type>());
            }
        }

        private object getService(Type service, List<Type> making)
        {
            object instance;
            if (mInstances.TryGetValue(service, out instance))
            {
                return instance;
            }
            Type implementation;
            if (!mTypes.TryGetValue(service, out implementation))
            {
                return null;
            }
            if (making.Contains(service))
            {
                throw new InvalidOperationException("circular dependency on " + service.FullName);
            }
            making.Add(service);
            ConstructorInfo ctor = implementation.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length).First();
            object[] args = ctor.GetParameters().Select(p =>
            {
                object arg = getService(p.ParameterType, making);
                if (arg == null)
                {
                    throw new InvalidOperationException(implementation.FullName + " needs " + p.ParameterType.FullName + ", which is not registered");
                }
                return arg;
            }).ToArray();
            instance = ctor.Invoke(args);
            making.Remove(service);
            mInstances[service] = instance;
            return instance;
        }
    }

    /// <summary>
    /// Where the SDK's code finds its services: the provider that Startup.ConfigureServices
    /// filled.
    /// </summary>
    public static class IOC
    {
        public static ICustomServiceProvider ServiceProvider { get; set; }

        public static T GetService<T>()
        {
            return (T)ServiceProvider.GetService(typeof(T));
        }
    }
}
