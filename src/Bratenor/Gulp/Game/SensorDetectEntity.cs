using System;
using System.Collections.Generic;
using UnityEngine;

namespace Bratenor.Gulp.Game
{
    /// <summary>
    /// A trigger sphere on a child of its Owner. A live entity inside it of a lower Level than the
    /// Owner is reported once as found, one of a higher Level as bigger; a reported entity that
    /// leaves the sphere is reported lost.
    /// </summary>
    [RequireComponent(typeof(SphereCollider))]
    public class SensorDetectEntity : MonoBehaviour
    {
        public GameEntityBase Owner;

        public event Action<GameEntityBase> EntityFound;
        public event Action<GameEntityBase> BiggerEntityFound;
        public event Action<GameEntityBase> EntityLost;

        private readonly HashSet<GameEntityBase> m_Reported = new HashSet<GameEntityBase>();

        /// <summary>
        /// The collider comes with the component, so this works before Awake.
        /// </summary>
        public void SetRadius(float radius)
        {
            var sphere = GetComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = radius;
        }

        /// <summary>
        /// Forgets what was reported, so entities still inside are reported again.
        /// </summary>
        public void ResetSensor()
        {
            m_Reported.Clear();
        }

        private void OnTriggerStay(Collider other)
        {
            var entity = other.GetComponent<GameEntityBase>();
            if (entity == null || entity == Owner || entity.IsDead || m_Reported.Contains(entity))
                return;

            if (entity.Level < Owner.Level)
            {
                m_Reported.Add(entity);
                if (EntityFound != null)
                    EntityFound(entity);
            }
            else if (entity.Level > Owner.Level)
            {
                m_Reported.Add(entity);
                if (BiggerEntityFound != null)
                    BiggerEntityFound(entity);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            var entity = other.GetComponent<GameEntityBase>();
            if (entity != null && m_Reported.Remove(entity) && EntityLost != null)
                EntityLost(entity);
        }
    }
}
