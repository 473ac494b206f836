namespace CyveTor.Core.Extensions
{
	public enum MovingInHorizontal
	{
		Unknown,
		True,
		False
	}
}
