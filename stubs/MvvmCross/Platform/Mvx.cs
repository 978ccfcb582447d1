// A small stand-in for MvvmCross written for this project: the static IoC entry point.
// Only what RENSARIX's portable code and its console host use is provided.

using System;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Platform
{
    /// <summary>Static access to the current MvxSimpleIoCContainer (see MvxSimpleIoCContainer.Initialize).</summary>
    public static class Mvx
    {
        public static bool CanResolve<T>() where T : class
        {
            return MvxSimpleIoCContainer.Instance.CanResolve<T>();
        }

        /// <summary>
        /// In this stub a type with nothing registered makes Resolve throw
        /// InvalidOperationException, unlike MvvmCross, which throws its own
        /// MvxIoCResolveException.
        /// </summary>
        public static T Resolve<T>() where T : class
        {
            return MvxSimpleIoCContainer.Instance.Resolve<T>();
        }

        public static bool TryResolve<T>(out T resolved) where T : class
        {
            return MvxSimpleIoCContainer.Instance.TryResolve(out resolved);
        }

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            MvxSimpleIoCContainer.Instance.RegisterSingleton(instance);
        }

        public static void RegisterType<TInterface, TType>()
            where TInterface : class
            where TType : class, TInterface
        {
            MvxSimpleIoCContainer.Instance.RegisterType<TInterface, TType>();
        }

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>()
            where TInterface : class
            where TType : class, TInterface
        {
            MvxSimpleIoCContainer.Instance.LazyConstructAndRegisterSingleton<TInterface, TType>();
        }

        public static void CallbackWhenRegistered<T>(Action<T> action) where T : class
        {
            MvxSimpleIoCContainer.Instance.CallbackWhenRegistered(action);
        }

        public static T IocConstruct<T>() where T : class
        {
            return MvxSimpleIoCContainer.Instance.IocConstruct<T>();
        }

        public static object IocConstruct(Type type)
        {
            return MvxSimpleIoCContainer.Instance.IocConstruct(type);
        }
    }
}
