/*
 * Loads the license from storage and falls back to _windowsOldLicense when storage has none.
 * Saving or deleting goes through _licenseStorage and then refreshes License.Current from
 * GetLicense, so the static current license always reflects storage after either call. Protect
 * wraps or unwraps bytes with current-user ProtectedData keyed by _entropy.
 */
using System;
using System.Security.Cryptography;
using CyveTor.Client.Licensing;
using CyveTor.Client.Licensing.Cloud;

internal partial class LicenseService : ICloudLicenseService, CyveTor.Client.Android.Licensing.ILicenseService
{
    private License _windowsOldLicense;
    private byte[] _entropy;
    private DateTime _releaseDate;

    /// <summary>
    /// Returns null only when both storage and _windowsOldLicense are null.
    /// </summary>
    public License GetLicense()
    {
        License license = _licenseStorage.Load();
        if (license == null)
            license = _windowsOldLicense;
        return license;
    }

    public string SaveLicense(string licenseName, string licenseKey, string encryptedToken)
    {
        string result = _licenseStorage.Save(licenseKey, encryptedToken);
        // The refresh happens after the save, so a successful save is immediately visible through
        // License.Current. licenseName is not passed to storage.
        License.Current = GetLicense();
        return result;
    }

    public void DeleteLicense()
    {
        _licenseStorage.Delete();
        License.Current = GetLicense();
    }

    public DateTime GetReleaseDate() => DateTime.MinValue;

    /// <summary>
    /// The same _entropy value must be used to unprotect as was used to protect, or
    /// ProtectedData.Unprotect throws a CryptographicException.
    /// </summary>
    private byte[] Protect(byte[] data, bool protect)
    {
        return protect
            ? ProtectedData.Protect(data, _entropy, DataProtectionScope.CurrentUser)
            : ProtectedData.Unprotect(data, _entropy, DataProtectionScope.CurrentUser);
    }
}
