/// <summary>
/// Holds two mutable integer fields, Left and Right, as a value type.
/// </summary>
internal struct IntPair
{
	public int Left;
	public int Right;
}
