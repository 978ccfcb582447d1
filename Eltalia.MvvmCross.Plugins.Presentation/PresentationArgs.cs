/*
 * Argument object sent with presentation requests: a target context or identifier, animation (on
 * by default), tab and back-stack flags, and free-form user data. Because it derives from
 * Serializable, it travels in a bundle as JSON. The extension methods rebuild it from a bundle or
 * a string dictionary.
 */
using Eltalia.MvvmCross.Plugins.Presentation.Models;
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;

namespace Eltalia.MvvmCross.Plugins.Presentation {
	public class PresentationArgs : Serializable {
		public PresentationArgs() : this(null) { }
		public PresentationArgs(string context) : this(context, null) { }

		public bool Animated { get; set; } = true;

		public PresentationArgs(string context, string identifier) {
			Context = context;
			Identifier = identifier;
		}

		public static PresentationArgs FromContext(string context) {
			return new PresentationArgs(context);
		}

		public static PresentationArgs FromIdentifier(string identifier) {
			return new PresentationArgs(null, identifier);
		}

		public string Context { get; set; }

		public string Identifier { get; set; }

		public bool CreateNewTab { get; set; }

		public bool ClearBackStack { get; set; }

		/// <summary>
		/// Values are typed as object, so after a JSON round trip they may come back as Json.NET
		/// types instead of their original types.
		/// </summary>
		public Dictionary<string, object> UserInfo { get; set; }
	}


	public static class Extensions {
		public static PresentationArgs ToPresentationArgs(this IMvxBundle bundle) { return Serializable.FromBundle<PresentationArgs>(bundle); }
		public static PresentationArgs ToPresentationArgs(this IDictionary<string, string> dict) { return Serializable.FromDictionary<PresentationArgs>(dict); }
	}
}
