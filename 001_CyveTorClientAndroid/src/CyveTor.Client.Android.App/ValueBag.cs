/// <summary>
/// Mutable holder for three independent string values, each readable and settable.
/// </summary>
internal class ValueBag
{
    public string FirstValue { get; set; }
    public string SecondValue { get; set; }
    public string ThirdValue { get; set; }
}
