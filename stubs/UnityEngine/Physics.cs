// Stand-in for Unity's physics components: collider bounds through the transform's world
// position and scale, a Rigidbody that moves at once and keeps its angular velocity, layers by
// the names the host defines. Overlaps are checked in Engine.cs.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Acceleration = 5
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var scaled = Vector3.Scale(scale, size);
                return new Bounds(transform.position, new Vector3(Math.Abs(scaled.x), Math.Abs(scaled.y), Math.Abs(scaled.z)));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var diameter = 2 * radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
                return new Bounds(transform.position, Vector3.one * diameter);
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7;
        public RigidbodyInterpolation interpolation;

        public void MovePosition(Vector3 position)
        {
            transform.position = position;
        }

        /// <summary>
        /// Adds the torque, turned into world space, for one fixed step, keeping the angular
        /// velocity within maxAngularVelocity.
        /// </summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity += transform.rotation * torque * (float)Engine.FixedTime;
            if (angularVelocity.magnitude > maxAngularVelocity)
                angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName)
        {
            return Engine.s_Layers.IndexOf(layerName);
        }
    }
}
