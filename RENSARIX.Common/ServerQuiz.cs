using System.Collections.Generic;

namespace RENSARIX.Common.Models.New
{
	/// <summary>
	/// A quiz as the server sends it (GET /quiz/get). ModelAdapter turns it into
	/// RENSARIX.Common.Models.Quiz.
	/// </summary>
	public class Quiz
	{
		public string Id { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		/// <summary>Unix epoch milliseconds.</summary>
		public long CreatedDate { get; set; }

		/// <summary>Unix epoch milliseconds.</summary>
		public long UpdatedDate { get; set; }

		public List<RENSARIX.Common.Models.QuizzQuestion> Questions { get; set; }
	}
}
