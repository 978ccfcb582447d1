/*
 * Titles the introductory quiz; any other quiz passes through unchanged.
 */
using System;
using RENSARIX.Common.Models;

namespace RENSARIX.Repository.Quizzes
{
    public class DataValidation
    {
        public DataValidation()
        {
        }

        public Quiz ValidateIntroQuiz(Quiz quiz)
        {
            // Changes the passed instance itself; QuizzId must not be null.
            if (!quiz.QuizzId.Equals(QuizzesRepository.InitQuizKey))
            {
                return quiz;
            }
            quiz.Title = "Identity Theft Quiz";
            return quiz;
        }
    }
}
