using System;
using System.IO;
using Android.App;
using Android.Content;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Eltalia.MvvmCross.Plugins.ResourceLoader;
using System.Threading.Tasks;
using MvvmCross.Platform.Plugins;

namespace Eltalia.MvvmCross.Plugins.ResourceLoader.Droid
{
	public class ResourceLoader : IResourceLoader
	{
		/// <returns>Returns a task</returns>
		/// <param name="fileName">File name.</param>
		/// <param name="fileType">File type.</param>
		/// <typeparam name="TResult">The resource to be loaded and deserialized into this given class</typeparam>
		public async Task<TResult> LoadResource<TResult>(string fileName, string fileType)
		{				
			var resourceString = await LoadResource (fileName, fileType);

			//deserialize the resource into a given resulting object
			return Mvx.Resolve<IMvxJsonConverter>().DeserializeObject<TResult>(resourceString);
		}

		public async Task<string> LoadResource(string fileName, string fileType)
		{						
			var text = "";

			using (StreamReader sr = new StreamReader(Application.Context.Assets.Open (fileName + "." + fileType)))
			{
				text = sr.ReadToEnd ();
				sr.Close ();
			}		

			return text;
		}

		public string GetLocalCache()
		{
			return Path.Combine (Application.Context.FilesDir.AbsolutePath, "cache.db");
		}					
	}
}
