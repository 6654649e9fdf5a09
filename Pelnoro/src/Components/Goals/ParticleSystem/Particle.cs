/*
 * Holds one particle's position and velocity, plus path, color and bitmap data; Engine calls
 * Update once per 20 ms step.
 */
using System.Collections.Generic;
using Microcharts;
using SkiaSharp;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;

namespace Pelnoro.Components.Goals.ParticleSystem
{
  public class Particle
  {
    public Point2d Position;
    protected Point2d Velocity;
    public List<Point2d> Path;
    public Color Color;
    public SKBitmap Bitmap;

    public Particle(Point2d pos, Point2d velocity)
    {
      Position = pos;
      Velocity = velocity;
    }

    /// <summary>
    /// Adds gravity and wave to velocity, damps the sum by resistance, then moves position by the
    /// damped velocity.
    /// </summary>
    public void Update(Point2d gravity, float resistance, Point2d wave)
    {
      Velocity.Add(gravity);
      Velocity.Add(wave);
      Velocity.Multiply(resistance);
      Position.Add(Velocity);
    }

    public bool isGoingDown => Velocity.Y > 0;
  }
}
