/*
 * Fetches quizzes and quiz questions through the authenticated GET helper of BaseService. It
 * returns null when any step throws, so callers must check for null rather than for an empty list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RENSARIX.Common.Models;
using RENSARIX.Common.Models.New;
using ModelQuiz = RENSARIX.Common.Models.New.Quiz;

namespace RENSARIX.Core
{
	public class QuizzService : BaseService, IQuizzService
	{
		public async Task<List<RENSARIX.Common.Models.Quiz>> GetQuizzes()
		{
			try
			{
                // Each fetched quiz is converted by ModelAdapter into the Common.Models.Quiz type,
                // keeping the server's order.
                List<ModelQuiz> js = await AuthenticatedGet<List<ModelQuiz>>("/quiz/get");
				var quizzes = new List<RENSARIX.Common.Models.Quiz>();
				var adapter = new ModelAdapter();
				foreach (var oldQuiz in js)
				{
					var q = adapter.ConvertQuiz(oldQuiz);
					quizzes.Add(q);
				}

				return quizzes;
			}
			catch
			{
				return null;
			}
		}

        public async Task<List<QuizzQuestion>> GetQuestions(string quizId)
		{
			// The quiz id is sent as the only key/value parameter, named "quizId".
			var parameters = new List<KeyValuePair<string, string>>()
			{
				new KeyValuePair<string, string>("quizId", quizId),
			};
			try
			{
                return await AuthenticatedGet<List<QuizzQuestion>>("/getquizzes", parameters);
			}
			catch
			{
				return null;
			}
		}
	}
}
