/*
 * Declares async reads of grouped questions and of one question by its id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using RENSARIX.Common.Models;

namespace RENSARIX.Repository
{
	public interface IQuestionsRepository
	{
		Task<IEnumerable<QuestionGroup>> GetQuestionGroups ();

		Task<Question> GetQuestion (string questionId);
	}
}
