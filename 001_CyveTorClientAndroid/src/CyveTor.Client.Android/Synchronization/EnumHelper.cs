using System;
using System.Collections.Generic;
using Oblatix.CyveTor.Shared;

namespace CyveTor.Client.Android.Synchronization
{
	/// <summary>
	/// Provides extension methods for working with enums that are decorated with the FlagsAttribute.
	/// </summary>
	public static class EnumHelper
	{
		/// <summary>
		/// Iterates through all the flags that are set on the specified enum.
		/// </summary>
		/// <typeparam name="T">The type of enum.</typeparam>
		/// <param name="input">The input value.</param>
		/// <returns>All the set flags on the input.</returns>
		public static IEnumerable<T> GetFlags<T>( this T input )
		{
			// return all of the values for the specified enum when the given value has the respective flag set.
			foreach ( object value in Enum.GetValues(input.GetType()) )
			{
				if ( Convert.ToInt64(value) == 0 || !input.ConvertTo<Enum>().HasFlag((Enum) value) )
					continue;
				yield return value.ConvertTo<T>();
			}
		}

		/// <summary>
		/// Adds a flag to the given enum and returns the new value.
		/// </summary>
		/// <typeparam name="T">The type of enum.</typeparam>
		/// <param name="type">The enum to expand.</param>
		/// <param name="value">The flag to add to the enum.</param>
		/// <returns>The input enum with the flag set.</returns>
		public static T Add<T>( this Enum type, T value )
		{
			try
			{
				return (T) (object) ( (int) (object) type | (int) (object) value );
			}
			catch ( Exception ex )
			{
				throw new ArgumentException("Could not append value from enumerated type '"
				                            + typeof(T).Name + "'.", ex);
			}
		}

		/// <summary>
		/// Removes a flag from a given enum and returns the a new mask.
		/// </summary>
		/// <typeparam name="T">The type of enum.</typeparam>
		/// <param name="type">The input enum value.</param>
		/// <param name="value">The flag to remove from the enum.</param>
		/// <returns>A mask with the requested flag removed.</returns>
		public static T Remove<T>( this Enum type, T value )
		{
			try
			{
				return (T) (object) ( (int) (object) type & ~(int) (object) value );
			}
			catch ( Exception ex )
			{
				throw new ArgumentException("Could not remove value from enumerated type '"
				                            + typeof(T).Name + "'.", ex);
			}
		}
	}
}
