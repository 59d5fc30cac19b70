using UnityEngine;

namespace Bratenor.Game.Physics
{
    /// <summary>
    /// An entry of SpatialDetectorSystem: told its nearest neighbour within reach each frame.
    /// </summary>
    public interface IDetectable
    {
        Transform Transform { get; }

        void OnDetect(IDetectable detectedEntry);
    }
}
