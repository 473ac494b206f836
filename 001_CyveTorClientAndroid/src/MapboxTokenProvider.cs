/*
 * Holds the Mapbox access key, set when the provider is constructed and read by MapboxApi.
 */
using CyveTor.Shared.Android.ServiceLocator;

class MapboxTokenProvider
{
    private string _key;

    public string Key => _key;
    
    public MapboxTokenProvider()
    {
        Init();
    }

    private void Init()
    {
        _key = "";
    }
}
