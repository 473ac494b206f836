/*
 * Serves POI icon bytes from a lazily built in-memory LRU cache, keyed by the file-name part of
 * the icon URL, and downloads and stores icons that are not yet cached. On first use,
 * GetCacheAsync fills the cache once, under an async lock, from every image held in the icon cache
 * database. On a miss, LoadIconUsingHttpClientAsync downloads the bytes, writes them to the
 * database and adds them to the same cache. It relies on GetCacheAsync having already run, which
 * LoadIconAsync guarantees by calling it first.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Oblatix.CyveTor.Shared;
using Oblatix.CyveTor.Shared.AsyncHelpers;
using Oblatix.CyveTor.Shared.Helpers;

namespace CyveTor.Client.Common.Providers.Poi
{
    public class PoiIconCacheService
    {
        private readonly PoiIconCacheDatabase _iconCacheDatabase;
        private readonly IconHttpClientFactory _iconHttpClientFactory;
        private readonly AsyncLock _cacheLock = new AsyncLock();
        /// <summary>
        /// Null until the first GetCacheAsync call builds it.
        /// </summary>
        private LruCache<string, byte[]> _lruCache;

        public PoiIconCacheService(
            PoiIconCacheDatabase iconCacheDatabase,
            IconHttpClientFactory iconHttpClientFactory)
        {
            _iconCacheDatabase = iconCacheDatabase;
            _iconHttpClientFactory = iconHttpClientFactory;
        }

        public async Task<byte[]> LoadIconAsync(
            string fileUrl,
            CancellationToken cancellationToken)
        {
            // Only the file name is the key, so "icons/a.png" and "other/a.png" share the cache
            // entry "a.png".
            var fileName = Path.GetFileName(fileUrl);
            var contents = (await GetCacheAsync(cancellationToken).ConfigureAwait(false)).GetValueOrDefault(fileName);
            if (contents != null)
                return contents;

            contents = await LoadIconUsingHttpClientAsync(fileName, fileUrl, cancellationToken).ConfigureAwait(false);
            return contents;
        }

        /// <summary>
        /// The lock makes concurrent first callers wait, so the database is read only once; later
        /// calls return the existing cache.
        /// </summary>
        private async Task<LruCache<string, byte[]>> GetCacheAsync(
            CancellationToken cancellationToken)
        {
            using (await _cacheLock.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                if (_lruCache != null)
                    return _lruCache;

                var cachedImages = await _iconCacheDatabase.LoadImagesAsync(cancellationToken).ConfigureAwait(false);
                _lruCache = new LruCache<string, byte[]>();
                cachedImages.Each(tuple => _lruCache.Add(tuple.Item1, tuple.Item2));
                return _lruCache;
            }
        }

        private async Task<byte[]> LoadIconUsingHttpClientAsync(
            string fileName,
            string fileUrl,
            CancellationToken cancellationToken)
        {
            byte[] result;
            using (var webClient = _iconHttpClientFactory.CreateDownloader())
            {
                result = await webClient.DownloadBytesAsync(fileUrl, cancellationToken).ConfigureAwait(false);
            }

            // A null download is neither stored nor cached, so the next request for that icon
            // tries the download again.
            if (result == null)
                return null;

            await _iconCacheDatabase.CacheImageAsync(fileName, result).ConfigureAwait(false);
            // Safe to dereference here only because LoadIconAsync always builds the cache before
            // calling this method.
            _lruCache.Add(fileName, result);
            return result;
        }
    }
}
