using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using Oblatix.CyveTor.Shared.AppSettings;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace CyveTor.Client.Synchronization
{
    public enum TimelineUpdateProtocol
    {
        ChangeLog,
        Legacy
    }

    public enum SettingsServerType
    {
        Classic
    }

    public enum ApproveServerTagsType
    {
        Always
    }

    /// <summary>
    /// Where a synchronized timeline's master lives: on the server, or on this device.
    /// </summary>
    public static class TimelineHome
    {
        public const string Server = "Server";
        public const string Device = "Device";
    }

    /// <summary>
    /// A timeline of the schema that is synchronized with the server.
    /// </summary>
    public class SettingsServerTimeline : IEquatable<SettingsServerTimeline>
    {
        public SettingsServerTimeline(string schemaName, string home)
        {
            SchemaName = schemaName;
            Home = home;
        }

        public string SchemaName { get; }

        public string Home { get; }

        public bool Includes(string schemaName, string timelineHome) => string.Equals(SchemaName, schemaName, StringComparison.OrdinalIgnoreCase) && string.Equals(Home, timelineHome, StringComparison.OrdinalIgnoreCase);

        public bool Equals(SettingsServerTimeline other) => other != null && Includes(other.SchemaName, other.Home);

        public override bool Equals(object obj) => Equals(obj as SettingsServerTimeline);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(SchemaName ?? string.Empty);
    }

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

    /// <summary>
    /// The server is kept in the settings under "server.*"; there is none without a "server.url".
    /// </summary>
    public static class SettingsServerExtensions
    {
        public static SettingsServer GetServer(this IGlobalAppSettingsSnapshot snapshot)
        {
            var url = snapshot.Get<string>("server.url");
            if (url == null)
            {
                return null;
            }

            return new SettingsServer(
                snapshot.Get<string>("server.name"),
                url,
                snapshot.Get<string>("server.tokenPath"),
                snapshot.Get<string>("server.username"),
                snapshot.Get<string>("server.accessToken"),
                snapshot.Get<string>("server.refreshToken"),
                snapshot.Get<string>("server.password"),
                snapshot.Get<string>("server.clientId"),
                snapshot.Get<string>("server.certificateFileName"),
                snapshot.Get<bool>("server.isSyncPaused"),
                snapshot.Get<SettingsServerType>("server.type"),
                snapshot.Get<ApproveServerTagsType>("server.approveServerTags"),
                snapshot.Get<SettingsServerTimeline[]>("server.timelines"),
                snapshot.Get<int?>("server.syncInterval"),
                snapshot.Get<bool>("server.allowUntrustedCertificates"));
        }

        public static void SetServer(this IGlobalAppSettingsUpdater updater, SettingsServer server)
        {
            updater.Update("server.name", server?.Name);
            updater.Update("server.url", server?.Url);
            updater.Update("server.tokenPath", server?.TokenPath);
            updater.Update("server.username", server?.Username);
            updater.Update("server.accessToken", server?.AccessToken);
            updater.Update("server.refreshToken", server?.RefreshToken);
            updater.Update("server.password", server?.Password);
            updater.Update("server.clientId", server?.ClientId);
            updater.Update("server.certificateFileName", server?.CertificateFileName);
            updater.Update("server.isSyncPaused", server?.IsSyncPaused);
            updater.Update("server.type", server?.ServerType);
            updater.Update("server.approveServerTags", server?.ApproveServerTags);
            updater.Update("server.timelines", server?.Timelines);
            updater.Update("server.syncInterval", server?.SyncInterval);
            updater.Update("server.allowUntrustedCertificates", server?.AllowUntrustedCertificates);
        }
    }

    /// <summary>
    /// Keeps credentials out of plain sight in the settings file.
    /// </summary>
    public static class StorageUsernameProtector
    {
        private const string Prefix = "protected:";

        public static string Protect(string value) => value == null ? null : Prefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(value));

        public static string Unprotect(string value) => value != null && value.StartsWith(Prefix, StringComparison.Ordinal) ? Encoding.UTF8.GetString(Convert.FromBase64String(value.Substring(Prefix.Length))) : value;
    }

    public static class LastMasterChangeSequenceHelper
    {
        /// <summary>The last sequence of the master's change log that synchronization has seen, if any.</summary>
        public static long? GetLastMasterChangeSequence(Timeline timeline) => timeline.LastMasterChangeSequence;
    }
}
