/*
 * Checks the location timeline before invalidation, on top of the generic invalidator. The
 * override runs the base class's pre-invalidation step and then checks that Google Play services
 * is usable on the device. If it is not, an exception is thrown, which stops the invalidation. A
 * user-resolvable failure gets a message with the result code and its error string; any other
 * failure gets a fixed message.
 */
using System;
using Android.Gms.Common;
using Android.Locations;
using Oblatix.CyveTor.Shared.AppSettings;
using CyveTor.Client.Common.Providers.TimelineSource.Generic;
using Shared.Storage.Timelines;
using System.Threading.Tasks;
using System.Threading;
using Oblatix.CyveTor.Shared.DeviceInformation;

namespace CyveTor.Client.Android.Providers.TimelineSource.Locations
{
    public class QueryableLocationTimelineInvalidator : AbstractGenericTimelineInvalidator
    {
        public QueryableLocationTimelineInvalidator(GlobalAppSettings appSettings, ITimelineService timelineService, IRemoteTimelineConfigurator remoteTimelineConfigurator, IDeviceInfoReader deviceInfoReader)
            : base(appSettings, timelineService, remoteTimelineConfigurator, deviceInfoReader)
        {

        }

        protected override async Task BeforeInvalidateAsync(CancellationToken cancellationToken)
        {
            // The base step runs before the availability check, so its work happens even when the
            // check then throws.
            await base.BeforeInvalidateAsync(cancellationToken);
            this.ThrowIfNotSupported();
        }

        private void ThrowIfNotSupported()
        {
            // Uses the application context, so no activity is needed.
            int checkResultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(global::Android.App.Application.Context.ApplicationContext);

            if (checkResultCode != ConnectionResult.Success)
            {
                // Both branches throw; this only picks the message text.
                if (GoogleApiAvailability.Instance.IsUserResolvableError(checkResultCode))
                {
                    throw new Exception($"Google play service is not installed [ErrorCode: {checkResultCode}, ErrorString: {GoogleApiAvailability.Instance.GetErrorString(checkResultCode)}]");
                }
                else
                {
                    throw new Exception("Google play service is not installed. Please make sure that Google play service is available.");
                }
            }
        }

    }


}
