using System.IO;
using Newtonsoft.Json;

namespace CyveTor.Client.Licensing
{
    /// <summary>
    /// Keeps the licence in a file in the app's data folder.
    /// </summary>
    public class LicenseStorage
    {
        private readonly string _filePath;

        public LicenseStorage(string filePath)
        {
            _filePath = filePath;
        }

        public License Load() => File.Exists(_filePath) ? JsonConvert.DeserializeObject<License>(File.ReadAllText(_filePath)) : null;

        /// <summary>Saves the licence; answers what was saved.</summary>
        public string Save(string licenseKey, string token)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));
            File.WriteAllText(_filePath, JsonConvert.SerializeObject(new License(licenseKey, token, null)));
            return licenseKey;
        }

        public void Delete() => File.Delete(_filePath);
    }
}
