using System;

namespace Pelnoro.Components.Goals.ParticleSystem
{
  /// <summary>
  /// A 2D vector of the particle system (position, velocity or force) that Add and Multiply
  /// change in place.
  /// </summary>
  public class Point2d
  {
    public float X;
    public float Y;

    public Point2d(float x, float y)
    {
      X = x;
      Y = y;
    }

    public void Add(Point2d other)
    {
      X += other.X;
      Y += other.Y;
    }

    public void Multiply(float factor)
    {
      X *= factor;
      Y *= factor;
    }

    public float Magnitude()
    {
      return (float)Math.Sqrt(X * X + Y * Y);
    }

    /// <summary>
    /// A new vector of length 1 in the same direction.
    /// </summary>
    public Point2d Normalize()
    {
      var magnitude = Magnitude();
      return new Point2d(X / magnitude, Y / magnitude);
    }
  }
}
