using System;
using System.IO;
using Newtonsoft.Json;

namespace CyveTor.Client.Licensing
{
    /// <summary>
    /// The licence the user entered: its key and the token the licence cloud gave for it.
    /// </summary>
    public class License
    {
        public License(string licenseKey, string token, string licenseType)
        {
            LicenseKey = licenseKey;
            Token = token;
            LicenseType = licenseType;
        }

        /// <summary>The licence of the running app, or null.</summary>
        public static License Current { get; set; }

        public string LicenseKey { get; }

        public string Token { get; }

        /// <summary>The kind of licence the token is for, as the licence cloud told; null when it did not.</summary>
        public string LicenseType { get; }
    }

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

namespace CyveTor.Client.Licensing.Cloud
{
    /// <summary>
    /// The licence the app has from the licence cloud.
    /// </summary>
    public interface ICloudLicenseService
    {
        string SaveLicense(string licenseName, string licenseKey, string encryptedToken);

        void DeleteLicense();
    }
}
