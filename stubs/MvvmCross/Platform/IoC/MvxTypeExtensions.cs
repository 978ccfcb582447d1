// A small stand-in for MvvmCross written for this project: registering the app's types by convention
// (CreatableTypes().EndingWith(...).AsInterfaces().RegisterAsLazySingleton()).

using System;
using System.Collections.Generic;
using System.Linq;

namespace MvvmCross.Platform.IoC
{
    /// <summary>An implementation type together with the service types it is registered under.</summary>
    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; private set; }

        public Type ImplementationType { get; private set; }
    }

    public static class MvxTypeExtensions
    {
        /// <summary>Keeps the types whose name ends with the given text.</summary>
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string postfix)
        {
            return types.Where(t => t.Name.EndsWith(postfix, StringComparison.Ordinal));
        }

        /// <summary>Pairs each type with all the interfaces it implements.</summary>
        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));
        }

        /// <summary>For each pair, one instance built on first resolve, registered under each of its service types.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                if (pair.ServiceTypes.Count == 0)
                {
                    continue;
                }
                MvxSimpleIoCContainer.Instance.LazyConstructAndRegisterSingleton(pair.ServiceTypes, pair.ImplementationType);
            }
        }
    }
}
