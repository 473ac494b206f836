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
