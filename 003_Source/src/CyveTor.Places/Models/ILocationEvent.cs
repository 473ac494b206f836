/*
 * Requires implementers to expose a DateTime named UtcTimestamp.
 */
namespace CyveTor.Places.Models
{
    using System;

	public interface ILocationEvent {
		DateTime UtcTimestamp { get; }
	}
}
