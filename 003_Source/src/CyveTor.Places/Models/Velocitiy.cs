/*
 * Holds a velocity value paired with a count of seconds.
 */
namespace CyveTor.Places.Models
{
    public class Velocitiy
    {
        public double Velocity { get; set; }
        public int Seconds { get; set; }
    }
}
