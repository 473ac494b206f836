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
}
