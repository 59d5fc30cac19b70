/*
 * Plays the samples scene through the Play helper and checks each sample's visible behaviour: path
 * following, camera follow and shake, the frame-time readout, the test behaviour tree, enemy
 * pairing, wheel motion vectors, the gulp click effect, material caching, an animator flag, the
 * unscaled clock, and two small extension helpers. Most tests load the scene, drive it with typed
 * commands such as waits, key holds and clicks, and then read positions, materials or the returned
 * log text. Scene tests begin with their own Play.Samples() call, so they do not depend on each
 * other's state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bratenor.Game.AI;
using Bratenor.Game.Physics;
using Bratenor.Game.Utility;
using Bratenor.Gulp.Game;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

namespace Tests
{
    public class SampleTests
    {
        /// <summary>
        /// Reads a named scene object's world position fresh on each call, so positions sampled
        /// before and after a wait can be compared.
        /// </summary>
        static Vector3 Position(string name)
        {
            return Play.Object(name).transform.position;
        }

        [Fact]
        public void PathNodesAreLoadedAndHiddenAndTheFollowerLoopsThemOrStopsAtTheEnd()
        {
            Play.Samples();
            var path = Play.Find<WayPointPath>("Path");
            Assert.Equal(4, path.pathNodes.Count);
            Assert.All(path.pathNodes, node => Assert.False(node.gameObject.activeSelf));

            // One running minimum per path node, starting at float.MaxValue so the first sample
            // always replaces it.
            var nearest = path.pathNodes.Select(node => float.MaxValue).ToArray();
            // 150 samples 0.1 seconds apart cover 15 seconds of movement, and every node must be
            // passed within 1.1 units at some sample, which shows the follower reaches all four
            // nodes in that time.
            for (int step = 0; step < 150; step++)
            {
                Play.Type("wait 0.1");
                for (int i = 0; i < nearest.Length; i++)
                    nearest[i] = Math.Min(nearest[i], Vector3.Distance(Position("Follower"), path.pathNodes[i].position));
            }
            Assert.All(nearest, distance => Assert.True(distance < 1.1f));
            // After those 15 seconds the follower must still be moving, so with loop on it has
            // gone round rather than stopping at the last node.
            var lapped = Position("Follower");
            Play.Type("wait 0.5");
            Assert.NotEqual(lapped, Position("Follower"));

            // With loop turned off mid-run, after 12 more seconds the follower should rest near
            // (0, 0, 10), and one further second must leave its position exactly unchanged.
            path.loop = false;
            Play.Type("wait 12");
            var end = Position("Follower");
            Assert.True(Vector3.Distance(end, new Vector3(0, 0, 10)) < 1);
            Play.Type("wait 1");
            Assert.Equal(end, Position("Follower"));
        }

        [Fact]
        public void CameraKeepsItsOffsetAndRisesUpToTheCap()
        {
            Play.Samples();
            var camera = Play.Find<CameraController>("FollowCamera");
            Play.Type("wait 2");
            // The follow camera is expected to sit at the follower's position plus (0, 10, -10)
            // after two seconds.
            Assert.Equal(Position("Follower") + new Vector3(0, 10, -10), camera.transform.position);

            // Each call is expected to raise the camera by 5, so y goes from 10 to 15, but two
            // more calls end at 20 instead of 25, which shows the cap. The third argument compares
            // to three decimal places.
            camera.IncreaseElevation(5);
            Play.Type("wait 0.1");
            Assert.Equal(15, camera.transform.position.y, 3);
            camera.IncreaseElevation(5);
            camera.IncreaseElevation(5);
            Play.Type("wait 0.1");
            Assert.Equal(20, camera.transform.position.y, 3);
        }

        [Fact]
        public void CameraShakesForItsDurationThenRests()
        {
            Play.Samples();
            // Right after loading, the shake camera is off its rest point (0, 5, -20), and after
            // 1.6 seconds it must be back there exactly.
            Assert.NotEqual(new Vector3(0, 5, -20), Position("ShakeCamera"));
            Play.Type("wait 1.6");
            Assert.Equal(new Vector3(0, 5, -20), Position("ShakeCamera"));
        }

        [Fact]
        public void FpsDisplayShowsTheSmoothedFrameTimeAndRate()
        {
            // The log from loading plus two seconds must show 1000 / 60 = 16.67 ms rounded to
            // 16.7, with 60 fps as the frame rate the waits are expected to run at.
            Assert.Contains("GUI: 16.7 ms (60 fps)", Play.Samples() + Play.Type("wait 2"));
        }

        [Fact]
        public void TestTreeRunsItsRandomSelectorForever()
        {
            Play.Samples();
            var log = Play.Type("wait 31");
            // Over 31 seconds the three completion lines together must appear exactly six times.
            // Lines are trimmed before matching, so surrounding whitespace does not count.
            Assert.Equal(6, new[] { "EatPlayer DONE", "MoveToDestination DONE", "FindNearestPoint DONE" }.Sum(line => log.Split('\n').Count(l => l.Trim() == line)));
        }

        [Fact]
        public void EnemiesWalkToTheirNearestNeighbourWithinReach()
        {
            Play.Samples();
            var distance = Vector3.Distance(Position("Enemy1"), Position("Enemy2"));
            var lonely = Position("Enemy3");
            // Within half a second the log must name Enemy2 as a target and Enemy1 must close more
            // than one unit of the gap. Enemy3, with no neighbour in reach, must not move.
            Assert.Contains("Enemy2 (Bratenor.Game.Physics.Enemy)", Play.Type("wait 0.5"));
            Assert.True(Vector3.Distance(Position("Enemy1"), Position("Enemy2")) < distance - 1);
            Assert.Equal(lonely, Position("Enemy3"));
        }

        [Fact]
        public void ArrowKeysSpinTheWheelAndTheMotionAmountStopsAtAQuarter()
        {
            Play.Samples();
            var material = Play.Find<ExampleWheelController>("Wheel").motionVectorRenderer.sharedMaterial;
            Play.Type("key UpArrow 0.2");
            // Holding UpArrow for 0.2 seconds should give a partial motion amount between 0.03 and
            // 0.06. Longer holds clamp it at +0.25, and holding DownArrow drives it to -0.25.
            Assert.InRange(material.GetFloat("_MotionAmount"), 0.03f, 0.06f);
            Play.Type("key UpArrow 2");
            Assert.Equal(0.25f, material.GetFloat("_MotionAmount"));
            Play.Type("key DownArrow 5");
            Assert.Equal(-0.25f, material.GetFloat("_MotionAmount"));
        }

        [Fact]
        public void ClickingTheCubeGulpsItAndRestoresItsMaterial()
        {
            Play.Samples();
            var cube = Play.Find<MeshRenderer>("Cube");
            var original = cube.sharedMaterial;
            // Half a second after the click the cube wears a different material whose _Progress
            // sits mid-way, between 0.4 and 0.6. After 1.1 seconds in total the cube is inactive,
            // its original material is back, and that material's _Base reads -500.
            Play.Type("click Cube", "wait 0.5");
            Assert.NotSame(original, cube.sharedMaterial);
            Assert.InRange(cube.sharedMaterial.GetFloat("_Progress"), 0.4f, 0.6f);

            Play.Type("wait 0.6");
            Assert.False(cube.gameObject.activeSelf);
            Assert.Same(original, cube.sharedMaterial);
            Assert.Equal(-500, original.GetFloat("_Base"));
        }

        [Fact]
        public void MaterialFactoryMakesOneNamedMaterialPerShaderAndDisposesThem()
        {
            Play.Samples();
            // A fresh factory returns the same instance for repeated requests of one shader name,
            // names it "PostFX - Gulp" and marks it DontSave. It throws ArgumentException naming
            // the path for an unknown shader.
            var factory = new MaterialFactory();
            var material = factory.Get("Hidden/Post FX/Gulp");
            Assert.Same(material, factory.Get("Hidden/Post FX/Gulp"));
            Assert.Equal("PostFX - Gulp", material.name);
            Assert.Equal(HideFlags.DontSave, material.hideFlags);
            Assert.Equal("Shader not found (Missing/Shader)", Assert.Throws<ArgumentException>(() => factory.Get("Missing/Shader")).Message);

            factory.Dispose();
            // Unity's overloaded == reports a destroyed object as null, so this checks that
            // Dispose destroyed the cached material. The next Get must then build a new one.
            Assert.True(material == null);
            Assert.NotSame(material, factory.Get("Hidden/Post FX/Gulp"));
        }

        [Fact]
        public void AbsorbStateTurnsCanAbsorbOffWhileItRuns()
        {
            Play.Samples();
            var animator = Play.Find<Animator>("Absorber");
            // The flag is expected to be off while the absorb state runs and back on after 1.1
            // seconds.
            Assert.False(animator.GetBool("canAbsorb"));
            Play.Type("wait 1.1");
            Assert.True(animator.GetBool("canAbsorb"));
        }

        [Fact]
        public void RealTimeFollowsTheUnscaledClock()
        {
            Play.Samples();
            var start = RealTime.time;
            Play.Type("wait 2");
            // Two waited seconds must add 2 to RealTime.time to two decimal places, and the last
            // frame delta must be 1/60 second to four decimal places.
            Assert.Equal(2, RealTime.time - start, 2);
            Assert.Equal(1 / 60f, RealTime.deltaTime, 4);
        }

        [Fact]
        public void ShuffleKeepsTheItemsAndXzExtremesReturnXOnATie()
        {
            var items = Enumerable.Range(0, 20).ToList();
            // Sorting the shuffled list must give back 0 to 19 exactly, and the shuffled order
            // must differ from the sorted one.
            items.Shuffle();
            Assert.Equal(Enumerable.Range(0, 20), items.OrderBy(i => i));
            Assert.NotEqual(Enumerable.Range(0, 20), items);

            // For (3, 9, 1) the y value 9 is ignored, so the max over x and z is 3 and the min is
            // 1. With x and z both -2, both methods return -2.
            Assert.Equal(3, new Vector3(3, 9, 1).MaxInXZ());
            Assert.Equal(1, new Vector3(3, 9, 1).MinInXZ());
            Assert.Equal(-2, new Vector3(-2, 5, -2).MaxInXZ());
            Assert.Equal(-2, new Vector3(-2, 5, -2).MinInXZ());
        }
    }
}
