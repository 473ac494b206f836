using CyveTor.Client.Licensing;

namespace CyveTor.Client.Android.Licensing
{
    /// <summary>
    /// Both members take no arguments, so no license is chosen by the caller.
    /// </summary>
    public interface ILicenseService
    {
        License GetLicense();

        void DeleteLicense();
    }
}
