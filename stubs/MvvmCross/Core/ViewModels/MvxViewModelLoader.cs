// A small stand-in for MvvmCross written for this project: building a view model for a request
// and running its lifecycle (constructor injection, Init methods, Start).

using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModelLoader
    {
        IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState);
    }

    /// <summary>
    /// Builds the view model through Mvx.IocConstruct, then calls every public instance method named
    /// Init with the request's parameters, then Start. Init parameters are filled like this:
    /// an IMvxBundle (or MvxBundle) parameter gets the parameter bundle (never null);
    /// a simple parameter (string, number, bool, enum, DateTime...) gets the value whose key matches
    /// its name, ignoring case, converted from text (the type's default when missing);
    /// any other parameter gets a new instance built with its parameterless constructor, with its
    /// settable simple properties filled from the values of the same name (null if it has no such constructor).
    /// Init(IMvxBundle) methods run first, then the others. savedState is not used.
    /// </summary>
    public class MvxViewModelLoader : IMvxViewModelLoader
    {
        public IMvxViewModel LoadViewModel(MvxViewModelRequest request, IMvxBundle savedState)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (request.ViewModelType == null || !typeof(IMvxViewModel).IsAssignableFrom(request.ViewModelType))
            {
                throw new ArgumentException("MvxViewModelLoader: the request's ViewModelType is not an IMvxViewModel.", nameof(request));
            }

            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            var parameters = new MvxBundle(request.ParameterValues);

            var initMethods = viewModel.GetType()
                .GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => m.Name == "Init" && !m.IsGenericMethodDefinition)
                .OrderBy(m => IsBundleInit(m) ? 0 : 1)
                .ToList();

            foreach (var method in initMethods)
            {
                var arguments = method.GetParameters().Select(p => ArgumentFor(p, parameters)).ToArray();
                Invoke(method, viewModel, arguments);
            }

            viewModel.Start();
            return viewModel;
        }

        private static bool IsBundleInit(MethodInfo method)
        {
            var parameters = method.GetParameters();
            return parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(typeof(MvxBundle));
        }

        private static object ArgumentFor(ParameterInfo parameter, MvxBundle parameters)
        {
            var type = parameter.ParameterType;
            if (type.IsAssignableFrom(typeof(MvxBundle)))
            {
                return parameters;
            }

            if (MvxSimpleValues.IsSimple(type))
            {
                string text;
                if (MvxSimpleValues.TryGetIgnoreCase(parameters.Data, parameter.Name, out text))
                {
                    return MvxSimpleValues.FromText(text, type);
                }
                return MvxSimpleValues.DefaultOf(type);
            }

            return MvxSimpleValues.BuildFromText(type, parameters.Data);
        }

        private static void Invoke(MethodInfo method, object target, object[] arguments)
        {
            try
            {
                method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
