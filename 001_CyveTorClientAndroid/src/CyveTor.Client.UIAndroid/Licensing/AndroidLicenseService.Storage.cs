using System.IO;
using Oblatix.CyveTor.Shared.AppSettings;
using CyveTor.Client.Licensing;

internal partial class LicenseService
{
    private readonly LicenseStorage _licenseStorage;

    public LicenseService(GlobalAppSettings appSettings)
    {
        _licenseStorage = new LicenseStorage(Path.Combine(appSettings.GetSnapshot().DataDir(), "License.json"));
        License.Current = GetLicense();
    }
}
