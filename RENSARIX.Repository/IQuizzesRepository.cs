/*
 * Declares quiz persistence and lifecycle: storing quizzes, their question sets and past ids,
 * marking start and completion, and querying quizzes by state along with their scores.
 */
using System;
using System.Threading.Tasks;
using RENSARIX.Common.Models;
using System.Collections.Generic;

namespace RENSARIX.Repository
{
	public interface IQuizzesRepository
	{
		Task StoreQuizzes(List<Quiz> quizzes);
		Task StoreQuiz(Quiz quiz);
		Task StorePastQuizzesIds (List<string> ids);

		void CompleteQuizz (Quiz quizz);
		void StartQuizz (Quiz quizz);

		Task StoreQuestions (QuizQuestionsSet questions, string quizId);

		void ResetCompletedQuiz (string quizId);

		Task<Quiz> GetQuizById (string quizId);

		/// <summary>
		/// byDate defaults to true, so callers that pass no argument get the date-based selection.
		/// </summary>
		Task<IEnumerable<Quiz>> GetAvailableQuizzes (bool byDate = true);

		Task<IEnumerable<Quiz>> GetStartedQuizzes ();

		Task<IEnumerable<Quiz>> GetCompleteQuizzes ();

		Task<List<string>> GetPastQuizzesIds ();

		Task<float> GetTotalScore ();

		Task<float> GetScoreForQuiz (string quizId);

		Task<QuizzesInfo> GetQuizzesInfo ();

		Task<QuizQuestionsSet> GetQuestions (string quizId);

		Task<Quiz> InitDefaultQuizQuestions ();

		Task<bool> IsAvailableQuestions (string quizId);

		/// <summary>
		/// Returns the quizzes after dates are assigned, starting from fromDate with firstDate as a
		/// second reference date.
		/// </summary>
		Task<List<Quiz>> SetAvailableDateToQuizzes (DateTime fromDate, DateTime firstDate);
	}
}
