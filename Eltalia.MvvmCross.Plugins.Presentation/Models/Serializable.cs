/*
 * Converts presentation argument objects to JSON and to an MvxBundle, storing the JSON under the
 * single key "json". Reading back goes FromBundle, then FromDictionary, then FromJson: each step
 * takes out the bundle data, that key or the parsed object. Each step returns null when its input
 * or the key is missing.
 */
using Newtonsoft.Json;
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;

namespace Eltalia.MvvmCross.Plugins.Presentation.Models {
	public interface ISerializable {
		IMvxBundle ToBundle();
		string ToJson();
	}

	public abstract class Serializable : ISerializable {
		public Serializable() { }

		public IMvxBundle ToBundle() {
			var bundle = default(IMvxBundle);

			var json = ToJson();
			if (json != null) {
				bundle = new MvxBundle(new Dictionary<string, string> { ["json"] = json });
			}

			return bundle;
		}

		public string ToJson()
		{
			// Json.NET serializes the runtime type, so properties declared on subclasses are
			// included.
			return JsonConvert.SerializeObject(this);
		}

		public static T FromJson<T>(string json) where T : PresentationArgs, new() {
			return JsonConvert.DeserializeObject<T>(json);
		}

		public static T FromBundle<T>(IMvxBundle bundle) where T : PresentationArgs, new() {
			var presentationArgs = default(T);

			if (bundle != null && bundle.Data != null) {
				presentationArgs = FromDictionary<T>(bundle.Data);
			}

			return presentationArgs;
		}

		public static T FromDictionary<T>(IDictionary<string, string> dictionary) where T : PresentationArgs, new() {
			var presentationArgs = default(T);

			// A missing key gives null rather than a new empty instance, even though T allows
			// new().
			if (dictionary != null && dictionary.ContainsKey("json")) {
				presentationArgs = FromJson<T>(dictionary["json"]);
			}

			return presentationArgs;
		}
	}
}
