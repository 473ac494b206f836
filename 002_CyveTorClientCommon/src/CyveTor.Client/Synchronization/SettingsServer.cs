using System.Collections.Generic;
using System.Net;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Synchronization
{
    /// <summary>
    /// The server the app synchronizes with, and how.
    /// </summary>
    public class SettingsServer
    {
        public SettingsServer(string name, string url, string tokenPath, string username, string accessToken, string refreshToken, string password,
            string clientId, string certificateFileName, bool isSyncPaused, SettingsServerType serverType, ApproveServerTagsType approveServerTags,
            SettingsServerTimeline[] timelines, int? syncInterval, bool allowUntrustedCertificates)
        {
            Name = name;
            Url = url;
            TokenPath = tokenPath;
            Username = username;
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            Password = password;
            ClientId = clientId;
            CertificateFileName = certificateFileName;
            IsSyncPaused = isSyncPaused;
            ServerType = serverType;
            ApproveServerTags = approveServerTags;
            Timelines = timelines ?? new[] { new SettingsServerTimeline(ChangeLogSchemas.Tag.Type.Name, TimelineHome.Server) };
            SyncInterval = syncInterval;
            AllowUntrustedCertificates = allowUntrustedCertificates;
        }

        public string Name { get; }
        public string Url { get; }
        public string TokenPath { get; }
        public string Username { get; }

        /// <summary>The access token as stored: protected by StorageUsernameProtector when imported.</summary>
        public string AccessToken { get; }

        public string RefreshToken { get; }
        public string Password { get; }
        public string ClientId { get; }
        public string CertificateFileName { get; }
        public bool IsSyncPaused { get; }
        public SettingsServerType ServerType { get; }
        public ApproveServerTagsType ApproveServerTags { get; }

        /// <summary>The timelines synchronized with the server; the tag timeline unless set.</summary>
        public SettingsServerTimeline[] Timelines { get; }

        /// <summary>Seconds between background synchronizations.</summary>
        public int? SyncInterval { get; }

        public bool AllowUntrustedCertificates { get; }

        /// <summary>Windows (NTLM) credentials when a password is set.</summary>
        public ICredentials Credentials => string.IsNullOrEmpty(Password) ? null : new NetworkCredential(Username, Password);

        /// <summary>The OAuth access token as a bearer authorization.</summary>
        public IReadOnlyDictionary<string, string> DefaultRequestHeaders => string.IsNullOrEmpty(AccessToken)
            ? new Dictionary<string, string>()
            : new Dictionary<string, string> { { "Authorization", "Bearer " + StorageUsernameProtector.Unprotect(AccessToken) } };

        public SettingsServer SetTimelines(SettingsServerTimeline[] timelines)
        {
            return new SettingsServer(Name, Url, TokenPath, Username, AccessToken, RefreshToken, Password, ClientId, CertificateFileName, IsSyncPaused, ServerType, ApproveServerTags, timelines, SyncInterval, AllowUntrustedCertificates);
        }
    }
}
