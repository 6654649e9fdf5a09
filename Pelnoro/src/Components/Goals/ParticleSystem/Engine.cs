/*
 * Runs a fixed-step particle simulation driven by a platform timer that fires about every 10 ms.
 * Each tick turns the elapsed wall-clock time, plus any leftover from the last tick, into whole 20
 * ms steps. Each step moves every particle with gravity, air drag and, for falling particles, a
 * small sideways sine push. After the last step, particles below Cutoff or with a NaN Y are
 * dropped and UpdateComplete fires. Start sets lastTime and must come first; Stop ends the timer
 * on its next tick.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Pelnoro.Components.Goals.ParticleSystem
{
  public class Engine
  {
    public event EventHandler UpdateComplete;
    public List<Particle> Particles = new List<Particle>();
    /// <summary>
    /// Downward pull per step: 100 / 1500 ≈ 0.0667 on Y.
    /// </summary>
    public Point2d gravity = new Point2d(0.0f, 100.0f / (20*75.0f));

    private float air = 0.999f;
    private bool _running;
    private long lastTime;
    private long remainder;
    private double stepCount = 0;


    public bool Running => _running;

    public float Cutoff = 400;

    public void Start()
    {
      stepCount = 0;
      _running = true;
      lastTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
      Device.StartTimer(TimeSpan.FromMilliseconds(10), OnTimer);
    }

    public void Stop()
    {
      _running = false;
    }

    private bool OnTimer() {
      var startTime = lastTime;
      var stopTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
      Update();
      var updatestopTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();
      // Returning false makes Device.StartTimer stop repeating.
      return _running;
    }


    private EventArgs eventArgs = new EventArgs();
    public void Update()
    {
      var currenttime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

      long offset = currenttime  - lastTime;

      offset += remainder;

      // Less than one step has built up, so lastTime stays as it is and the time keeps adding up.
      if (offset < 20)
        return;

      // Example: offset 47 gives 2 steps, and 7 ms is carried into remainder.
      var steps = (int)(offset / 20.0);
      
      var removes = new List<Particle>();

      for (var i = 0; i < steps; i++)
      {
        foreach (var p in Particles)
        {
          // Counts once per particle per step, so the sine phase moves faster when there are more
          // particles.
          stepCount++;
          float wave = 0;
          if (p.isGoingDown)
          {
            wave = (float) Math.Sin(stepCount/2500) * .05f;
          }

          p.Update(gravity, air, new Point2d(wave, 0));
          // Checking only on the last step adds each particle to removes at most once.
          if (i == steps - 1) //we only want to remove once,
          {
            if (p.Position.Y > Cutoff || float.IsNaN(p.Position.Y)) //too far away
            {
              removes.Add(p);
            }
          }
        }

        offset -= 20;
      }

      foreach (var r in removes)
      {
        Particles.Remove(r);
      }

      remainder = offset;

      lastTime = DateTimeOffset.Now.ToUnixTimeMilliseconds();

      UpdateComplete?.Invoke(this, eventArgs);
    }
  }
}
