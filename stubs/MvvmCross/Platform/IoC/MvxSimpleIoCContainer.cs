// A small stand-in for MvvmCross written for this project: the IoC container behind Mvx.
// Only what RENSARIX's portable code and its console host use is provided.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace MvvmCross.Platform.IoC
{
    /// <summary>
    /// Maps a service type to a way of getting its instance: a given singleton, a new instance per
    /// resolve, or a singleton built on first resolve. Instances are built by constructor injection.
    /// The lock only guards the tables; constructors run outside it, because some of them wait on
    /// work (Task.Run) that resolves from another thread.
    /// </summary>
    public class MvxSimpleIoCContainer
    {
        private static readonly object InstanceGate = new object();
        private static MvxSimpleIoCContainer _instance;

        private readonly object _gate = new object();
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();
        private readonly Dictionary<Type, List<Action<object>>> _callbacks = new Dictionary<Type, List<Action<object>>>();

        /// <summary>The current container; created on first use if Initialize was not called.</summary>
        public static MvxSimpleIoCContainer Instance
        {
            get
            {
                var instance = _instance;
                if (instance == null)
                {
                    lock (InstanceGate)
                    {
                        if (_instance == null)
                        {
                            _instance = new MvxSimpleIoCContainer();
                        }
                        instance = _instance;
                    }
                }
                return instance;
            }
        }

        /// <summary>Replaces the current container with a fresh, empty one and returns it.</summary>
        public static MvxSimpleIoCContainer Initialize()
        {
            var container = new MvxSimpleIoCContainer();
            lock (InstanceGate)
            {
                _instance = container;
            }
            return container;
        }

        public bool CanResolve(Type type)
        {
            lock (_gate)
            {
                return _resolvers.ContainsKey(type);
            }
        }

        public bool CanResolve<T>() where T : class
        {
            return CanResolve(typeof(T));
        }

        public bool TryResolve(Type type, out object resolved)
        {
            Func<object> resolver;
            lock (_gate)
            {
                _resolvers.TryGetValue(type, out resolver);
            }
            if (resolver == null)
            {
                resolved = null;
                return false;
            }
            resolved = resolver();
            return true;
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            object value;
            var found = TryResolve(typeof(T), out value);
            resolved = (T)value;
            return found;
        }

        /// <summary>Returns the registered instance; throws InvalidOperationException if the type is not registered.</summary>
        public object Resolve(Type type)
        {
            object resolved;
            if (!TryResolve(type, out resolved))
            {
                throw new InvalidOperationException("MvxSimpleIoCContainer: nothing is registered for " + type.FullName + ".");
            }
            return resolved;
        }

        public T Resolve<T>() where T : class
        {
            return (T)Resolve(typeof(T));
        }

        /// <summary>Registers an instance; a later registration replaces an earlier one.</summary>
        public void RegisterSingleton(Type serviceType, object instance)
        {
            Register(serviceType, () => instance);
        }

        public void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            RegisterSingleton(typeof(TInterface), instance);
        }

        /// <summary>Registers a type of which every resolve builds a new instance.</summary>
        public void RegisterType(Type serviceType, Type implementationType)
        {
            Register(serviceType, () => IocConstruct(implementationType));
        }

        public void RegisterType<TInterface, TType>()
            where TInterface : class
            where TType : class, TInterface
        {
            RegisterType(typeof(TInterface), typeof(TType));
        }

        /// <summary>Registers a type built once, on its first resolve.</summary>
        public void LazyConstructAndRegisterSingleton(Type serviceType, Type implementationType)
        {
            var lazy = new LazyInstance(() => IocConstruct(implementationType));
            Register(serviceType, lazy.Get);
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>()
            where TInterface : class
            where TType : class, TInterface
        {
            LazyConstructAndRegisterSingleton(typeof(TInterface), typeof(TType));
        }

        /// <summary>
        /// Registers one lazily built instance of the implementation under each of the service types,
        /// so that they all resolve to the same object.
        /// </summary>
        public void LazyConstructAndRegisterSingleton(IEnumerable<Type> serviceTypes, Type implementationType)
        {
            var lazy = new LazyInstance(() => IocConstruct(implementationType));
            foreach (var serviceType in serviceTypes)
            {
                Register(serviceType, lazy.Get);
            }
        }

        /// <summary>Runs the action now if T is registered, otherwise once, when T gets registered.</summary>
        public void CallbackWhenRegistered<T>(Action<T> action) where T : class
        {
            Func<object> resolver;
            lock (_gate)
            {
                _resolvers.TryGetValue(typeof(T), out resolver);
                if (resolver == null)
                {
                    List<Action<object>> list;
                    if (!_callbacks.TryGetValue(typeof(T), out list))
                    {
                        list = new List<Action<object>>();
                        _callbacks[typeof(T)] = list;
                    }
                    list.Add(o => action((T)o));
                    return;
                }
            }
            action((T)resolver());
        }

        /// <summary>
        /// Builds an instance through its public constructor (the one with the most parameters if
        /// there are several), resolving each parameter from the container.
        /// </summary>
        public object IocConstruct(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new InvalidOperationException("MvxSimpleIoCContainer: cannot construct " + type.FullName + ", it is abstract.");
            }

            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault();
            if (constructor == null)
            {
                if (type.IsValueType)
                {
                    return Activator.CreateInstance(type);
                }
                throw new InvalidOperationException("MvxSimpleIoCContainer: " + type.FullName + " has no public constructor.");
            }

            var parameters = constructor.GetParameters();
            var arguments = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                object argument;
                if (TryResolve(parameters[i].ParameterType, out argument))
                {
                    arguments[i] = argument;
                }
                else if (parameters[i].HasDefaultValue)
                {
                    arguments[i] = parameters[i].DefaultValue;
                }
                else
                {
                    throw new InvalidOperationException("MvxSimpleIoCContainer: cannot construct " + type.FullName
                        + ", nothing is registered for its parameter " + parameters[i].Name
                        + " of type " + parameters[i].ParameterType.FullName + ".");
                }
            }

            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        public T IocConstruct<T>() where T : class
        {
            return (T)IocConstruct(typeof(T));
        }

        private void Register(Type serviceType, Func<object> resolver)
        {
            List<Action<object>> callbacks;
            lock (_gate)
            {
                _resolvers[serviceType] = resolver;
                if (_callbacks.TryGetValue(serviceType, out callbacks))
                {
                    _callbacks.Remove(serviceType);
                }
            }

            if (callbacks != null)
            {
                var instance = resolver();
                foreach (var callback in callbacks)
                {
                    callback(instance);
                }
            }
        }

        /// <summary>
        /// A value built at most once. A failed build is not remembered, so a later resolve tries
        /// again; a build that needs itself fails instead of recursing forever.
        /// </summary>
        private class LazyInstance
        {
            private readonly object _gate = new object();
            private readonly Func<object> _build;
            private bool _built;
            private bool _building;
            private object _value;

            public LazyInstance(Func<object> build)
            {
                _build = build;
            }

            public object Get()
            {
                lock (_gate)
                {
                    if (_built)
                    {
                        return _value;
                    }
                    if (_building)
                    {
                        throw new InvalidOperationException("MvxSimpleIoCContainer: circular dependency while building a lazy singleton.");
                    }

                    _building = true;
                    try
                    {
                        _value = _build();
                        _built = true;
                        return _value;
                    }
                    finally
                    {
                        _building = false;
                    }
                }
            }
        }
    }
}
