using System;
using System.Threading;
using System.Threading.Tasks;

namespace CyveTor.Client.Android.Timelines.Common
{
    public interface IActivityEntityRepository<T> where T : IActivityEntity
    {
        /// <summary>
        /// Takes DateTime while entities expose DateTimeOffset; callers fix the range's offset
        /// meaning.
        /// </summary>
        Task<T[]> GetActivitiesAsync(DateTime fromDate, DateTime toDate, CancellationToken cancellationToken);
    }
}
