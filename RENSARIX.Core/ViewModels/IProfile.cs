/*
 * Contract for profile state: the avatar, share text, mapping a float score to a ScoreType, a
 * cached ScoreType, tutorial, out-of-date and first-launch flags, an optional first launch date,
 * and a next available date computed from a first date and the current date.
 */
using RENSARIX.Common;
using RENSARIX.Common.Models;
using System;

namespace RENSARIX.Core.ViewModels
{
	public interface IProfile
	{
		Avatar Avatar { get; set; }

		string ShareScoreInfoText { get; }

		ScoreType GetScoreType(float score);

		ScoreType CachedScoreType { get; }

		bool IsTutorialCompleted { get; set; }

		bool IsOutOfDate { get; set; }

		bool IsFirstLaunch { get; }

		DateTime? FirstLaunchDate { get; set; }

		DateTime GetNextAvailableDate(DateTime firstDate, DateTime nowDate);
	}
}
