/*
 * Drives the settings screen as a sectioned table with two layouts. The profile layout holds the
 * avatar, push notifications with the current region, and case-log export. The region picker lists
 * geographic topics. IsInEditStateMode picks the layout each time LoadTableData rebuilds
 * TableSource; it is set from the init bundle or by tapping a title row. Choosing a region saves
 * it in the notification settings and subscribes the push service to its topic, then either closes
 * the screen or returns to the profile layout. An avatar refresh message also rebuilds the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RENSARIX.Common;
using RENSARIX.Common.Models;
using RENSARIX.Core.Presenters;
using RENSARIX.Core.RestService;
using RENSARIX.Repository;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.File;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Eltalia.MvvmCross.Plugins.Alerts;
using Eltalia.MvvmCross.Plugins.Localization;
using Eltalia.MvvmCross.Plugins.Presentation;
using Eltalia.MvvmCross.Plugins.Share;
using Eltalia.MvvmCross.Tables;

namespace RENSARIX.Core.ViewModels
{
	public class SettingsViewModel : BaseTableViewModel
	{
		#region Fields

		/// <summary>
		/// Injected through the constructor; HandleStateSelected resolves its own repository
		/// through Mvx instead.
		/// </summary>
		readonly ISettingsRepository SettingsRepository;

		/// <summary>
		/// Token for the AvatarRefreshMessage subscription; disposing it ends that subscription.
		/// </summary>
		MvxSubscriptionToken NotificationsUpdateAvatar;
		/// <summary>
		/// True shows the region picker and false the profile layout. It is read by LoadTableData
		/// and HandleItemSelectedCommand.
		/// </summary>
		bool IsInEditStateMode;
		NotificationGeoTopic[] GeoTopics;
		SettingsInitModel InitModel;
		/// <summary>
		/// Id of the latest LoadProfileTable run, used to drop results from older runs.
		/// </summary>
		Guid currentLoadingId;

		#endregion

		#region Commands

		MvxCommand _closeSettingsCommand;
		public MvxCommand CloseSettingsCommand
		{
			get { return _closeSettingsCommand ?? (_closeSettingsCommand = new MvxCommand(HandleCloseSettingsCommand)); }
		}

		MvxCommand<ActionSettingsRow<NotificationSettings>> _recieveNotificationChangedCommand;
		/// <summary>
		/// Given to the notification switch row as its enabled-changed command, so it runs every
		/// time that row's Receive is set.
		/// </summary>
		public MvxCommand<ActionSettingsRow<NotificationSettings>> RecieveNotificationChangedCommand
		{
			get { return _recieveNotificationChangedCommand ?? (_recieveNotificationChangedCommand = new MvxCommand<ActionSettingsRow<NotificationSettings>>(HandleRecieveNotificationChangedCommand)); }
		}

		MvxCommand<ActionSettingsRow<IProfile>> _editAvatarCommand;
		/// <summary>
		/// Given to the avatar row as its edit-changed command; the row calls it from its own
		/// EditAvatarCommand.
		/// </summary>
		public MvxCommand<ActionSettingsRow<IProfile>> EditAvatarCommand
		{
			get { return _editAvatarCommand ?? (_editAvatarCommand = new MvxCommand<ActionSettingsRow<IProfile>>(HandleEditAvatarCommand)); }
		}

		#endregion

		#region Constructors and Start

		public SettingsViewModel(ISettingsRepository settingsRepository)
		{
			SettingsRepository = settingsRepository;
		}

		public override void Start()
		{
			base.Start ();
			// SubscribeToMessages disposes any earlier token first, so a repeated Start leaves a
			// single subscription.
			SubscribeToMessages ();
		}

		protected override void InitFromBundle (IMvxBundle parameters)
		{
			base.InitFromBundle (parameters);

			if (parameters != null)
			{
				// ShowStateEdit opens the screen straight into the region picker. CloseOnSelect
				// from the same model is read later in HandleStateSelected.
				InitModel = BaseInitModel.FromBundle<SettingsInitModel>(parameters);
				if (InitModel != null)
				{
					this.IsInEditStateMode = InitModel.ShowStateEdit;
				}
			}
		}

		#endregion

		#region Subscribe/Unsubscribe

		private void SubscribeToMessages()
		{
			UnsubscribeFromMessages ();

			var messenger = Mvx.Resolve<IMvxMessenger>();
			// Delivery on the main thread lets OnAvatarUpdate rebuild the table directly.
			this.NotificationsUpdateAvatar = messenger.SubscribeOnMainThread<AvatarRefreshMessage> (OnAvatarUpdate);
		}

		private void UnsubscribeFromMessages()
		{
			if (this.NotificationsUpdateAvatar != null) {
				this.NotificationsUpdateAvatar.Dispose ();
			}
			this.NotificationsUpdateAvatar = null;
		}

		#endregion

		#region Views
		protected override async void LoadTableData()
		{
			// Each rebuild starts from an empty table because both loaders only append sections.
			this.TableSource.Clear ();

			if (this.IsInEditStateMode)
			{
				LoadStatesTable ();
			}
			else 
			{
				LoadProfileTable ();
			}

		}

		private async void LoadProfileTable()
		{
			// A new id here makes any earlier profile load that is still awaiting notification
			// settings stop when it resumes.
			var loadingId = currentLoadingId = Guid.NewGuid();
			// Avatar row
			var avatarRow = new ActionSettingsRow<IProfile>(null, this.EditAvatarCommand) { TypeIdentifier = TableRowType.AvatarRow, Model = this.Profile };

			// The avatar row has no enabled-changed command, and its tap goes to
			// EditAvatarCommand. It is added before the await.
			var avatarSection = new TableSection(new ITableRow[] { avatarRow });
			this.TableSource.Add (avatarSection);

			// Notification row
			var notificationSettings = await this.SettingsRepository.GetNotificationSettings();
			// Example: load A starts with id A and awaits. An avatar message starts load B, which
			// clears the table, adds its avatar row and stores id B. When A's await returns it
			// sees B and stops, so the notification and export sections are added only once.
			if (loadingId != currentLoadingId) return;
			// Receive is set in the initializer, so creating this row runs
			// RecieveNotificationChangedCommand once. That handler saves the same Enabled value
			// back.
			var notificationRow = new ActionSettingsRow<NotificationSettings>(this.RecieveNotificationChangedCommand, null) { TypeIdentifier = TableRowType.SwitchRow, Selectable = false, Receive = notificationSettings.Enabled, Model = notificationSettings };

			// With no saved region the title falls back to "None Selected". This title row is the
			// one whose tap opens the region picker.
			var stateSubtitle = notificationSettings.GeoStateTitle ?? "None Selected";
			var stateRow = new TableModelRow<string>() { TypeIdentifier = TableRowType.TitleRow, Selectable = true, Model = "Current State: " + stateSubtitle };

			var notificationSection = new TableSection(new ITableRow[] { notificationRow, stateRow });
			this.TableSource.Add (notificationSection);

			// Export
			var exportRow = new TableModelRow<ExportButton>() { TypeIdentifier = TableRowType.ExportButtonRow, Model = new ExportButton() { Title = Localization.GetString(StringKey.ExportCaseLogButton) } };
			// The export row is recognized by its TypeIdentifier in HandleItemSelectedCommand,
			// which starts the case-log export.
			var exportSection = new TableSection(new ITableRow[] { exportRow });
			this.TableSource.Add (exportSection);
		}

		private void InitGeoTopics()
		{
			// Each topic pairs a display title with the lowercase, space-free key used for the
			// push subscription. The array is built once, on the first use of the region picker.
			this.GeoTopics = new NotificationGeoTopic[]
			{
				new NotificationGeoTopic("Alabama", "alabama"),
				new NotificationGeoTopic("Alaska", "alaska"),
				new NotificationGeoTopic("Arizona", "arizona"),
				new NotificationGeoTopic("Arkansas", "arkansas"),
				new NotificationGeoTopic("California", "california"),
				new NotificationGeoTopic("Colorado", "colorado"),
				new NotificationGeoTopic("Connecticut", "connecticut"),
				new NotificationGeoTopic("Delaware", "delaware"),
				new NotificationGeoTopic("Florida", "florida"),
				new NotificationGeoTopic("Georgia", "georgia"),
				new NotificationGeoTopic("Hawaii", "hawaii"),
				new NotificationGeoTopic("Idaho", "idaho"),
				new NotificationGeoTopic("Illinois", "illinois"),
				new NotificationGeoTopic("Indiana", "indiana"),
				new NotificationGeoTopic("Iowa", "iowa"),
				new NotificationGeoTopic("Kansas", "kansas"),
				new NotificationGeoTopic("Kentucky", "kentucky"),
				new NotificationGeoTopic("Louisiana", "louisiana"),
				new NotificationGeoTopic("Maine", "maine"),
				new NotificationGeoTopic("Maryland", "maryland"),
				new NotificationGeoTopic("Massachusetts", "massachusetts"),
				new NotificationGeoTopic("Michigan", "michigan"),
				new NotificationGeoTopic("Minnesota", "minnesota"),
				new NotificationGeoTopic("Mississippi", "mississippi"),
				new NotificationGeoTopic("Missouri", "missouri"),
				new NotificationGeoTopic("Montana", "montana"),
				new NotificationGeoTopic("Nebraska", "nebraska"),
				new NotificationGeoTopic("Nevada", "nevada"),
				new NotificationGeoTopic("New Hampshire", "newhampshire"),
				new NotificationGeoTopic("New Jersey", "newjersey"),
				new NotificationGeoTopic("New Mexico", "newmexico"),
				new NotificationGeoTopic("New York", "newyork"),
				new NotificationGeoTopic("North Carolina", "northcarolina"),
				new NotificationGeoTopic("North Dakota", "northdakota"),
				new NotificationGeoTopic("Ohio", "ohio"),
				new NotificationGeoTopic("Oklahoma", "oklahoma"),
				new NotificationGeoTopic("Oregon", "oregon"),
				new NotificationGeoTopic("Pennsylvania", "pennsylvania"),
				new NotificationGeoTopic("Rhode Island", "rhodeisland"),
				new NotificationGeoTopic("South Carolina", "southcarolina"),
				new NotificationGeoTopic("South Dakota", "southdakota"),
				new NotificationGeoTopic("Tennessee", "tennessee"),
				new NotificationGeoTopic("Texas", "texas"),
				new NotificationGeoTopic("Utah", "utah"),
				new NotificationGeoTopic("Vermont", "vermont"),
				new NotificationGeoTopic("Virginia", "virginia"),
				new NotificationGeoTopic("Washington", "washington"),
				new NotificationGeoTopic("West Virginia", "westvirginia"),
				new NotificationGeoTopic("Wisconsin", "wisconsin"),
				new NotificationGeoTopic("Wyoming", "wyoming"),
				new NotificationGeoTopic("District of Columbia", "districtofcolumbia"),
				new NotificationGeoTopic("Puerto Rico", "puertorico"),
				new NotificationGeoTopic("Guam", "guam"),
				new NotificationGeoTopic("American Samoa", "americansamoa"),
				new NotificationGeoTopic("U.S. Virgin Islands", "virginislands"),
				new NotificationGeoTopic("Northern Mariana Islands", "northernmarianaislands")
			};
		}

		private void LoadStatesTable()
		{
			if (this.GeoTopics == null) {
				InitGeoTopics ();
			}

			// One title row per topic, in array order, so the picker lists topics in the order of
			// GeoTopics.
			var subscribedTopics = new ITableRow[this.GeoTopics.Length];
			var counter = 0;
			foreach (var topic in this.GeoTopics) {
				subscribedTopics [counter] = new TableModelRow<NotificationGeoTopic>() { TypeIdentifier = TableRowType.TitleRow, Selectable = true, Model = topic };
				counter++;
			}
			// The header is also a selectable title row. In the picker, a tap on it reaches the
			// model check in HandleItemSelectedCommand and is ignored there, because its model is
			// a string.
			var pushHeaderRow = new TableModelRow<string>() { Selectable = true, TypeIdentifier = TableRowType.TitleRow, Model = "Select your Region" };
			var pushHeaderSection = new TableSection (new ITableRow[] { pushHeaderRow });
			this.TableSource.Add (pushHeaderSection);

			var pushListSection = new TableSection (subscribedTopics);
			this.TableSource.Add (pushListSection);
		}

		protected override void HandleItemSelectedCommand (ITableRow tableRow)
		{
			// Button rows are dispatched by type alone, in either layout, before any title-row
			// logic.
			if (tableRow.TypeIdentifier == TableRowType.ExportButtonRow) {
				HandleExportCaseLogCommand ();
				return;
			} else if (tableRow.TypeIdentifier == TableRowType.ShareButtonRow) {
				HandleShareCommand ();
				return;
			}

			if (tableRow.TypeIdentifier == TableRowType.TitleRow) {
				// In the profile layout the only title row is the current-state row, so tapping it
				// switches to the region picker.
				if (!this.IsInEditStateMode) {
					// enter edit state mode
					IsInEditStateMode = true;
					LoadTableData ();
					return;
				} 

				// In the picker only rows that carry a NotificationGeoTopic count as a choice.
				if (!(tableRow is TableModelRow<NotificationGeoTopic>)) {
					return;
				}


				var geoTopic = (tableRow as TableModelRow<NotificationGeoTopic>).Model;
				HandleStateSelected (geoTopic);
			}
		}

		private async void HandleStateSelected(NotificationGeoTopic geoTopic)
		{
			var pushService = Mvx.Resolve<IPushNotificationService> ();
			var settingsRepo = Mvx.Resolve<ISettingsRepository> ();
			// The settings are loaded fresh, so the new region is applied to the stored copy and
			// its other fields are kept.
			var notificationSettings = await settingsRepo.GetNotificationSettings ();
			var oldTopic = notificationSettings.GeoTopic;
			var newTopic = geoTopic.TopicKey;

			notificationSettings.GeoStateTitle = geoTopic.Title;
			notificationSettings.GeoTopic = geoTopic.TopicKey;

			// The push service subscribes to the new topic key before the settings are saved.
			pushService.SubscribeToLocalPush (geoTopic.TopicKey);
			await settingsRepo.SaveNotificationSettings (notificationSettings);

			// With CloseOnSelect the screen closes right after a choice: through Close(this) on
			// Android and through CloseContext elsewhere. Without an init model or without that
			// flag it returns to the profile layout, which then shows the new region title.
			if (this.InitModel != null && this.InitModel.CloseOnSelect) {
				if (pushService.IsAndroid ()) {
					this.Close (this);
				}
				else {
					CloseContext ();
				}
				return;
			}

			IsInEditStateMode = false;
			LoadTableData ();
		}

		#endregion

		#region Navigation

		void HandleEditAvatarCommand(ActionSettingsRow<IProfile> actionRow)
		{
			// The avatar editor opens as a modal navigation context, with no parameter object.
			var presentationArgs = new PresentationArgs(PresentationContext.ModalNav);

			ShowViewModel<EditAvatarViewModel>(null, presentationArgs.ToBundle());
		}

		#endregion

		#region Data Manipulation

		async void HandleRecieveNotificationChangedCommand(ActionSettingsRow<NotificationSettings> actionRow)
		{
			// The switch state is written onto freshly loaded settings, so other fields, such as
			// the chosen region, are kept.
			var extSettings = await SettingsRepository.GetNotificationSettings ();
			extSettings.Enabled = actionRow.Receive;
			await SettingsRepository.SaveNotificationSettings(extSettings);
		}

		void HandleCloseSettingsCommand()
		{
			CloseContext();
		}

		private void HandleExportCaseLogCommand () {
			var logs = new List<UserCaseLogEntry> ();
			var fileStore = Mvx.Resolve<IMvxFileStore>();
			var shareTask = Mvx.Resolve<IMvxShareTask>();

			// load caselog
			if (fileStore.Exists("caselog")) {
				string caseLogText = null;
				fileStore.TryReadTextFile("caselog", out caseLogText);
				if (!String.IsNullOrEmpty (caseLogText)) {
					// The case log is stored as a JSON list of UserCaseLogEntry. Reversing it puts
					// the last stored entry first in the export.
					logs = JsonConvert.DeserializeObject<List<UserCaseLogEntry>> (caseLogText);
					logs.Reverse ();
				}
			}

			// logs is null when the file holds the JSON literal null. A missing or empty file
			// leaves the empty list. In each of these cases the no-cases dialog is shown instead
			// of sharing.
			if (logs == null || logs.Count == 0) {
				var alert = new AlertMessage (this, null) {
					Style = AlertViewStyle.Dialog,
					Title = Localization.GetString (StringKey.CaseLog_NoCasesTitle),
					Body = Localization.GetString (StringKey.CaseLog_NoCasesBody),
				};
				alert.AddButtons (new AlertButton (Localization.GetString (StringKey.OK), AlertButtonStyle.Cancel));
				this.ShowAlert (alert);
			
				// no export
				return;
			}

			// The entries are flattened into a single text and passed to the share task.
			var flattenLog = CaseLogUtils.FlattenCaseLogs (logs);
			shareTask.ShareShort (flattenLog);
		}

		private void HandleShareCommand ()
		{
			var shareText = this.Profile.ShareScoreInfoText;
			var shareTask = Mvx.Resolve<IMvxShareTask>();
			// Shares the profile's score text through the same share task used for the case-log
			// export.
			shareTask.ShareShort (shareText);
		}

		private void OnAvatarUpdate (AvatarRefreshMessage message)
		{
			// The whole table is rebuilt in the current layout, so the avatar row picks up the new
			// profile avatar.
			this.LoadTableData ();
		}

		#endregion
	}
}
