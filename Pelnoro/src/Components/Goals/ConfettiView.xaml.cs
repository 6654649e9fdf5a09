/*
 * Animates a burst of confetti on a SkiaSharp canvas using a particle engine. Engine updates
 * trigger a repaint, and each paint draws every particle's bitmap at its position, first
 * rasterizing the bitmaps if the current particle set has none yet. Start rebuilds 200 particles
 * from a fixed seed before starting the engine, and an update that leaves no particles stops it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Pelnoro.Components.Goals
{
    public partial class ConfettiView : ContentView
    {
        protected ParticleSystem.Engine particleEngine;
        public bool Running
        {
            get
            {
                return particleEngine.Running;
            }
        }
        /// <summary>
        /// Side length, in canvas units, of each particle's bitmap and of the square its outline
        /// corners lie in.
        /// </summary>
        float particleSize = 12.0f;

		public ConfettiView ()
		{
			InitializeComponent();

            particleEngine = new ParticleSystem.Engine();
            particleEngine.UpdateComplete += EngineUpdated;

            mainCanvas.PaintSurface += OnCanvasViewPaintSurface;
            Reset();
            Start();
		}
        #region Particle Stuff 
        public void Reset()
        {
            var particles = new List<ParticleSystem.Particle>();
            var colors = new List<Color>{Color.FromHex("#E16D38"), Color.FromHex("#3CACAB"), Color.FromHex("#D8DC50"), Color.FromHex("#F6C245") };
            // The fixed seed 1 makes every Reset produce the same burst: identical velocities,
            // shapes and color order.
            var r = new System.Random(1);

            for (var i = 0; i < 200; i++)
            {
                ParticleSystem.Point2d point = new ParticleSystem.Point2d(200, 400);

                // Horizontal component lies in (-0.5, 0.5]; e.g. NextDouble 0.8 gives 0.5 - 0.8 =
                // -0.3.
                float x = (float)(0.5 + -1 * r.NextDouble()) * 1;
                float y;
                // Redraws until y is at most -0.1, so the raw direction always has an upward
                // (negative Y) part.
                do
                {
                    y = (float)(-1 + r.NextDouble());
                }
                while (y > -.1);
                ParticleSystem.Point2d direction;
                // Scales the unit direction to a random speed in [0, 6) and retries until it is at
                // least 1.2; only the speed changes between tries.
                do
                {
                    direction = new ParticleSystem.Point2d(x, y).Normalize();
                    direction.Multiply(6.0f * (float)r.NextDouble());
                }
                while (direction.Magnitude() < 1.2);
                direction.Y -= 1;
                var p = new ParticleSystem.Particle(point, direction);
                var points = GeneratePoints(r);

                // Colors cycle by index, so each of the four colors gets 50 of the 200 particles.
                p.Color = colors[i % colors.Count];
                p.Path = points;
                particles.Add(p);
            }
            particleEngine.Particles = particles;
        }

        private float getOffset(Random r)
        {
            float baseOffset = particleSize;


            // Random inset in [0, particleSize / 2), i.e. [0, 6) for the default size of 12.
            return (float)r.NextDouble() / 2 * baseOffset;
        }
        protected List<ParticleSystem.Point2d> GeneratePoints(Random r)
        {
            var points = new List<ParticleSystem.Point2d>();

            // Each corner is pulled inward from its corner of the particleSize square by a random
            // inset on both axes, in the order top-left, top-right, bottom-right, bottom-left.
            var xOffset = 0 + getOffset(r);
            var yOffset =  0 + getOffset(r);
            var p1 = new ParticleSystem.Point2d(xOffset, yOffset);
            xOffset = particleSize - getOffset(r);
            yOffset = 0 + getOffset(r);
            var p2 = new ParticleSystem.Point2d(xOffset, yOffset);
            xOffset = particleSize - getOffset(r);
            yOffset = particleSize - getOffset(r);
            var p3 = new ParticleSystem.Point2d(xOffset, yOffset);
            xOffset = 0 + getOffset(r);
            yOffset = particleSize - getOffset(r);
            var p4 = new ParticleSystem.Point2d(xOffset, yOffset);
            points.Add(p1);
            points.Add(p2);
            points.Add(p3);
            points.Add(p4);
            return points;
        }

        public void initBitmaps(float scale)
        {
            var basePaint = new SkiaSharp.SKPaint();
            basePaint.Style = SkiaSharp.SKPaintStyle.Fill;
            basePaint.Color = SkiaSharp.Views.Forms.Extensions.ToSKColor(Color.Teal);
            basePaint.StrokeWidth = 2;
            // Each particle's outline becomes a closed polygon that is filled into a
            // particleSize-square bitmap in the particle's own color.
            foreach (var particle in particleEngine.Particles)
            {
                using (var path = new SkiaSharp.SKPath())
                {
                    path.MoveTo(particle.Path[0].X, particle.Path[0].Y);
                    for (var i = 1; i < particle.Path.Count; i++)
                    {
                        path.LineTo(particle.Path[i].X, particle.Path[i].Y);
                    }
                    path.Close();
                    var bounds = path.Bounds;
                    particle.Bitmap = new SkiaSharp.SKBitmap((int)particleSize, (int)particleSize, false);
                    using (var canvas = new SkiaSharp.SKCanvas(particle.Bitmap))
                    {
                        canvas.Clear();
                        using(var paint = new SkiaSharp.SKPaint() { Style = SkiaSharp.SKPaintStyle.Fill, Color = SkiaSharp.Views.Forms.Extensions.ToSKColor(particle.Color), StrokeWidth = 20 })
                        {
                            canvas.DrawPath(path, paint);
                        }
                    }
                }
            }
        }

        public void Start()
        {
            // Regenerating first makes each Start replay the same burst from the beginning.
            Reset();
            particleEngine.Start();
        }
        public void Stop()
        {
            particleEngine.Stop();
        }

        protected void EngineUpdated(object sender, EventArgs e)
        {

            mainCanvas.InvalidateSurface();
            if (particleEngine.Particles.Count == 0)
            {
                Stop();
            }
        }

        protected void OnCanvasViewPaintSurface(Object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs args)
        {
            SkiaSharp.SKImageInfo info = args.Info;
            SkiaSharp.SKSurface surface = args.Surface;
            SkiaSharp.SKCanvas canvas = surface.Canvas;
            // Passes the engine the view height on every paint, so the cutoff follows layout
            // changes.
            particleEngine.Cutoff = (float)this.Height;

            // Maps view units to surface pixels; e.g. a 400-unit-wide view on a 1200-pixel surface
            // scales by 3, so particle positions stay in view units.
            canvas.Scale((float)(info.Width / this.Width));
            canvas.Clear();

            // Only the first particle is checked, so bitmaps are built once for each new particle
            // list.
            if (particleEngine.Particles != null && particleEngine.Particles.Count > 0 && particleEngine.Particles[0].Bitmap == null)
            {
                initBitmaps((float)(info.Width / this.Width));
            }
            foreach (var particle in particleEngine.Particles)
            {
                canvas.DrawBitmap(particle.Bitmap, new SkiaSharp.SKPoint(particle.Position.X, particle.Position.Y));
            }
        }
        #endregion
    }
}
