using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace RENSARIX.Common.Models
{
	/// <summary>
	/// A quiz as the app keeps it: cached as JSON in the quiz lists, passed to QuizViewModel, and
	/// carrying the user's progress (CurrentStep and the three answer counters).
	/// </summary>
	public class Quiz
	{
		public string QuizzId { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		/// <summary>Unix epoch milliseconds for server quizzes (the built-in intro quiz stores ticks).</summary>
		public double CreatedDate { get; set; }

		/// <summary>Unix epoch milliseconds for server quizzes; compared as long with QuizQuestionsSet.UpdatedDate.</summary>
		public double UpdatedDate { get; set; }

		/// <summary>Local time from which the quiz is listed as available.</summary>
		public DateTime AvailableDate { get; set; }

		public List<QuizzQuestion> Questions { get; set; }

		/// <summary>0-based index into Questions of the question being answered.</summary>
		public int CurrentStep { get; set; }

		public int GoodAnswersCount { get; set; }

		public int OKAnswersCount { get; set; }

		public int BadAnswersCount { get; set; }

		public bool IsComplete { get; set; }

		/// <summary>Number of questions loaded (0 while Questions is not loaded).</summary>
		[JsonIgnore]
		public int StepsCount
		{
			get { return Questions?.Count ?? 0; }
		}

		/// <summary>The question at CurrentStep, or null when it is out of range or not loaded.</summary>
		[JsonIgnore]
		public QuizzQuestion CurrentQuestion
		{
			get
			{
				if (Questions == null || CurrentStep < 0 || CurrentStep >= Questions.Count)
				{
					return null;
				}

				return Questions[CurrentStep];
			}
		}

		/// <summary>True when the current question is the last one (or there is none left).</summary>
		[JsonIgnore]
		public bool IsLastStep
		{
			get { return CurrentStep >= StepsCount - 1; }
		}
	}

	public class QuizzQuestion
	{
		public string Id { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		public List<QuizAnswer> Answers { get; set; } = new List<QuizAnswer>();
	}

	public class QuizAnswer
	{
		public string Title { get; set; }

		public AnswerType AnswerType { get; set; }

		public string Explanation { get; set; }
	}

	/// <summary>
	/// How an answer counts. QuizViewModel scores OK as good, Redeem as OK (the user may still
	/// confirm it with Yes to make it good) and Skip as bad. The Android converters use older
	/// names for the same three kinds and colour them green, orange and red, so each older name
	/// is the same value as the kind with that colour.
	/// </summary>
	public enum AnswerType
	{
		OK = 0,
		Redeem = 1,
		Skip = 2,

		YesOrNo = OK,
		MultipleChoice = Redeem,
		TrueOrFalse = Skip
	}

	public class AnswerButton
	{
		public string ButtonText { get; set; }
	}

	/// <summary>Questions of one quiz, cached under the quiz id.</summary>
	public class QuizQuestionsSet
	{
		public long UpdatedDate { get; set; }

		public List<QuizzQuestion> Questions { get; set; }
	}

	public enum SelectedQuizzes
	{
		Available = 0,
		Started = 1,
		Complete = 2,

		Completed = Complete
	}

	/// <summary>The three quiz lists shown on the quizzes screen, with counts and progress.</summary>
	public class QuizzesInfo
	{
		public List<Quiz> AvailableGroup { get; set; }

		public List<Quiz> StartedGroup { get; set; }

		public List<Quiz> CompleteGroup { get; set; }

		public SelectedQuizzes SelectedQuizzes { get; set; }

		public int AvailableCount
		{
			get { return AvailableGroup?.Count ?? 0; }
		}

		public int StartedCount
		{
			get { return StartedGroup?.Count ?? 0; }
		}

		public int CompleteCount
		{
			get { return CompleteGroup?.Count ?? 0; }
		}

		/// <summary>Share of all quizzes that are complete, from 0 to 1 (0 when there are none).</summary>
		public float Progress
		{
			get
			{
				var total = AvailableCount + StartedCount + CompleteCount;
				if (total == 0)
				{
					return 0f;
				}

				return (float)CompleteCount / total;
			}
		}
	}

	/// <summary>
	/// Score bands. Core names them by range, the Android views by level; both names of a band
	/// are the same value.
	/// </summary>
	public enum ScoreType
	{
		NoScore = 0,
		Score0_20 = 1,
		Score20_40 = 2,
		Score40_60 = 3,
		Score60_80 = 4,
		Score80_100 = 5,

		Low = Score0_20,
		Elevated = Score20_40,
		Moderate = Score40_60,
		Fair = Score60_80,
		Best = Score80_100
	}

	public class ScoreInfo
	{
		public string ScoreId { get; set; }

		public ScoreType ScoreType { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }
	}

	/// <summary>Converts the server's quiz DTO into the app's Quiz.</summary>
	public class ModelAdapter
	{
		public Quiz ConvertQuiz(New.Quiz quiz)
		{
			if (quiz == null)
			{
				throw new ArgumentNullException(nameof(quiz));
			}

			return new Quiz
			{
				QuizzId = quiz.Id,
				Title = quiz.Title,
				Description = quiz.Description,
				CreatedDate = quiz.CreatedDate,
				UpdatedDate = quiz.UpdatedDate,
				AvailableDate = GetAvailableDate(quiz.CreatedDate),
				Questions = quiz.Questions?.ToList()
			};
		}

		/// <summary>
		/// A quiz fresh from the server is available at once: from its creation time, but never
		/// later than now, so a server clock ahead of the device does not hide it.
		/// QuizzesRepository.SetAvailableDateToQuizzes moves the date forward where it must.
		/// </summary>
		static DateTime GetAvailableDate(long createdDate)
		{
			var now = DateTime.Now;
			var created = Number_DateTime.ToDateTime(createdDate);

			return created < now ? created : now;
		}
	}
}
