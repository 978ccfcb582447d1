// A small stand-in for MvvmCross written for this project: the JSON service interface
// (implemented in MvvmCross.Plugins.Json over Newtonsoft.Json).

using System;

namespace MvvmCross.Platform.Platform
{
    public interface IMvxJsonConverter
    {
        string SerializeObject(object toSerialise);

        T DeserializeObject<T>(string inputText);

        object DeserializeObject(Type type, string inputText);
    }
}
