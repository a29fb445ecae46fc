using System.Collections.Generic;
using AnimatorExport;
using ElvoLia.Interactors.Commands;
using ElvoLia.NimbleModifications;
using ElvoLia.ParticleSystems;
using ElvoLia.Tickets;
using Execution;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

namespace ElvoLia.Tests
{
    [Collection("Unity editor")]
    public class ParticleSystemTests
    {
        static ParticleSystemTests()
        {
            TestEditor.Start("particles");
        }

        private static ParticleSystem NewSystem()
        {
            return new GameObject("fx").AddComponent<ParticleSystem>();
        }

        private static ParticleSystemModification Parse(string text)
        {
            var (modification, _) = ParticleLLMParser.Parse(text);
            // Stored the way an action keeps it, so the JSON keys of every module take part.
            var settings = JsonEncryption.GetJsonSettings();
            return JsonConvert.DeserializeObject<ParticleSystemModification>(JsonConvert.SerializeObject(modification, settings), settings);
        }

        [Fact]
        public void ParsedSettingsSurviveJsonAndApplyToTheModules()
        {
            var modification = Parse(string.Join("\n",
                "[Enabled] Main",
                "- Duration: 3;",
                "- Start Lifetime: 1.5, 2.5;",
                "- Max Particles: 250;",
                "[Enabled] Shape",
                "- Shape Type: Sphere;",
                "- Radius: 0.75;",
                "[Enabled] Velocity Over Lifetime",
                "- X: Curve | keys=[(0, 0), (1, 2)];",
                "- Y: 3;",
                "[Enabled] Noise",
                "- Strength: 0.6;",
                "- Octaves: 3;",
                "[Enabled] Color Over Lifetime",
                "- Color: Gradient | keys=[(0, rgba(1, 0.5, 0, 1)), (1, rgba(1, 0, 0, 0))];",
                "[Enabled] Size Over Lifetime",
                "- Size: Curve | multiplier=2, keys=[(0, 0), (1, 1)];",
                "[Enabled] Collision",
                "- Type: World;",
                "- Bounce: 0.4;",
                "[Enabled] Trigger",
                "- Inside: Callback;",
                "- Radius Scale: 2;"));
            var ps = NewSystem();
            ps.Play();

            Assert.True(modification.Apply(ps, null));

            Assert.False(ps.isPlaying);
            Assert.Equal(3f, ps.main.duration);
            Assert.Equal(ParticleSystemCurveMode.TwoConstants, ps.main.startLifetime.mode);
            Assert.Equal(2.5f, ps.main.startLifetime.constantMax);
            Assert.Equal(250, ps.main.maxParticles);
            Assert.Equal(ParticleSystemShapeType.Sphere, ps.shape.shapeType);
            Assert.Equal(0.75f, ps.shape.radius);
            // A constant axis next to a curve axis is turned into a flat curve.
            var velocity = ps.velocityOverLifetime;
            Assert.True(velocity.enabled);
            Assert.Equal(2f, velocity.x.Evaluate(1f), 4);
            Assert.Equal(ParticleSystemCurveMode.Curve, velocity.y.mode);
            Assert.Equal(3f, velocity.y.Evaluate(0.5f), 4);
            Assert.True(ps.noise.enabled);
            Assert.Equal(0.6f, ps.noise.strength.constant);
            Assert.Equal(3, ps.noise.octaveCount);
            Color halfway = ps.colorOverLifetime.color.gradient.Evaluate(0.5f);
            Assert.Equal(0.25f, halfway.g, 4);
            Assert.Equal(0.5f, halfway.a, 4);
            Assert.Equal(1f, ps.sizeOverLifetime.size.Evaluate(0.5f), 4);
            Assert.True(ps.collision.enabled);
            Assert.Equal(ParticleSystemCollisionType.World, ps.collision.type);
            Assert.Equal(0.4f, ps.collision.bounce.constant);
            Assert.Equal(ParticleSystemOverlapAction.Callback, ps.trigger.inside);
            Assert.Equal(2f, ps.trigger.radiusScale);
        }

        /// <summary>
        /// Parser rules: an inline start rotation axis is read in degrees, a quoted hex colour is
        /// a colour, and only per-axis noise strengths turn on separate axes.
        /// </summary>
        [Fact]
        public void ParserReadsRotationAxesHexColoursAndNoiseAxes()
        {
            var ps = NewSystem();
            Assert.True(Parse(string.Join("\n",
                "Main",
                "- Start Rotation X: 90;",
                "- Start Color: \"#FF0000\";",
                "[Enabled] Noise",
                "- Frequency: 0.5;")).Apply(ps, null));

            Assert.Equal(Mathf.PI / 2f, ps.main.startRotationX.constant, 4);
            Assert.Equal(Color.red, ps.main.startColor.color);
            Assert.Equal(0.5f, ps.noise.frequency);
            Assert.False(ps.noise.separateAxes);

            var axes = NewSystem();
            Assert.True(Parse(string.Join("\n",
                "[Enabled] Noise",
                "- Strength:",
                "  - X: 0.2;",
                "  - Y: 0.4;",
                "  - Z: 0.6;")).Apply(axes, null));

            Assert.True(axes.noise.separateAxes);
            Assert.Equal(0.4f, axes.noise.strengthY.constant, 4);
        }

        [Fact]
        public void ListEntriesEditWhatTheSystemAlreadyHolds()
        {
            var ps = NewSystem();
            ps.emission.SetBursts(new[]
            {
                new ParticleSystem.Burst { time = 0f, count = new ParticleSystem.MinMaxCurve(1f) },
                new ParticleSystem.Burst { time = 1f, count = new ParticleSystem.MinMaxCurve(1f) },
                new ParticleSystem.Burst { time = 2f, count = new ParticleSystem.MinMaxCurve(1f) }
            });
            Transform plane0 = new GameObject("p0").transform, plane1 = new GameObject("p1").transform;
            ps.collision.AddPlane(plane0);
            ps.collision.AddPlane(plane1);
            Component collider0 = new GameObject("c0").transform, collider1 = new GameObject("c1").transform;
            ps.trigger.AddCollider(collider0);
            ps.trigger.AddCollider(collider1);
            var modification = Parse(string.Join("\n",
                "Emission",
                "- Burst 1: delete=true;",
                "- Burst 0: count=5; probability=0.5;",
                "- Burst 7: time=4;",
                "Collision",
                "- Transform 0: delete=true;",
                "Trigger",
                "- Transform 1: delete=true;"));

            Assert.True(modification.Apply(ps, null));

            var bursts = new ParticleSystem.Burst[ps.emission.burstCount];
            ps.emission.GetBursts(bursts);
            Assert.Equal(new[] { 0f, 2f, 4f }, new[] { bursts[0].time, bursts[1].time, bursts[2].time });
            Assert.Equal(5f, bursts[0].count.constant);
            Assert.Equal(0.5f, bursts[0].probability);
            Assert.Equal(1, ps.collision.planeCount);
            Assert.Same(plane1, ps.collision.GetPlane(0));
            Assert.Equal(1, ps.trigger.colliderCount);
            Assert.Same(collider0, ps.trigger.GetCollider(0));
        }

        /// <summary>
        /// A component assignment on a particle system writes a property reached through a
        /// module, whose accessor is get-only.
        /// </summary>
        [Fact]
        public void ComponentAssignmentWritesThroughAModule()
        {
            var ps = NewSystem();
            IModificationHandler assignment = new ComponentAssignment
            {
                Name = nameof(ParticleSystem),
                PropertyNames = new List<string> { "main.startSpeedMultiplier" },
                PropertyValues = new List<string> { "3" }
            };

            assignment.Revert(new ExecutionContext(ps.gameObject, "fx", "fx", null, TestEditor.NewTicket()));

            Assert.Equal(3f, ps.main.startSpeedMultiplier);
        }

        [Fact]
        public void AssignmentPreviewAppliesInTheActionsUndoGroupAndRevertsWithIt()
        {
            var ps = NewSystem();
            IModificationHandler assignment = new ParticleSystemAssignment { ParticleSystemModification = Parse(string.Join("\n",
                "[Enabled] Noise",
                "- Strength: 0.6;",
                "Main",
                "- Duration: 3;")) };
            var context = new ExecutionContext(ps.gameObject, "fx", "fx", null, TestEditor.NewTicket());

            // As an action runs it: inside the undo group that its revert takes back.
            int group = ObjectUtility.BeginUndoGroup("particles", ps.gameObject);
            Assert.True(assignment.CanApply(context));
            Assert.Equal(ModificationResult.OBJECT_MODIFIED, assignment.Preview(context));
            ObjectUtility.EndUndoGroup(group);

            Assert.True(assignment.CanRevert(context));
            Assert.Equal(3f, ps.main.duration);
            Assert.True(ps.noise.enabled);

            ObjectUtility.RevokeUndo(group);

            Assert.Equal(5f, ps.main.duration);
            Assert.False(ps.noise.enabled);
            Object.DestroyImmediate(ps.gameObject);
        }
    }
}
