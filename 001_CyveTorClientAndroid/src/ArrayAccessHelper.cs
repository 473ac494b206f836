/// <summary>
/// Returns an array element, or default(T) when the index is negative or beyond a resource-based
/// limit.
/// </summary>
internal static class ArrayAccessHelper
{
    public static T GetOrDefault<T>(T[] array, int index)
    {
        var lastIndex = array.Length - ResourceArrays.GetInt(4);
        if (index > lastIndex || index < 0)
            return default(T);
        return array[index];
    }
}
