/*
 * Moves an init model between screens as JSON. ToBundle serializes the whole object under the key
 * "initObject" through the IMvxJsonConverter registered with Mvx, and FromBundle reads that key
 * back into the requested type.
 */
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;

namespace RENSARIX.Core.ViewModels
{
    public class BaseInitModel
    {
        public string ToJson()
        {
            return Mvx.Resolve<IMvxJsonConverter>().SerializeObject(this);
        }

        public static T FromJson<T>(string json)
        {
            return Mvx.Resolve<IMvxJsonConverter>().DeserializeObject<T>(json);
        }

        public IMvxBundle ToBundle()
        {
            var dictionary = new Dictionary<string, string>{{"initObject", ToJson()}};

            return new MvxBundle(dictionary);
        }

        public static T FromBundle<T>(IMvxBundle initObjectBundle)
        {
            // A null bundle yields the type's default instead of an exception.
            if (initObjectBundle == null)
                return default(T);

            return FromJson<T>(initObjectBundle.Data["initObject"]);
        }
    }
}
