using System.Collections.Generic;
using UnityEngine;

namespace Bratenor.Game.Pool
{
    /// <summary>
    /// Inactive copies of a prefab made ahead of time. A copy handed out is in use while it is
    /// active; once deactivated it is free again.
    /// </summary>
    public static class PoolManager
    {
        private static readonly Dictionary<GameObject, List<GameObject>> m_Pools = new Dictionary<GameObject, List<GameObject>>();

        public static void WarmPool(GameObject prefab, int size)
        {
            List<GameObject> pool;
            if (!m_Pools.TryGetValue(prefab, out pool))
            {
                pool = new List<GameObject>();
                m_Pools.Add(prefab, pool);
            }

            for (int i = 0; i < size; i++)
            {
                var copy = Object.Instantiate(prefab);
                copy.SetActive(false);
                pool.Add(copy);
            }
        }

        /// <summary>
        /// Returns a free copy, still inactive, or null when every copy is in use or destroyed.
        /// </summary>
        public static GameObject SpawnObject(GameObject prefab)
        {
            List<GameObject> pool;
            if (!m_Pools.TryGetValue(prefab, out pool))
                return null;

            pool.RemoveAll(copy => copy == null);
            return pool.Find(copy => !copy.activeSelf);
        }
    }
}
