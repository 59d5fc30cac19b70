/*
 * Registers itself with a shared detector at start and, whenever a detectable is reported, logs
 * it, turns to face it and steps toward it. Awake fills the Transform property before Start hands
 * the object over.
 */
using UnityEngine;


namespace Bratenor.Game.Physics
{
    public class Enemy : MonoBehaviour, IDetectable
    {
        #region REFERENCE FIELDS
        public SpatialDetectorSystem sys;
        #endregion

        #region PROPERTIES
        public Transform Transform { get; set; }
        #endregion

        #region UNITY FUNCTIONS

        void Awake()
        {
            Transform = transform;
        }

        void Start()
        {
            sys.AddEntry(this);
        }


        #endregion

        #region INTERFACES IMPLEMENTATION
        public void OnDetect(IDetectable detectedEntry)
        {
            if (detectedEntry == null)
                return;

            Debug.Log(detectedEntry.ToString());
            transform.LookAt(detectedEntry.Transform);
            // The step is scaled by frame time, so the approach speed is 1.5 units per second at
            // any frame rate.
            transform.Translate(Vector3.forward * Time.deltaTime * 1.5f);
        }
        #endregion
       
    }
}
