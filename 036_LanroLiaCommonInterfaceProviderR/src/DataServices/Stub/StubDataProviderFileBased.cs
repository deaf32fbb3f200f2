using System;
using System.IO;
using LanroLia.Utils.Serialization;

namespace LanroLia.Common.InterfaceProvider.Rest.DataServices.Stub
{
    /// <summary>
    /// Keeps the stub data of each object route as a JSON file: "&lt;location&gt;/&lt;route&gt;.json", the location
    /// being the "StubData" folder of the application unless given.
    /// </summary>
    public class StubDataProviderFileBased : IStubDataProvider
    {
        private readonly string _location;

        public StubDataProviderFileBased(string customLocation)
        {
            _location = customLocation ?? Path.Combine(AppContext.BaseDirectory, "StubData");
        }

        public T LoadData<T>(string objectRoute)
        {
            var path = GetPath(objectRoute);
            return File.Exists(path) ? JsonSerializationHelper.FromJsonNew<T>(File.ReadAllText(path)) : default;
        }

        public void SaveData<T>(string objectRoute, T data)
        {
            var path = GetPath(objectRoute);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializationHelper.ToJsonNew(data));
        }

        private string GetPath(string objectRoute)
        {
            return Path.Combine(_location, objectRoute.Replace('\\', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar) + ".json");
        }
    }
}
