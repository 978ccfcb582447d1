// Stands in for RENSARIX.Droid/Setup.cs (MvxAndroidSetup), its plugin bootstraps (Bootstrap/*.cs,
// RepositoryBootstrap.cs), SplashScreen's start-up and what BaseView, DashboardView, the dashboard's
// fragments and MainApplication do for the portable code while screens are shown, and what its
// receivers do with a data push (GCMReceiverIntentService) and a due reminder (AlarmReceiver).

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Eltalia.MvvmCross.Plugins.Alerts;
using Eltalia.MvvmCross.Plugins.Localization;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.Messenger;
using RENSARIX.Common;
using RENSARIX.Common.LocalNotifications;
using RENSARIX.Common.Models;
using RENSARIX.Core;
using RENSARIX.Core.RestService;
using RENSARIX.Core.ViewModels;
using RENSARIX.Host.Platform;
using RENSARIX.Repository;
using RENSARIX.Repository.Notifications;

namespace RENSARIX.Host
{
    /// <summary>
    /// Sets the app up as the Droid Setup does and starts it, all on the host's UI context.
    /// Usage: <c>var host = new HostSetup(options, writer); host.Start();</c> then read
    /// <see cref="Presenter"/> (the screen stack), the recorded platform calls, or drive it with
    /// <see cref="CommandInterpreter"/>. Only one host works at a time (the IoC container is static).
    /// </summary>
    public class HostSetup
    {
        private readonly List<MvxSubscriptionToken> _tokens = new List<MvxSubscriptionToken>();

        public HostSetup(HostOptions options = null, TextWriter output = null)
        {
            Options = options ?? new HostOptions();
            Output = TextWriter.Synchronized(output ?? Console.Out);
            DataFolder = Path.GetFullPath(Options.DataFolder ?? "run-data");
            AssetsFolder = Options.ResolveAssetsFolder();

            Ui = new UiSynchronizationContext();
            Ui.UnhandledException = e => Output.WriteLine("[error] " + Describe(e));
            Presenter = new HostPresenter(Ui, Output);
            Presenter.Resumed = OnResumed;
            Presenter.ScreenCreated = OnScreenCreated;
            Printer = new ScreenPrinter(Presenter);
            Alerts = new AlertHost(Output);

            Localization = new HostLocalization();
            SystemInfo = new HostSystemInfo();
            ResourceLoader = new HostResourceLoader(AssetsFolder, DataFolder);
            ShareTask = new HostShareTask(Output);
            PhoneCallTask = new HostPhoneCallTask(Output);
            WebBrowserTask = new HostWebBrowserTask(Output);
            LocalNotification = new HostLocalNotification(Output, DataFolder);
            PushService = new HostPushNotificationService(Output);
        }

        public HostOptions Options { get; private set; }

        /// <summary>Where everything is printed (synchronized: platform services may print from other threads).</summary>
        public TextWriter Output { get; private set; }

        public string DataFolder { get; private set; }

        public string AssetsFolder { get; private set; }

        /// <summary>The UI thread stand-in: all app code runs on it.</summary>
        public UiSynchronizationContext Ui { get; private set; }

        /// <summary>The view dispatcher: the screen stack and the dashboard tabs.</summary>
        public HostPresenter Presenter { get; private set; }

        public ScreenPrinter Printer { get; private set; }

        /// <summary>Pending alerts and answering them.</summary>
        public AlertHost Alerts { get; private set; }

        public HostLocalization Localization { get; private set; }

        public HostSystemInfo SystemInfo { get; private set; }

        public HostResourceLoader ResourceLoader { get; private set; }

        /// <summary>What was shared (Shared).</summary>
        public HostShareTask ShareTask { get; private set; }

        /// <summary>What was dialled (Dialled).</summary>
        public HostPhoneCallTask PhoneCallTask { get; private set; }

        /// <summary>What was opened in the browser (Opened).</summary>
        public HostWebBrowserTask WebBrowserTask { get; private set; }

        /// <summary>The scheduled quiz reminders (Reminders).</summary>
        public HostLocalNotification LocalNotification { get; private set; }

        /// <summary>The push topic subscriptions (GlobalSubscriptions, RegionSubscriptions...).</summary>
        public HostPushNotificationService PushService { get; private set; }

        /// <summary>The app object, once started.</summary>
        public App App { get; private set; }

        /// <summary>
        /// Runs the setup and the app start on the UI context, then pumps until idle. Returns false
        /// if the app was still busy after the bounded wait.
        /// </summary>
        public bool Start()
        {
            var idle = Run(Initialize);
            FireDueReminders();
            return idle;
        }

        /// <summary>Runs an action on the UI context, then pumps until idle (false if still busy after the bounded wait).</summary>
        public bool Run(Action action)
        {
            Ui.Invoke(action);
            var idle = Ui.RunUntilIdle();
            if (!idle)
            {
                Output.WriteLine("[host] still busy after " + Ui.IdleTimeout.TotalSeconds + " s; going on");
            }
            return idle;
        }

        /// <summary>Fires the quiz reminders that are due (as AlarmManager does); called between commands.</summary>
        public void FireDueReminders()
        {
            var due = LocalNotification.TakeDue();
            if (due.Count > 0)
            {
                Run(() => due.ForEach(reminder => FireReminder(reminder.QuizId)));
            }
        }

        /// <summary>What AndroidFirebaseMessagingService and MainApplication.OnPush do with a received push.</summary>
        public void ReceivePush(string title, string body)
        {
            Mvx.Resolve<IPushNotificationService>().SaveNotification(title, body, "");
            var dialog = new AlertMessage(this) { Title = title, Body = body };
            dialog.AddButton(new AlertButton("OK"));
            Alerts.Show(dialog);
        }

        /// <summary>GCMReceiverIntentService.ProcessNotification: a data message, worked on off the UI thread.</summary>
        public void ReceiveDataPush(IDictionary<string, string> data)
        {
            Func<string, string> get = key => data.ContainsKey(key) ? data[key] : null;
            Ui.RunInBackground(async () =>
            {
                if (get("quizId") != null)
                {
                    var quiz = new Quiz
                    {
                        QuizzId = get("quizId"),
                        Description = get("quizDescription"),
                        CreatedDate = Convert.ToDouble(get("createdDate"))
                    };
                    if (Presenter.Top == null)
                    {
                        PostLocalNotification("quizId", quiz.QuizzId, "New quiz available!", "Tap here to take it now.");
                    }
                    try
                    {
                        await Mvx.Resolve<IQuizzesRepository>().StoreQuiz(quiz);
                        var messenger = Mvx.Resolve<IMvxMessenger>();
                        messenger.Publish(new QuizzesUpdateMessage(new Quiz()));
                        messenger.Publish(new NewQuizzesAvailableMessage(new List<Quiz> { quiz }));
                    }
                    catch (Exception)
                    {
                    }
                    return;
                }
                var id = get("id");
                if (string.IsNullOrEmpty(id))
                {
                    return;
                }
                PostLocalNotification("id", id, get("message_title"), get("message_content"));
                try
                {
                    var notification = new Notification
                    {
                        Id = id,
                        MessageTitle = get("message_title"),
                        MessageContent = get("message_content"),
                        Location = get("location"),
                        Date = DateTime.Now,
                        Viewed = false
                    };
                    var existingNotification = await Mvx.Resolve<INotificationService>().GetNotification(notification.Id);
                    if (existingNotification != null)
                    {
                        existingNotification.Date = DateTime.Now;
                        await Mvx.Resolve<INotificationsRepository>().SaveNotification(existingNotification);
                    }
                    Mvx.Resolve<IMvxMessenger>().Publish(new NotificationRefreshMessage(notification));
                }
                catch
                {
                }
            });
        }

        /// <summary>AlarmReceiver.OnReceive for a due reminder (already dropped from the stored set).</summary>
        private async void FireReminder(string quizId)
        {
            Output.WriteLine("[reminder] quiz " + quizId + " is due");
            IMvxMessenger messenger;
            if (Mvx.TryResolve(out messenger) && messenger.HasSubscriptionsFor<NewQuizzesAvailableMessage>())
            {
                var dbQuiz = await Mvx.Resolve<IQuizzesRepository>().GetQuizById(quizId);
                if (dbQuiz != null)
                {
                    messenger.Publish(new QuizzesUpdateMessage(new Quiz()));
                    messenger.Publish(new NewQuizzesAvailableMessage(new List<Quiz> { dbQuiz }));
                }
            }
            else
            {
                PostLocalNotification("quizId", quizId,
                    Eltalia.MvvmCross.Plugins.Localization.Localization.GetString(StringKey.NotificationsTitle),
                    Eltalia.MvvmCross.Plugins.Localization.Localization.GetString(StringKey.NotificationsMessage));
            }
        }

        /// <summary>A system notification whose tap opens the app with the extra key=value (printed).</summary>
        private void PostLocalNotification(string key, string value, string title, string content)
        {
            Output.WriteLine("[notification] " + title + ": " + content + " (tap opens the app with " + key + " " + value + ")");
        }

        /// <summary>The push id this installation registers (the phone's GCM token); kept in the data folder.</summary>
        public string PushToken
        {
            get
            {
                var file = Path.Combine(DataFolder, "push-token.txt");
                if (!File.Exists(file))
                {
                    File.WriteAllText(file, "host-" + Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(file).Trim();
            }
        }

        public static string Describe(Exception e)
        {
            while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null)
            {
                e = e.InnerException;
            }
            var frame = e.StackTrace == null ? string.Empty : e.StackTrace.Split('\n')[0].Trim();
            return e.GetType().Name + ": " + e.Message + (frame.Length > 0 ? " (" + frame + ")" : string.Empty);
        }

        private void Initialize()
        {
            Directory.CreateDirectory(DataFolder);
            if (!string.IsNullOrEmpty(Options.Server))
            {
                BaseService.ServerAddress = Options.Server;
            }

            // MvxSetup: the container, the plugin manager, the view-model loader and the dispatcher.
            MvxSimpleIoCContainer.Initialize();
            var pluginManager = new MvxPluginManager();
            Mvx.RegisterSingleton<IMvxPluginManager>(pluginManager);
            Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            Mvx.RegisterSingleton<IMvxViewDispatcher>(Presenter);

            // Setup.InitializeIoC.
            Mvx.RegisterSingleton<IMvxLocalNotification>(LocalNotification);
            Mvx.RegisterSingleton<IPushNotificationService>(PushService);

            // The plugins' platform halves.
            pluginManager.AddPlatformAdaption<MvvmCross.Plugins.File.PluginLoader>(new FilePlugin(DataFolder));
            pluginManager.AddPlatformAdaption<MvvmCross.Plugins.PhoneCall.PluginLoader>(new PhoneCallPlugin(PhoneCallTask));
            pluginManager.AddPlatformAdaption<MvvmCross.Plugins.WebBrowser.PluginLoader>(new WebBrowserPlugin(WebBrowserTask));
            pluginManager.AddPlatformAdaption<Eltalia.MvvmCross.Plugins.Localization.PluginLoader>(new LocalizationPlugin(Localization));
            pluginManager.AddPlatformAdaption<Eltalia.MvvmCross.Plugins.SystemInfo.PluginLoader>(new SystemInfoPlugin(SystemInfo));
            pluginManager.AddPlatformAdaption<Eltalia.MvvmCross.Plugins.ResourceLoader.PluginLoader>(new ResourceLoaderPlugin(ResourceLoader));
            pluginManager.AddPlatformAdaption<Eltalia.MvvmCross.Plugins.Share.PluginLoader>(new SharePlugin(ShareTask));

            // The Droid bootstraps, in order (DownloadCache, Sqlite and Visibility are Droid-only and skipped).
            new MvxPluginBootstrapAction<MvvmCross.Plugins.Messenger.PluginLoader>().Run();
            new MvxPluginBootstrapAction<MvvmCross.Plugins.File.PluginLoader>().Run();
            new MvxPluginBootstrapAction<MvvmCross.Plugins.Json.PluginLoader>().Run();
            new MvxPluginBootstrapAction<MvvmCross.Plugins.PhoneCall.PluginLoader>().Run();
            new MvxPluginBootstrapAction<MvvmCross.Plugins.WebBrowser.PluginLoader>().Run();
            new MvxPluginBootstrapAction<Eltalia.MvvmCross.Plugins.Localization.PluginLoader>().Run();
            new MvxPluginBootstrapAction<Eltalia.MvvmCross.Plugins.Tables.PluginLoader>().Run();
            new MvxPluginBootstrapAction<Eltalia.MvvmCross.Plugins.ResourceLoader.PluginLoader>().Run();
            new MvxPluginBootstrapAction<Eltalia.MvvmCross.Plugins.ValueConverters.PluginLoader>().Run();
            new MvxPluginBootstrapAction<Eltalia.MvvmCross.Plugins.Share.PluginLoader>().Run();
            new MvxPluginBootstrapAction<Eltalia.MvvmCross.Plugins.SystemInfo.PluginLoader>().Run();
            // The repository loader registers only on its first EnsureLoaded in the process; a new
            // start in the same process (a new container) must look like a new process.
            ResetLoadedFlag(RENSARIX.Repository.PluginLoader.Instance);
            new MvxPluginBootstrapAction<RENSARIX.Repository.PluginLoader>().Run();

            SubscribeAsViews();

            // SplashScreen on a cold start keeps the launcher's quizId on AppStart.
            AppStart.QuizId = Options.QuizId;

            App = new App();
            App.Initialize();
            Mvx.Resolve<IMvxAppStart>().Start();
        }

        private static void ResetLoadedFlag(object loader)
        {
            var flag = loader.GetType().GetField("_loaded", BindingFlags.NonPublic | BindingFlags.Instance);
            if (flag != null && flag.FieldType == typeof(bool))
            {
                flag.SetValue(loader, false);
            }
        }

        /// <summary>The messenger subscriptions BaseView, NotificationsFragment, QuizzesView make (here once, for whichever screen is on top).</summary>
        private void SubscribeAsViews()
        {
            var messenger = Mvx.Resolve<IMvxMessenger>();
            _tokens.Clear();
            _tokens.Add(messenger.SubscribeOnMainThread<AlertMessage>(
                m => Ui.RunOnUiThread(() => Alerts.Show(m)), MvxReference.Strong));
            _tokens.Add(messenger.SubscribeOnMainThread<NewQuizzesAvailableMessage>(
                m => Ui.RunOnUiThread(() => OnNewQuizzesAvailable(m)), MvxReference.Strong));
            _tokens.Add(messenger.SubscribeOnMainThread<NewQuizzesNotificationMessage>(
                m => Ui.RunOnUiThread(() => OnShowQuizzesList(m)), MvxReference.Strong));
            _tokens.Add(messenger.SubscribeOnMainThread<NotificationRefreshMessage>(
                m => Ui.RunOnUiThread(OnNotificationsRefreshed), MvxReference.Strong));
            _tokens.Add(messenger.SubscribeOnMainThread<QuizzesUpdateMessage>(
                m => Ui.RunOnUiThread(() => OnQuizzesUpdated(m)), MvxReference.Strong));
        }

        /// <summary>QuizzesView.OnUpdateQuizzes: each open quizzes screen reloads, on the complete list for a completed quiz.</summary>
        private void OnQuizzesUpdated(QuizzesUpdateMessage message)
        {
            var sender = message.Sender as Quiz;
            SelectedQuizzes? newSelection = sender != null && sender.IsComplete ? SelectedQuizzes.Completed : default(SelectedQuizzes?);
            foreach (var quizzes in Presenter.Stack.OfType<QuizzesViewModel>())
            {
                quizzes.ReloadTable(newSelection);
            }
        }

        /// <summary>BaseView.OnResume (and HomeFragment.OnResume for a dashboard on its home tab).</summary>
        private void OnResumed(IMvxViewModel viewModel)
        {
            var messenger = Mvx.Resolve<IMvxMessenger>();
            var dashboard = viewModel as DashboardViewModel;
            if (dashboard != null && dashboard.SelectedTab == 0 && Presenter.TabViewModel(dashboard, 0) != null)
            {
                messenger.Publish(new RedrawUserScoreMessage(new object()));
            }

            var queue = Mvx.Resolve<IQuizQueue>();
            if (queue.ShowQuizzes)
            {
                queue.ShowQuizzes = false;
                Ui.Post(_ =>
                {
                    messenger.Publish(new QuizzesUpdateMessage(new Quiz()));
                    messenger.Publish(new NewQuizzesNotificationMessage(new List<Quiz> { new Quiz() }));
                }, null);
            }
            else if (queue.HasQuizzes)
            {
                var quizzes = queue.DequeueAll();
                messenger.Publish(new NewQuizzesAvailableMessage(quizzes));
            }
        }

        /// <summary>DashboardView.OnCreate starts RegistrationIntentService, which registers the push id on a worker thread.</summary>
        private void OnScreenCreated(IMvxViewModel viewModel)
        {
            if (!(viewModel is DashboardViewModel))
            {
                return;
            }
            var token = PushToken;
            Ui.RunInBackground(async () =>
            {
                try
                {
                    Output.WriteLine("[push] registering push id " + token);
                    await Mvx.Resolve<IRegistrationService>().RegisterPushId(token);
                }
                catch (Exception e)
                {
                    // RegistrationIntentService swallows every failure.
                    Output.WriteLine("[push] registration failed: " + Describe(e));
                }
            });
        }

        /// <summary>Screens whose view enqueues announced quizzes instead of showing them (Welcome, onboarding EditAvatar, Quiz, QuizResult).</summary>
        private bool TopEnqueuesQuizzes()
        {
            var top = Presenter.Top;
            return top is WelcomeViewModel || top is QuizViewModel || top is QuizResultViewModel
                || (top is EditAvatarViewModel && ((EditAvatarViewModel)top).OnBoarding);
        }

        private void TryEnqueueQuizzes(object sender)
        {
            var quizzes = sender as List<Quiz>;
            if (quizzes != null && quizzes.Count > 0)
            {
                Mvx.Resolve<IQuizQueue>().Enqueue(quizzes);
            }
        }

        /// <summary>BaseView.OnNewQuizzesAvailable: the new-quizzes banner (if notifications are on).</summary>
        private void OnNewQuizzesAvailable(NewQuizzesAvailableMessage message)
        {
            if (Presenter.Top == null)
            {
                return;
            }
            if (TopEnqueuesQuizzes())
            {
                TryEnqueueQuizzes(message.Sender);
                return;
            }
            var quizzes = message.Sender as List<Quiz>;
            if (quizzes != null && quizzes.Count > 0 && Mvx.Resolve<ISettingsRepository>().IsNotificationEnabled())
            {
                Output.WriteLine("[banner] " + quizzes.Count + " new quiz(zes) available; tapping it runs ShowAvailableQuizzesCommand");
            }
        }

        /// <summary>BaseView.OnShowQuizzesList: the top screen opens the quiz list.</summary>
        private void OnShowQuizzesList(NewQuizzesNotificationMessage message)
        {
            if (TopEnqueuesQuizzes())
            {
                TryEnqueueQuizzes(message.Sender);
                return;
            }
            var top = Presenter.Top as BaseViewModel;
            if (top != null)
            {
                top.ShowAvailableQuizzesCommand.Execute(null);
            }
        }

        /// <summary>NotificationsFragment and DashboardView: a NotificationRefreshMessage refreshes the notifications tab and the unread badge.</summary>
        private async void OnNotificationsRefreshed()
        {
            foreach (var dashboard in Presenter.Stack.OfType<DashboardViewModel>())
            {
                foreach (var notifications in Presenter.TabViewModels(dashboard).OfType<NotificationsViewModel>())
                {
                    notifications.RefreshData();
                }
            }
            Printer.NotificationsBadge = await Mvx.Resolve<INotificationsRepository>().GetNewNotificationsCount();
        }
    }
}
