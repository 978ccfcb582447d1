// A small stand-in for MvvmCross written for this project: the app object and its start-up hook.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>Registered by the app; the platform calls Start once the app is initialised.</summary>
    public interface IMvxAppStart
    {
        void Start(object hint = null);
    }

    public abstract class MvxApplication
    {
        /// <summary>Called once by the platform, after the plugins are loaded.</summary>
        public virtual void Initialize()
        {
        }

        /// <summary>The non-abstract classes with a public constructor of the app's own assembly.</summary>
        protected IEnumerable<Type> CreatableTypes()
        {
            return CreatableTypes(GetType().Assembly);
        }

        protected IEnumerable<Type> CreatableTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }

            return types.Where(t => t.IsClass
                && !t.IsAbstract
                && !t.ContainsGenericParameters
                && !t.IsDefined(typeof(CompilerGeneratedAttribute), false)
                && t.GetConstructors().Length > 0);
        }

        /// <summary>Registers the app start as the IMvxAppStart singleton.</summary>
        protected void RegisterAppStart(IMvxAppStart appStart)
        {
            Mvx.RegisterSingleton<IMvxAppStart>(appStart);
        }
    }
}
