namespace CyveTor.Core.Extensions
{
	public class Duo<T1, T2> : Couple<T1, T2>
	{
		public Duo(T1 first, T2 second) : base(first, second)
		{
		}
	}
}
