using System.Linq;

internal static class ArrayHelper
{
    /// <summary>
    /// The items of both arrays, each once, in order.
    /// </summary>
    public static T[] Union<T>(T[] first, T[] second)
    {
        return (first ?? new T[0]).Union(second ?? new T[0]).ToArray();
    }
}
