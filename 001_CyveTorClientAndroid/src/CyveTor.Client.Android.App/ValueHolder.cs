/// <summary>
/// Mutable holder for a single string value that can be read or replaced.
/// </summary>
internal class ValueHolder
{
    public string Value { get; set; }
}
