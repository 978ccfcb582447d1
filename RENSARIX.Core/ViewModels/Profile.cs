/*
 * Keeps the user's profile state, reading each value once from the profile and avatar repositories
 * and writing every change straight back. Setting Avatar also publishes AvatarRefreshMessage,
 * which HomeViewModel answers by rebuilding its table. GetScoreType maps a total score to a band,
 * and GetNextAvailableDate steps in whole months from the first launch date for the out-of-date
 * schedule.
 */
namespace RENSARIX.Core.ViewModels
{
	using System;
	using System.Reactive;
	using MvvmCross.Core.ViewModels;
	using MvvmCross.Platform;
	using MvvmCross.Plugins.Messenger;
	using Eltalia.MvvmCross.Plugins.Localization;
	using RENSARIX.Common;
	using RENSARIX.Common.Models;
	using RENSARIX.Common.LocalNotifications;
	using RENSARIX.Repository;
	using RENSARIX.Core.Presenters;

	
	public class Profile : MvxViewModel, IProfile
	{
		readonly IAvatarRepository AvatarRepository;
		readonly IProfileRepository ProfileRepository;		
		Avatar avatar;
		bool? isTutorialComplete;
		bool? isOutOfDate;
		DateTime? firstLaunchDate;
		
		public Avatar Avatar 
		{ 
			get
			{
				return avatar ?? (avatar = AvatarRepository.GetAvatar());
			}
			set
			{
				avatar = value;
				AvatarRepository.StoreAvatar(value);
				Mvx.Resolve<IMvxMessenger>().Publish(new AvatarRefreshMessage(value));
			}
		}
		
		public ScoreInfo UserScoreInfo
		{
			get
			{
				// Every read returns a new object with the same fixed title, text and Score60_80
				// band, whatever the actual score.
				return new ScoreInfo { 
					Title = "Fair", 
					Description = "Good Job! You are doing a great job, but there are a few more steps you can take to further protect yourself from identity theft.", 
					ScoreId = "4", 
					ScoreType = ScoreType.Score60_80 };
			}
		}

		public string ShareScoreInfoText
		{
			get 
			{
				var info = UserScoreInfo;
				return "My Identity Score:\n" + info.Title + "\n" + info.Description;		
			}          
		}

		public ScoreType CachedScoreType { get; private set; }

		/// <summary>
		/// The band is chosen on the score times 100, truncated to an int. For example, 0.35 gives
		/// 35 and Score20_40, and 0.5 gives 50 and Score40_60. Negative values also land in
		/// Score0_20, and anything above 80, including scores over 1, lands in Score80_100. The
		/// result is stored in CachedScoreType on every call.
		/// </summary>
		public ScoreType GetScoreType(float score)
		{
			if (!IsTutorialCompleted)
			{
				CachedScoreType = ScoreType.NoScore;
				return CachedScoreType;
			}

			var scoreInt = (int)(score * 100);
			//00-20 
			switch (scoreInt) {
				
				case var scoreIntTemp when (scoreIntTemp <= 20):
					CachedScoreType = ScoreType.Score0_20;
					break;
				
				//20-40
				case var scoreIntTemp when (scoreIntTemp > 20 && scoreIntTemp <= 40):
					CachedScoreType = ScoreType.Score20_40;
					break;
				
				//40-60
				case var scoreIntTemp when (scoreIntTemp > 40 && scoreIntTemp <= 60):
					CachedScoreType = ScoreType.Score40_60;
					break;
				
				//60-80
				case var scoreIntTemp when (scoreIntTemp > 60 && scoreIntTemp <= 80):
					CachedScoreType = ScoreType.Score60_80;
					break;
				
				//80-100
				default:
					CachedScoreType = ScoreType.Score80_100;
					break;
			}
				
			return CachedScoreType;
		}
		
		public bool IsTutorialCompleted 
		{ 
			get
			{
				// The repository is asked only on the first read, and after that the cached value
				// or the setter's value is used; IsOutOfDate works the same way.
				if (!isTutorialComplete.HasValue)
				{
					isTutorialComplete = ProfileRepository.GetIsTutorialCompleted();
				}
				return isTutorialComplete.Value;
			}
			set
			{
				isTutorialComplete = value;
				ProfileRepository.SetIsTutorialCompleted(value);
			}
		}
			
		public bool IsOutOfDate
		{ 
			get
			{
				if (!isOutOfDate.HasValue)
				{
					isOutOfDate = ProfileRepository.IsOutOfDate();
				}
				return isOutOfDate.Value;
			}
			set
			{
				isOutOfDate = value;
				ProfileRepository.SetIsOutOfDate(value);			
			}

		}
				
		public bool IsFirstLaunch
		{
			get
			{
				return !FirstLaunchDate.HasValue;
			}
		}
		
		public DateTime? FirstLaunchDate 
		{ 
			get
			{
				// Only a non-null result is cached, so while the repository has no date, every
				// read asks it again and IsFirstLaunch stays true.
				if (!firstLaunchDate.HasValue)
				{
					firstLaunchDate = ProfileRepository.FirstLaunchDate();
				}
				return firstLaunchDate;
			}
			set
			{
				firstLaunchDate = value;
				// Only non-null dates may be assigned, because value.Value is read to store the
				// date.
				ProfileRepository.SetFirstLaunchDate(value.Value);
			}	
		}
		
		public Profile(IAvatarRepository avatarRepository,
		               IProfileRepository profileRepository)
		{
			AvatarRepository = avatarRepository;
			ProfileRepository = profileRepository;
		}
		
		#region Push Notifications		
		
		/// <summary>
		/// Each try adds whole months to firstDate itself rather than to the previous result, so a
		/// start on the 31st is not pulled earlier for good by one short month. With nowDate two
		/// months and five days after firstDate, +1 and +2 months are still earlier, so firstDate
		/// plus 3 months is returned. A firstDate not before nowDate comes back unchanged.
		/// </summary>
		public DateTime GetNextAvailableDate(DateTime firstDate, DateTime nowDate)
		{
			var date = firstDate;
			var months = 0;
			while (date < nowDate) { 
				date = firstDate.AddMonths(++months);
			} 
			return date;
		}
		
		#endregion
		
		
	}
}
