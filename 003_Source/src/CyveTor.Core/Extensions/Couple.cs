namespace CyveTor.Core.Extensions
{
	public class Couple<T1, T2>
	{
		public T1 First { get; }
		public T2 Second { get; }

		public Couple(T1 first, T2 second)
		{
			First = first;
			Second = second;
		}
	}
}
