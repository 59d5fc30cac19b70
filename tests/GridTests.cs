/*
 * Checks that SpatialDetectorSystem reports to each entry the nearest other entry it holds. Each
 * Probe counts its OnDetect calls and keeps the last entry passed in; a null there means nothing
 * was found. The test places five probes, lets 0.1 s of game time pass through Play.Type, then
 * moves one probe far across the field and checks that the answers follow it.
 */
using Bratenor.Game.Physics;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GridTests
    {
        class Probe : IDetectable
        {
            public Transform Transform { get; set; }
            public IDetectable Seen;
            public int Calls;

            public void OnDetect(IDetectable detectedEntry)
            {
                Seen = detectedEntry;
                Calls++;
            }
        }

        /// <summary>
        /// Builds a probe on a fresh GameObject, sets its position in the x–z plane and only then
        /// adds it, so the system first sees it at that place.
        /// </summary>
        static Probe Add(SpatialDetectorSystem system, float x, float z)
        {
            var probe = new Probe { Transform = new GameObject("Probe").transform };
            probe.Transform.position = new Vector3(x, 0, z);
            system.AddEntry(probe);
            return probe;
        }

        [Fact]
        public void NearestNeighbourIsFoundAcrossCellBordersAndAfterAnEntryMovesCells()
        {
            // Samples starts the sample scene on a new, empty PlayerPrefs file, which gives the
            // GameObject below a scene to live in.
            Play.Samples();
            var system = new GameObject("Grid").AddComponent<SpatialDetectorSystem>();
            system.Init(100, 10);
            // Left and right are 1 apart on either side of x = 10, so they must find each other.
            // Farther is 1.7 from right and 2.7 from left, so right is its nearest.
            var left = Add(system, 9.5f, 5);
            var right = Add(system, 10.5f, 5);
            var farther = Add(system, 12.2f, 5);
            var lonely = Add(system, 55, 55);
            var mover = Add(system, 56, 56);

            Play.Type("wait 0.1");
            Assert.Same(right, left.Seen);
            Assert.Same(left, right.Seen);
            Assert.Same(right, farther.Seen);
            Assert.Same(mover, lonely.Seen);

            // Moving mover from (56, 56) to (13, 6) leaves lonely with no neighbour, which must
            // show as null. It also makes mover and farther nearest to each other, at a distance
            // of about 1.25.
            mover.Transform.position = new Vector3(13, 0, 6);
            Play.Type("wait 0.1");
            Assert.Null(lonely.Seen);
            Assert.Same(farther, mover.Seen);
            Assert.Same(mover, farther.Seen);
            // More than five calls in 0.2 s show that detection keeps running on every update, not
            // only once after an entry is added.
            Assert.True(lonely.Calls > 5);
        }
    }
}
