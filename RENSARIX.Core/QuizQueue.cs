using System.Collections.Generic;
using System.Linq;
using RENSARIX.Common;
using RENSARIX.Common.Models;

namespace RENSARIX.Core
{
	/// <summary>
	/// Thread-safe queue of newly available quizzes (from pushes and reminders) that the next
	/// resumed screen announces, plus the flag that asks it to open the quiz list.
	/// </summary>
	public class QuizQueue : IQuizQueue
	{
		readonly object _lock = new object();
		readonly List<Quiz> _quizzes = new List<Quiz>();
		bool _showQuizzes;

		public bool ShowQuizzes
		{
			get
			{
				lock (_lock)
				{
					return _showQuizzes;
				}
			}
			set
			{
				lock (_lock)
				{
					_showQuizzes = value;
				}
			}
		}

		public bool HasQuizzes
		{
			get
			{
				lock (_lock)
				{
					return _quizzes.Count > 0;
				}
			}
		}

		/// <summary>
		/// Adds the quizzes in order. Null entries are skipped, and so is a quiz whose id is
		/// already queued, so the same quiz is announced once.
		/// </summary>
		public void Enqueue(List<Quiz> quizzes)
		{
			if (quizzes == null)
			{
				return;
			}

			lock (_lock)
			{
				foreach (var quiz in quizzes)
				{
					if (quiz == null)
					{
						continue;
					}
					if (quiz.QuizzId != null && _quizzes.Any(q => q.QuizzId == quiz.QuizzId))
					{
						continue;
					}

					_quizzes.Add(quiz);
				}
			}
		}

		public List<Quiz> DequeueAll()
		{
			lock (_lock)
			{
				var all = new List<Quiz>(_quizzes);
				_quizzes.Clear();
				return all;
			}
		}
	}
}
