using Oblatix.CyveTor.Shared.SystemInformation;

namespace CyveTor.Client.ErrorCodeHandling
{
    /// <summary>
    /// Which help to ask for: an error code, for this client and licence.
    /// </summary>
    public class ErrorCodeFilter
    {
        private ErrorCodeFilter(string errorCode, string clientName, string licenseType)
        {
            ErrorCode = errorCode;
            ClientName = clientName;
            LicenseType = licenseType;
        }

        public string ErrorCode { get; }
        public string ClientName { get; }
        public string LicenseType { get; }

        public static ErrorCodeFilter CreateFromErrorCodeAndClientInfo(ErrorCodeInfo errorCodeInfo, SystemInfo systemInfo, string licenseType)
        {
            return new ErrorCodeFilter(errorCodeInfo.ErrorCode, systemInfo.ApplicationName, licenseType);
        }
    }
}
