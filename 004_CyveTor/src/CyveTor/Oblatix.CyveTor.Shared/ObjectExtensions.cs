namespace Oblatix.CyveTor.Shared
{
    public static class ObjectExtensions
    {
        public static T ConvertTo<T>(this object value) => (T)value;
    }
}
