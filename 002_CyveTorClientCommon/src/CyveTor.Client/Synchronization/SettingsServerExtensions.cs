using Oblatix.CyveTor.Shared.AppSettings;

namespace CyveTor.Client.Synchronization
{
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
}
