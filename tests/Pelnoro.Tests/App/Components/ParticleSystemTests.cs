using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelnoro.Components.Goals.ParticleSystem;
using Xunit;

namespace Pelnoro.Tests.App.Components
{
    [Collection("LdClient")]
    public class ParticleSystemTests
    {
        [Fact]
        public async Task ConfettiStepPullsParticlesDownSwaysTheFallingOnesAndDropsThoseBelowTheCutoff()
        {
            await FormsApp.Start();
            var falling = new Particle(new Point2d(100, 0), new Point2d(0, 1));
            var rising = new Particle(new Point2d(100, 200), new Point2d(0, -5));
            var past = new Particle(new Point2d(100, 399.5f), new Point2d(0, 1));
            var lost = new Particle(new Point2d(100, float.NaN), new Point2d(0, 1));
            var engine = new Engine { Cutoff = 400, Particles = new List<Particle> { falling, rising, past, lost } };
            var stepped = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            engine.UpdateComplete += (sender, args) =>
            {
                engine.Stop();
                stepped.TrySetResult(true);
            };

            engine.Start();
            await stepped.Task.WaitAsync(TimeSpan.FromSeconds(5));

            Assert.False(engine.Running);
            Assert.Equal(new[] { falling, rising }, engine.Particles);
            Assert.True(falling.Position.Y > 1 && falling.Position.X > 100);
            Assert.True(rising.Position.Y < 200 - 4 && rising.Position.X == 100);
        }
    }
}
