namespace CyveTor.Shared.Android.Configuration.Helpers
{
    /// <summary>
    /// A helper class for configurations.
    /// </summary>
    public class ConnectionValidator
    {
        /// <summary>
        /// Validates server setting info for given connection values.
        /// </summary>
        /// <param name="url">The url string (null or empty string means not set).</param>
        /// <param name="username">The username string (null or empty string means not set).</param>
        /// <param name="password">The password string (null or empty string means not set).</param>
        /// <param name="accessToken">The access token (null or empty string means not set).</param>
        /// <param name="refreshToken">The refresh token (null or empty string means not set).</param>
        /// <returns>True if the inputs are valid server settings, false otherwise.</returns>
        public static bool Validate(string url, string username, string password, string accessToken, string refreshToken)
        {
            // Requires a URL plus one auth style. OAuth means a username, a token and no password.
            // NTLM means a username, a password and no access token. Example: url, user and
            // password with empty tokens passes as NTLM. Adding an access token to those fails
            // both styles.
            return ValidateServerUrl(url) && (IsValidOauthConnection(username, password, accessToken, refreshToken) || IsValidNtlmConnection(username, password, accessToken));
        }

        /// <summary>
        /// Returns false if a given value is not a server url for desktop version.
        /// </summary>
        /// <param name="url">The url value to validate.</param>
        /// <returns>True if valid, false otherwise.</returns>
        public static bool ValidateServerUrl(string url)
        {
            return ValidateString(url);
        }

        /// <summary>
        /// Returns false if a given value is not a username string.
        /// </summary>
        /// <param name="username">The username string to validate.</param>
        /// <returns>True if valid, false otherwise.</returns>
        public static bool ValidateUsername(string username)
        {
            return ValidateString(username);
        }

        /// <summary>
        /// Returns false if a given value is not a password string.
        /// </summary>
        /// <param name="password">The password string to validate.</param>
        /// <returns>True if valid, false otherwise.</returns>
        public static bool ValidatePassword(string password)
        {
            return ValidateString(password);
        }

        /// <summary>
        /// Returns false if a given value is not an Oauth access token string.
        /// </summary>
        /// <param name="accessToken">The access token string to validate.</param>
        /// <returns>True if valid, false otherwise.</returns>
        public static bool ValidateAccessToken(string accessToken)
        {
            return ValidateString(accessToken);
        }

        /// <summary>
        /// Returns false if a given value is not an Oauth refresh token string.
        /// </summary>
        /// <param name="refreshToken">The refresh token string to validate.</param>
        /// <returns>True if valid, false otherwise.</returns>
        public static bool ValidateRefreshToken(string refreshToken)
        {
            return ValidateString(refreshToken);
        }

        private static bool ValidateString(string value)
        {
            // Rejects null, empty and whitespace-only values such as "  ".
            return !string.IsNullOrEmpty(value) && !string.IsNullOrWhiteSpace(value);
        }

        private static bool IsValidOauthConnection(string username, string password, string accessToken, string refreshToken)
        {
            // Either token is enough here. The password must be null or empty, so a password of "
            // " fails OAuth, and ValidatePassword rejects it for NTLM as well.
            return ValidateUsername(username) && (ValidateAccessToken(accessToken) || ValidateRefreshToken(refreshToken)) && string.IsNullOrEmpty(password);
        }

        private static bool IsValidNtlmConnection(string username, string password, string accessToken)
        {
            // The refresh token is not checked here, so NTLM also accepts one alongside a
            // password. The access token must be null or empty.
            return ValidateUsername(username) && ValidatePassword(password) && string.IsNullOrEmpty(accessToken);
        }
    }
}
