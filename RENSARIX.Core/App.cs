/*
 * Boots the app. It registers core services as lazy singletons, sets up the Akavache cache and
 * installs AppStart, which picks the first screen from the profile's tutorial flag.
 */
using MvvmCross.Core.ViewModels;
using RENSARIX.Core.ViewModels;
using RENSARIX.Repository;
using MvvmCross.Platform;
using RENSARIX.Common;
using RENSARIX.Core.Presenters;
using MvvmCross.Platform.IoC;
using RENSARIX.Repository.Notifications;
using Eltalia.MvvmCross.Plugins.ResourceLoader;
using Eltalia.MvvmCross.Plugins.Presentation;

namespace RENSARIX.Core
{
	public class App : MvxApplication
	{
		public override void Initialize()
		{
			Mvx.LazyConstructAndRegisterSingleton<ICaseLogRepository, CaseLogRepository>();
			Mvx.LazyConstructAndRegisterSingleton<IRegistrationService, RegistrationService>();
			Mvx.LazyConstructAndRegisterSingleton<INotificationService, NotificationService>();
			Mvx.LazyConstructAndRegisterSingleton<IProfile, Profile>();
			Mvx.LazyConstructAndRegisterSingleton<IQuizzService, QuizzService>();
			Mvx.LazyConstructAndRegisterSingleton<IQuizQueue, QuizQueue>();
			// Resolved before cache setup because the persistent cache file path comes from it.
			var resourceLoader = Mvx.Resolve<IResourceLoader>();

			// The application name is set before EnsureInitialized so the default caches use it.
			Akavache.BlobCache.ApplicationName = "RENSARIX";
			Akavache.BlobCache.EnsureInitialized();
			CacheConfig.NormalCache = new Akavache.Sqlite3.SQLitePersistentBlobCache(resourceLoader.GetLocalCache());

			// Any creatable type in this assembly whose name ends in Service is registered against
			// its interfaces.
			CreatableTypes()
							.EndingWith("Service")
							.AsInterfaces()
							.RegisterAsLazySingleton();

			RegisterAppStart(new AppStart());
		}
	}

	public class AppStart : MvxNavigatingObject, IMvxAppStart
	{
		public static string QuizId { get; set; }

		public void Start(object hint = null)
		{
			// A pending quiz id only flags the queue to show quizzes; the navigation below still
			// chooses the root screen.
			if (QuizId != null)
			{
				var queue = Mvx.Resolve<IQuizQueue>();
				queue.ShowQuizzes = true;
			}

			if (Mvx.Resolve<IProfile>().IsTutorialCompleted)
			{
				ShowViewModel<DashboardViewModel>(args: (new PresentationArgs { Context = PresentationContext.Root}).ToBundle());
			}
			else
			{
				ShowViewModel<WelcomeViewModel>(args: (new PresentationArgs { Context = PresentationContext.Root, Animated = false}).ToBundle());
			}
		}
	}
}
