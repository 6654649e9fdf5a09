namespace Pelnoro.Utils.Animation.Interpolation
{
    /// <summary>
    /// Gives the point a share of the way along a path.
    /// </summary>
    public interface IInterpolator
    {
        PointD Interpolate(double progress);
    }

    /// <summary>
    /// The straight path from start to end.
    /// </summary>
    public class Linear : IInterpolator
    {
        readonly PointD _start;
        readonly PointD _end;

        public Linear(PointD start, PointD end)
        {
            _start = start;
            _end = end;
        }

        public PointD Interpolate(double progress)
        {
            return new PointD(
                _start.X + (_end.X - _start.X) * progress,
                _start.Y + (_end.Y - _start.Y) * progress);
        }
    }
}
