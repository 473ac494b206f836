/*
 * Keeps icon images as files in one cache directory. CacheImageAsync writes one file per image
 * under the given name, and LoadImagesAsync reads every file back as name and bytes pairs.
 * LoadImagesAsync creates the directory when it is missing, so writes only succeed once it exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AppSettings;
using Oblatix.CyveTor.Shared.Logging;

namespace CyveTor.Client.Common.Providers.Poi
{
    public class PoiIconCacheDatabase
    {
        private readonly string dir;

        public PoiIconCacheDatabase(IGlobalAppSettingsSnapshot snapshot)
        {
            var cacheDir = snapshot.Get<string>(AppSettingsNames.IconCacheDir);
            if (cacheDir == null)
            {
                cacheDir = Path.Combine(snapshot.TempDir(), "icons");
            }
            // "icons" is appended even to the fallback, so a temp dir of /tmp gives
            // /tmp/icons/icons, while a configured "cache" gives the absolute form of cache/icons.
            dir = Path.Combine(Paths.GetAbsolutePath(cacheDir), "icons");
        }

        public async Task<bool> CacheImageAsync(string fileName, byte[] image)
        {
            try
            {
                // File.Create overwrites a file of the same name; a missing directory throws here,
                // which ends as a logged false.
                using (FileStream stream = File.Create(Path.Combine(dir, fileName)))
                {
                    await stream.WriteAsync(image, 0, image.Length).ConfigureAwait(false);
                }
                return true;
            }
            catch (Exception e)
            {
                ApplicationLog.WriteError(e);
                return false;
            }
        }

        public async Task<Tuple<string, byte[]>[]> LoadImagesAsync(CancellationToken cancellationToken)
        {
            var imagesData = new List<Tuple<string, byte[]>>();
            var iconCacheDir = new DirectoryInfo(dir);
            if (!iconCacheDir.Exists)
            {
                iconCacheDir.Create();
            }
            foreach (var filePath in Directory.EnumerateFiles(dir))
            {
                try
                {
                    var file = new FileInfo(filePath);
                    var data = new byte[file.Length];
                    using (FileStream stream = file.OpenRead())
                    {
                        await stream.ReadAsync(data, 0, (int)file.Length, cancellationToken).ConfigureAwait(false);
                    }
                    // Only the bare file name is kept, the same form CacheImageAsync takes as its
                    // name.
                    imagesData.Add(new Tuple<string, byte[]>(file.Name, data));
                }
                catch (Exception exception)
                {
                    // A file that fails is logged and left out, and the remaining files still
                    // load.
                    ApplicationLog.WriteError(exception);
                }
            }
            return imagesData.ToArray();
        }
    }
}
