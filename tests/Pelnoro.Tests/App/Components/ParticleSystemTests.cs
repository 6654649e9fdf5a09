/*
 * Runs a single Engine.Update over four particles and checks which survive and how the kept ones
 * moved: gravity on both, sway only on the falling one, and removal of one crossing the cutoff and
 * one whose Y is NaN.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelnoro.Components.Goals.ParticleSystem;
using Pelnoro.Tests.Droid;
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
            var rising = new Particle(new Point2d(100, 200), new Point2d(0, -20));
            // At 399.5 with a downward speed of 1, the update is expected to carry it past the
            // cutoff of 400 and drop it.
            var past = new Particle(new Point2d(100, 399.5f), new Point2d(0, 1));
            var lost = new Particle(new Point2d(100, float.NaN), new Point2d(0, 1));
            var engine = new Engine { Cutoff = 400, Particles = new List<Particle> { falling, rising, past, lost } };
            var updates = 0;
            engine.UpdateComplete += (sender, args) => updates++;

            // The clock starts and the timer is stopped at its first tick; one update then takes
            // the 20 ms steps that have gone by.
            engine.Start();
            engine.Stop();
            await Task.Delay(30);
            await MainLoop.Run(() => engine.Update());

            Assert.True(updates > 0);
            Assert.Equal(new[] { falling, rising }, engine.Particles);
            // Y above 1 means more than its own speed moved it, so gravity added to it; the rising
            // one keeps X at 100, so it is not swayed.
            Assert.True(falling.Position.Y > 1 && falling.Position.X > 100);
            Assert.True(rising.Position.Y < 200 - 19 && rising.Position.X == 100);
        }
    }
}
