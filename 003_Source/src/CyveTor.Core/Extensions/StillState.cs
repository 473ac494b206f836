namespace CyveTor.Core.Extensions
{
	public enum StillState
	{
		Unknown,
		True,
		False
	}
}
