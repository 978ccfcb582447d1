/*
 * Asynchronous contract for loading the list of quizzes and the questions of one quiz by its id.
 */
using RENSARIX.Common.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RENSARIX.Core
{
	public interface IQuizzService
	{
		Task<List<Quiz>> GetQuizzes();

		Task<List<QuizzQuestion>> GetQuestions(string quizId);
	}
}
