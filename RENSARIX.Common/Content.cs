using System.Collections.Generic;

namespace RENSARIX.Common.Models
{
	/// <summary>A card on the home screen (homeItemGroups.json).</summary>
	public class HomeItemGroup
	{
		public string HomeItemId { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }
	}

	/// <summary>A link on the resources screen (resources.json).</summary>
	public class ResourceLink
	{
		public string Title { get; set; }

		public string Subtitle { get; set; }

		public string LinkUrl { get; set; }
	}

	/// <summary>An entry point into the question flow (questionGroups.json).</summary>
	public class QuestionGroup
	{
		public string QuestionId { get; set; }

		public string Title { get; set; }

		public string Subtitle { get; set; }
	}

	/// <summary>A question of the question flow (questions.json).</summary>
	public class Question
	{
		public string Id { get; set; }

		public string Title { get; set; }

		public string Description { get; set; }

		public bool HasLiveChat { get; set; }

		public List<Answer> Answers { get; set; } = new List<Answer>();
	}

	/// <summary>An answer of a Question, leading to the next questions if it has any.</summary>
	public class Answer
	{
		public string Title { get; set; }

		public string Subtitle { get; set; }

		public string NextQuestionId { get; set; }

		public List<string> NextQuestionIds { get; set; }
	}

	/// <summary>
	/// Kind of a contact link. Core calls the live chat link LiveChatLink, the Android icon
	/// converter LiveChat; both are the same value.
	/// </summary>
	public enum ContactType
	{
		Generic = 0,
		Phone = 1,
		Website = 2,
		Facebook = 3,
		Twitter = 4,
		LiveChatLink = 5,
		RENSARIX = 6,

		LiveChat = LiveChatLink
	}

	/// <summary>A contact (contacts.json and the contact list files).</summary>
	public class ContactLink
	{
		public string Title { get; set; }

		public string Subtitle { get; set; }

		/// <summary>Phone number for Phone contacts, otherwise a URL.</summary>
		public string LinkUrl { get; set; }

		public ContactType ContactType { get; set; }

		/// <summary>Name of a contact list file whose links this entry stands for.</summary>
		public string ContactsListId { get; set; }
	}

	public class ContactLinks
	{
		public string Title { get; set; }

		public List<ContactLink> Links { get; set; } = new List<ContactLink>();
	}
}
