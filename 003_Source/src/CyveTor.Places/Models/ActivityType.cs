namespace CyveTor.Places.Models
{
	using DebugLogging;

	/// <summary>
	/// Values are set explicitly; Unknown is 0, so a default-initialized field or variable reads as
	/// Unknown.
	/// </summary>
	public enum ActivityType
	{
		/// <summary>
		/// The unknown.
		/// </summary>
		Unknown = 0x0,
		/// <summary>
		/// The in vehicle.
		/// </summary>
		InVehicle = 0x1,
		/// <summary>
		/// The on bicycle.
		/// </summary>
		OnBicycle = 0x2,
		/// <summary>
		/// The walking.
		/// </summary>
		Walking = 0x3,
		/// <summary>
		/// The running.
		/// </summary>
		Running = 0x4,
		/// <summary>
		/// The still.
		/// </summary>
		Still = 0x5,
		/// <summary>
		/// The tilting.
		/// </summary>
		Tilting = 0x6
	}
}
