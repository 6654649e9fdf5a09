namespace Pelnoro.Utils.Animation
{
    /// <summary>
    /// A point of doubles: a value that an animation moves, or a point of an easing curve.
    /// </summary>
    public struct PointD
    {
        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }
}
