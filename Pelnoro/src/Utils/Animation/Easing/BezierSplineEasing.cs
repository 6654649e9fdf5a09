using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelnoro.Utils.Animation.Easing
{
    /// <summary>
    /// Maps the share of time gone (0 to 1) to the share of the way gone.
    /// </summary>
    public interface IEasing
    {
        double Ease(double time);
    }

    /// <summary>
    /// A quadratic Bezier curve from Start to End, pulled towards Control.
    /// </summary>
    public class QuadraticBezier
    {
        public QuadraticBezier(PointD start, PointD control, PointD end)
        {
            Start = start;
            Control = control;
            End = end;
        }

        public PointD Start { get; }

        public PointD Control { get; }

        public PointD End { get; }

        public PointD PointAt(double t)
        {
            var u = 1 - t;
            return new PointD(
                u * u * Start.X + 2 * u * t * Control.X + t * t * End.X,
                u * u * Start.Y + 2 * u * t * Control.Y + t * t * End.Y);
        }
    }

    /// <summary>
    /// Easing along a curve of joined quadratic Beziers, left to right: the time is spread over
    /// the curve's x range and the curve's y there, divided by height, is the share of the way.
    /// </summary>
    public class BezierSplineEasing : IEasing
    {
        const int Iterations = 30;

        readonly List<QuadraticBezier> _curves;
        readonly double _height;

        public BezierSplineEasing(List<QuadraticBezier> curves, double height)
        {
            _curves = curves;
            _height = height;
        }

        public double Ease(double time)
        {
            var startX = _curves.First().Start.X;
            var x = startX + (_curves.Last().End.X - startX) * Math.Min(1, Math.Max(0, time));
            var curve = _curves.FirstOrDefault(c => x <= c.End.X) ?? _curves.Last();

            // x grows along each curve, so the t giving x is found by halving.
            double low = 0, high = 1, t = 0;
            for (var i = 0; i < Iterations; i++)
            {
                t = (low + high) / 2;
                if (curve.PointAt(t).X < x)
                {
                    low = t;
                }
                else
                {
                    high = t;
                }
            }
            return curve.PointAt(t).Y / _height;
        }
    }
}
