/// <summary>
/// Mutable pair of integer bounds; nothing here keeps Low at or below High.
/// </summary>
internal struct IntRange
{
    public int Low;
    public int High;
}
