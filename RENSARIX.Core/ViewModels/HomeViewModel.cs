/*
 * Builds the home table from three sections: an avatar score header, the home item groups and a
 * terms footer. On start it copies quizzes and notifications from the services into local
 * repositories. Avatar and quiz update messages lead back into LoadTableData, which tags each call
 * with an id so that overlapping reloads do not clash. Profile holds the first-launch, out-of-date
 * and score state that these steps share, and row selection opens the quiz screens by HomeItemId.
 */
namespace RENSARIX.Core.ViewModels
{
	using System.Collections.Generic;
	using System.Linq;
	using System;
	using System.Reactive;
	using System.Reactive.Linq;
	using Eltalia.MvvmCross.Plugins.Localization;
	using Eltalia.MvvmCross.Tables;
	using Eltalia.MvvmCross.Plugins.Alerts;
	using RENSARIX.Repository;
	using RENSARIX.Common;
	using RENSARIX.Common.Models;
	using RENSARIX.Core.Models;
	using RENSARIX.Core.Presenters;
	using Eltalia.MvvmCross.Plugins.Share;
	using Eltalia.MvvmCross.Plugins.Presentation;
	using MvvmCross.Core.ViewModels;
	using MvvmCross.Plugins.Messenger;
	using MvvmCross.Platform;
	using RENSARIX.Repository.Notifications;
	using RENSARIX.Common.LocalNotifications;
	using Flurl;

	public class HomeViewModel : BaseTableViewModel
	{		
		readonly IHomeRepository HomeItemsRepository;
		MvxSubscriptionToken NotificationsUpdateAvatar;
		MvxSubscriptionToken NotificationUpdateQuizzes;
				
		/// <summary>
		/// Title and terms text are read from localization once, here, and LoadTableData later puts
		/// DojTermsText into the footer row.
		/// </summary>
		public HomeViewModel(IHomeRepository homeItemsRepository)
		{
			HomeItemsRepository = homeItemsRepository;	
			ViewTitle = Localization.GetString(StringKey.Home_ViewTitle);
			DojTermsText = Localization.GetString(StringKey.DOJTermsText);
		}
		
		string _dojTermsText;
		public string DojTermsText {
			get {
				// A null backing value is replaced by an empty string on read, so the footer row
				// never gets a null model.
				return _dojTermsText ?? (_dojTermsText = string.Empty);
			}
			set {
				_dojTermsText = value;
				RaisePropertyChanged(() => DojTermsText);
			}
		}
		
		//Properties and commands

		MvxCommand showSettingsCommand;
		public MvxCommand ShowSettingsCommand 
		{
			get
			{
				return showSettingsCommand ?? (showSettingsCommand = new MvxCommand(HandleShowSettingsCommand));
			}
		}

		MvxCommand showScoreInfo;
		public MvxCommand ShowScoreInfoCommand
		{
			get
			{
				return showScoreInfo ?? (showScoreInfo = new MvxCommand(HandleShowScoreInfoCommand));
			}
		}
		
		MvxCommand showWelcomeCommand;
		public MvxCommand ShowWelcomeCommand 
		{
			get
			{
				return showWelcomeCommand ?? (showWelcomeCommand = new MvxCommand(HandleShowWelcomeCommand));
			}
		}

		MvxCommand testPushCommand;
		public MvxCommand TestPushCommand
		{
			get
			{
				return testPushCommand ?? (testPushCommand= new MvxCommand(HandleTestPushCommand));
			}
		}

		public override void Start()
		{
			base.Start();			
			// Subscribing first lets the QuizzesUpdateMessage that LoadQuizzes publishes reach
			// OnUpdateQuizzes. LoadQuizzes must also start before LoadNotifications, because it
			// stores the first launch date before its first await, and LoadNotifications filters
			// by that date.
			SubscribeToMessages();
			
			LoadQuizzes();
			LoadNotifications();
		}
		
		void SubscribeToMessages()
		{
			// Dropping any earlier tokens first stops a repeated Start from subscribing twice and
			// then reloading twice per message.
			UnsubscribeFromMessages();
			
			var messenger = Mvx.Resolve<IMvxMessenger>();
			// Disposing a token ends its subscription, so both tokens stay in fields until
			// UnsubscribeFromMessages runs. Both handlers run on the main thread.
			NotificationsUpdateAvatar = messenger.SubscribeOnMainThread<AvatarRefreshMessage>(OnAvatarUpdate);
			NotificationUpdateQuizzes = messenger.SubscribeOnMainThread<QuizzesUpdateMessage>(OnUpdateQuizzes);
		}
		
		void UnsubscribeFromMessages()
		{
			if (NotificationsUpdateAvatar != null)
			{
				NotificationsUpdateAvatar.Dispose();
				NotificationsUpdateAvatar = null;
			}
			if (NotificationUpdateQuizzes != null)
			{
				NotificationUpdateQuizzes.Dispose();
				NotificationUpdateQuizzes = null;
			}
		}
		
		void OnAvatarUpdate(AvatarRefreshMessage message)
		{
			LoadTableData();
		}
		
		public void OnUpdateQuizzes(QuizzesUpdateMessage message)
		{
			LoadTableData();
		}

		/// <summary>
		/// Each fetched notification whose id is not yet in the repository gets its Date from
		/// DateSent. It is saved only if that date falls on or after the first launch day.
		/// Comparing only the .Date parts keeps a notification sent at any time on the first launch
		/// day. Nothing is saved while FirstLaunchDate is null, and the refresh message goes out
		/// whenever the service returned a list, even if nothing new was stored.
		/// </summary>
		async void LoadNotifications()
		{
			var notifications = await Mvx.Resolve<INotificationService>().GetAllNotifications();
			INotificationsRepository notificationsRepository = Mvx.Resolve<INotificationsRepository>();
			if (notifications != null)
			{
				foreach(var notification in notifications)
				{
					if(await notificationsRepository.GetNotifications(notification.Id) == null)
					{
						notification.Date = Number_DateTime.ToDateTime(notification.DateSent);
						if (Profile.FirstLaunchDate.HasValue)
						{
							if (notification.Date.Date >= Profile.FirstLaunchDate.Value.Date )
							{
								await notificationsRepository.SaveNotification(notification);
							}
						}
					}
				}

				Mvx.Resolve<IMvxMessenger>().Publish(new NotificationRefreshMessage(new RENSARIX.Common.Models.Notification()));
			}
		}
		
		async void LoadQuizzes()
		{
			var timeNow = DateTime.Now;
			var isFirstLaunch = Profile.IsFirstLaunch;
			if (isFirstLaunch) 
			{
				Profile.FirstLaunchDate = timeNow;
			}
				
			// If the service returns null, none of the steps below run, not even the update
			// message.
			var result = await Mvx.Resolve<IQuizzService>().GetQuizzes();
			if (result != null) 
			{
				//Check if it's user's first launch
				if (isFirstLaunch) 
				{
					// On a first launch, receiving more than one quiz puts the profile into
					// out-of-date mode and drops push registration. Zero or one quiz registers
					// quiz push notifications instead.
					var isOutOfDate = result.Count > 1;
					Profile.IsOutOfDate = isOutOfDate;
					if (isOutOfDate) 
					{
						await Mvx.Resolve<IRegistrationService>().UnregisterPushId(true);
					}
					else
					{
						TryRegisterQuizNotifications();
					}
				}
				
				await QuizzesRepository.StoreQuizzes(result);
				
				//When in out of date mode, recreate notifications
				if (Profile.IsOutOfDate) {
					var localNotification = Mvx.Resolve<IMvxLocalNotification>();
					// All local notifications are rebuilt from scratch, so none scheduled earlier
					// survives.
					localNotification.ClearAllLocalNotifications();
					// FirstLaunchDate has a value here: on a first launch it was set above, and
					// otherwise IsFirstLaunch was false only because a date was stored.
					var updateAvailableDate = Profile.GetNextAvailableDate(Profile.FirstLaunchDate.Value, timeNow);
					var updatedQuizzes = await QuizzesRepository.SetAvailableDateToQuizzes(updateAvailableDate, Profile.FirstLaunchDate.Value);
					var isUpToDate = await CheckUserIsUpToDate();
					
					// A user who is back up to date leaves out-of-date mode and gets push
					// registration. Otherwise one local notification is scheduled per updated quiz
					// at its AvailableDate.
					if (isUpToDate)
					{
						Profile.IsOutOfDate = false;
						TryRegisterQuizNotifications();
					}
					else
					{
						foreach (var quizz in updatedQuizzes) 
						{
							localNotification.AddNotification(quizz.QuizzId, quizz.AvailableDate);
						}
					}
				}
				
				//Inform others that quizzes has changed
				Messenger.Publish(new QuizzesUpdateMessage(new Quiz()));
			}				
		}
		
		void HandleShowSettingsCommand ()
		{			
			var presentationArgs = new PresentationArgs(PresentationContext.Root);
			// Settings opens as the root, with state editing hidden and without closing when an
			// item is selected.
			var settingsInitModel = new SettingsInitModel(showStateEdit: false, closeOnSelect: false);
			ShowViewModel<SettingsViewModel>(settingsInitModel.ToBundle(), presentationArgs.ToBundle());
		}
		
		void HandleShowScoreInfoCommand ()
		{			
			var presentationArgs = new PresentationArgs(PresentationContext.ModalNav);
			ShowViewModel<ScoreInfoViewModel>(null, presentationArgs.ToBundle());
		}
		
		void HandleShowWelcomeCommand()
		{
			var presentationArgs = new PresentationArgs(PresentationContext.ModalNav);
			ShowViewModel<WelcomeViewModel>(null, presentationArgs.ToBundle());
		}
		
		void HandleTestPushCommand()
		{
		}

		//Data loading
		
		protected override async void LoadTableData ()
		{			
			//Background data loading
			var loadingId = Guid.NewGuid();
			// The table is cleared at once. If another reload starts during the awaits below, it
			// replaces currentLoadingId, and this call then discards its sections instead of
			// overwriting the newer result.
			currentLoadingId = loadingId;
						
			//Clear old data
			TableSource.Clear();
			
			var sections = new List<ITableSection>();			
			
			var userScore = await Mvx.Resolve<IQuizzesRepository>().GetTotalScore();
			// GetScoreType gives NoScore until the tutorial is completed, whatever the score.
			var scoreType = Profile.GetScoreType(userScore);

			var quizResults = new QuizResults 
			{ 
				Score = userScore, 
				AvatarImageName = Profile.Avatar.ImageName,
				ScoreType = scoreType
			};
			
			//Header section  
			var avatarRow = new ActionHomeAvatarRow<QuizResults>(ShowScoreInfoCommand) 
			{ 
				TypeIdentifier = TableRowType.HomeAvatarRow, 
				Model = quizResults,
				Selectable = true
			};
			var avatarSection = new TableSection(new ITableRow[] { avatarRow });
			sections.Add(avatarSection);
			
			//Items section
			var items = await HomeItemsRepository.GetHomeItemGroups();
			// Only HomeItemId "2.1" uses the image row layout, and it is the same id that
			// selection maps to the victim quiz.
			var itemsSection = new TableSection(items.Select(g => new TableModelRow<HomeItemGroup> 
			{ 
				TypeIdentifier = g.HomeItemId == "2.1" ? TableRowType.HomeTableViewImageRow : TableRowType.HomeTableViewRow, 
				Model = g
			}));
			sections.Add(itemsSection);
			
			//Footer section 
			var termsTextRow = new TableModelRow<string> 
			{  
				Selectable = false, 
				TypeIdentifier = TableRowType.HomeTermsRow, 
				Model = DojTermsText
			};		
			var footerSection = new TableSection(new ITableRow[] { termsTextRow });
			sections.Add(footerSection);
			
			if (loadingId == currentLoadingId) 
			{
				//Successfully loading without dirty data
				TableSource.Sections = sections;
			}
			else 
			{
				//Data loaded latter than another task. Ignore it.
				sections.Clear();
			}
		}
			
		/// <summary>
		/// The avatar header opens score info. Other rows are matched by their HomeItemGroup id,
		/// and both matches open as the root. A row without that model, or with another id, falls
		/// through the switch and does nothing.
		/// </summary>
		protected override void HandleItemSelectedCommand (ITableRow tableRow)
		{
			if (tableRow is ActionHomeAvatarRow<QuizResults>)
			{
				HandleShowScoreInfoCommand();
				return;
			}
			
			var item = tableRow as ITableModelRow<HomeItemGroup>;
			var id = item?.Model?.HomeItemId;
			var presentationArgs = new PresentationArgs(PresentationContext.Root);
			
			switch (id)
			{
				//Step 1.   Taking Quizz
				case "1.1":
					ShowViewModel<QuizzesViewModel>(null, presentationArgs.ToBundle());
					break;
					
				//Step 2.   "Are you a victim?"
				case "2.1":
					ShowViewModel<VictimQuizViewModel>(null, presentationArgs.ToBundle());
					break;	
			}
		}			
	}
}
