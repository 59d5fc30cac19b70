/*
 * Builds the samples scene that Launcher.Start registers when it is given "samples". Each object
 * gets its components and is then linked to the others by assigning fields, such as the path to
 * its follower, the follower to the camera and the detector to each enemy.
 */
using Bratenor.Game.AI;
using Bratenor.Game.Physics;
using Bratenor.Gulp.Game;
using UnityEngine;
using UnityEngine.PostProcessing;
using static Example.Parts;

namespace Example
{
    /// <summary>
    /// The samples scene: each sample script on the objects it works with.
    /// </summary>
    public static class Samples
    {
        public static void Build()
        {
            var path = Add<WayPointPath>("Path", null);
            path.loop = true;
            // The four nodes make a 10 by 10 square in the XZ plane. They are added as children of
            // the path in this order.
            foreach (var node in new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10), new Vector3(0, 0, 10) })
                Make("Node", path.transform, node);
            // This is called only after all four Node children exist under the path.
            path.LoadPathNodes();
            var follower = Make("Follower", null, new Vector3(0, 0, -5), typeof(PathFollower));
            follower.GetComponent<PathFollower>().pathToFollow = path;
            follower.GetComponent<PathFollower>().speed = 4;

            var followCamera = Make("FollowCamera", null, new Vector3(0, 10, -15), typeof(Camera), typeof(CameraController)).GetComponent<CameraController>();
            // The camera is given the follower object, so it is linked to the object moving along
            // the path.
            followCamera.player = follower;

            var shakeCamera = Make("ShakeCamera", null, new Vector3(0, 5, -20), typeof(Camera), typeof(CameraShake), typeof(FPSDisplay));
            shakeCamera.GetComponent<CameraShake>().shakeDuration = 1.5f;

            Make("BehaviourTree", null, typeof(Test));

            var detector = Add<SpatialDetectorSystem>("Detector", null);
            detector.MapWidth = 100;
            detector.NumberOfCellsAlongWidth = 10;
            // Enemies 1 and 2 are about 3.2 apart (dx 3, dz 1), while enemy 3 at (60, 0, 60) is
            // far from both.
            var enemies = new[] { new Vector3(18, 0, 18), new Vector3(21, 0, 19), new Vector3(60, 0, 60) };
            for (int i = 0; i < enemies.Length; i++)
                Make("Enemy" + (i + 1), null, enemies[i], typeof(Enemy)).GetComponent<Enemy>().sys = detector;

            var wheel = Make("Wheel", null, typeof(Rigidbody), typeof(ExampleWheelController)).GetComponent<ExampleWheelController>();
            wheel.acceleration = 20;
            wheel.motionVectorRenderer = Add<MeshRenderer>("MotionVectors", wheel.transform);
            wheel.motionVectorRenderer.sharedMaterial = Material("MotionVectors");

            var cube = Make("Cube", null, new Vector3(5, 0.5f, 5), typeof(MeshRenderer), typeof(GulpBehaviour), typeof(TestScriptForGultShader));
            cube.GetComponent<MeshRenderer>().sharedMaterial = Material("CubeMaterial");
            // The material is asked for by the shader name that Launcher.Start registers.
            cube.GetComponent<TestScriptForGultShader>().gulpMaterial = new MaterialFactory().Get("Hidden/Post FX/Gulp");

            var absorber = Add<Animator>("Absorber", null);
            absorber.SetBool("canAbsorb", true);
            absorber.AddState("Absorb", 1, "Idle", ScriptableObject.CreateInstance<StateBehaviour>());
            absorber.AddState("Idle", 0, null);
        }
    }
}
