using Android.Content;
using RENSARIX.Common.LocalNotifications;
using RENSARIX.Core.RestService;
using RENSARIX.Droid.Presenter;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using Eltalia.MvvmCross.Plugins.Presentation;
using Eltalia.MvvmCross.Tables.Droid;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace RENSARIX.Droid
{
    public class Setup : MvxAndroidSetup
    {
        public Setup(Context applicationContext) : base(applicationContext)
        {
            HockeyApp.Android.CrashManager.Register(applicationContext, "YOUR_HOCKEYAPP_APP_ID");
        }
        
        protected override IEnumerable<Assembly> AndroidViewAssemblies
        {
            get
            {
                List<Assembly> viewAssemblies = base.AndroidViewAssemblies.ToList();
                viewAssemblies.Add(typeof(SmgRecyclerView).Assembly);
                viewAssemblies.Add(typeof(SmgRecyclerViewEx).Assembly);
                viewAssemblies.Add(typeof(Android.Support.V7.Widget.Toolbar).Assembly);
                viewAssemblies.Add(typeof(Android.Support.Design.Widget.CoordinatorLayout).Assembly);           // Support Design (Android.Support.Design)
                viewAssemblies.Add(typeof(Android.Support.V7.Widget.CardView).Assembly);
                viewAssemblies.Add(typeof(Android.Support.Design.Widget.AppBarLayout).Assembly);                // Support Design (Android.Support.Design)
                viewAssemblies.Add(typeof(Android.Support.V4.View.ViewPager).Assembly);
                return viewAssemblies;
            }
        }
        
        protected override void InitializeIoC()
        {
            base.InitializeIoC();

            //Register your services here:
            Mvx.RegisterSingleton<IMvxLocalNotification>(new MvxLocalNotification());
            Mvx.RegisterSingleton<IPushNotificationService>(new AndroidPushNotificationService());
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new RENSARIXPresenter();
            Mvx.RegisterSingleton<IDroidCustomPresenter>(presenter);
            return presenter;
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            base.FillTargetFactories(registry);
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Support.V7.Widget.Toolbar>(ToolbarTitleBinding.BindingName, view => new ToolbarTitleBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Support.Design.Widget.TabLayout>(TabSelectedBinding.BindingName, view => new TabSelectedBinding(view)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Android.Support.V4.View.ViewPager>(ViewPagerSelectedBinding.BindingName, view => new ViewPagerSelectedBinding(view)));
        }

        protected override void FillValueConverters(MvvmCross.Platform.Converters.IMvxValueConverterRegistry registry)
        {
            base.FillValueConverters(registry);
            registry.AddOrOverwrite(ContactTypeValueConverter.Name, new ContactTypeValueConverter());
        }

        protected override IMvxApplication CreateApp()
        {
            return new RENSARIX.Core.App();
        }
#if __ANDROID__
        protected override MvvmCross.Platform.Platform.IMvxTrace CreateDebugTrace()
        {
            return new MvvmCross.Droid.Platform.MvxDebugTrace();
        }
#endif
    }
}
