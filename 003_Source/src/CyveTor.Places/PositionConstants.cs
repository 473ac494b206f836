namespace CyveTor.Places
{
    public static class PositionConstants
    {
        /// <summary>
        /// Half the side of the square that stands for a place given by a single point.
        /// </summary>
        public const double RadiusInMeters = 50;
    }
}
