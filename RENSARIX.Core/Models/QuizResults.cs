/*
 * Holds one quiz outcome: a score, an avatar image name and a score type.
 */
using System;
using RENSARIX.Common.Models;

namespace RENSARIX.Core.Models
{
	public class QuizResults
	{
		public float Score { get; set; }
		public String AvatarImageName { get; set; }
		public ScoreType ScoreType { get; set; }
	}
}
