/*
 * Registers the repositories with the MvvmCross IoC container through the shared Instance, and
 * only the first EnsureLoaded call does any work. Home, score info, questions and quizzes are
 * registered as singletons created here, so their in-memory caches last as long as the container.
 * The others are registered as types and built by the container when resolved.
 */
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform;

namespace RENSARIX.Repository
{
    public class PluginLoader : IMvxPluginLoader
    {
        public static readonly PluginLoader Instance = new PluginLoader();

        private bool _loaded = false;

        public void EnsureLoaded()
        {
            if (_loaded)
                return;
            // Set before registering, so a re-entrant call made during registration returns at
            // once.
            _loaded = true;
			
            // Home Repository
            Mvx.RegisterSingleton<IHomeRepository>(new HomeRepository());

			// Score Info Repository
			Mvx.RegisterSingleton<IScoreInfoRepository>(new ScoreInfoRepository());

			// Questions Repository
			Mvx.RegisterSingleton<IQuestionsRepository>(new QuestionsRepository());

			// Quiz Repository
			Mvx.RegisterSingleton<IQuizzesRepository>(new QuizzesRepository());

			// Contacts Repository
			Mvx.RegisterType<IContactsRepository, ContactsRepository>();

			// Resources Repository
			Mvx.RegisterType<IResourcesRepository, ResourcesRepository>();

			// Case Log Repository
			Mvx.RegisterType<ICaseLogRepository, CaseLogRepository>();

			// Notifications
			Mvx.RegisterType<Notifications.INotificationsRepository, Notifications.NotificationsRepository>();

			// Auth Token Repository
			Mvx.RegisterType<IAuthTokenRepository, AuthTokenRepository>();

            // Avatar Repository
            Mvx.RegisterType<IAvatarRepository, AvatarRepository>();

			// Settings Repository
			Mvx.RegisterType<ISettingsRepository, SettingsRepository>();

			// Profile Repository
			Mvx.RegisterType<IProfileRepository, ProfileRepository>();
        }
    }
}
