/*
 * Starts the Mapbox SDK. The constructor takes the token provider from the global service locator,
 * so the container must be built first. Configure then passes the provider's key to the SDK and
 * marks the SDK connected.
 */
using System;
using Android.Content;
using Com.Mapbox.Mapboxsdk;
using CyveTor.Shared.Android.ServiceLocator;

namespace CyveTor.Client.Android.Providers.Maps.MapboxMap
{
    public class MapboxApi
    {
        private readonly MapboxTokenProvider _accessKey;

        public MapboxApi()
        {
            _accessKey = ServiceLocator.Current.GetInstance<MapboxTokenProvider>();
        }
        
        public void Configure(Context context)
        {
            Mapbox.GetInstance(context, _accessKey.Key);
            Mapbox.SetConnected(Java.Lang.Boolean.True);
        }
    }
}
