/*
 * Fills a rectangle around Center with PopulationCap civilians made from random prefabs, and
 * brings each one back 30 to 59 seconds after it is eaten. Initialize creates all the civilians
 * first and then subscribes to each one's CivilianEaten event. UnInitialize removes those
 * subscriptions. In the editor, outside play mode, the spawn area is drawn as a red box.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Bratenor.Gulp.Game
{
    public class CivilianSpawner : BaseSpawner
    {
        #region Public Members
        public Transform Center;
        public float Length;
        public float Width;
        public List<CivilianEntity> CivilianPrefabs;
        public SpawnerType CivilianType;
        #endregion

        #region Private Members
        /// <summary>
        /// Every civilian this spawner created, kept so UnInitialize can detach the eaten handler
        /// from each one.
        /// </summary>
        private List<CivilianEntity> m_CivilianObjects = new List<CivilianEntity>();
        #endregion

        #region Public Methods

        public override void Initialize()
        {
            for (int i = 0; i < PopulationCap; i++)
            {
                CreateCivilian();
            }

            foreach (var item in m_CivilianObjects)
            {
                item.CivilianEaten += OnCivilianEaten;
            }
        }

        public override void UnInitialize()
        {
            foreach (var item in m_CivilianObjects)
            {
                item.CivilianEaten -= OnCivilianEaten;
            }
        }

        public Vector3 GetRandomPosInArea()
        {
            // Width spans x and Length spans z around Center, at a fixed height of 0.1. For
            // example, Center (10, 0, 20) with Width 8 and Length 4 gives x in 6..14 and z in
            // 18..22.
            return new Vector3(Center.position.x + Random.Range(-Width / 2f, Width / 2f),
                                0.1f,
                                Center.position.z + Random.Range(-Length / 2f, Length / 2f));
        }
        #endregion

        #region Private Methods

        private void CreateCivilian()
        {
            Vector3 spawnPosition = GetRandomPosInArea();
            // The integer Random.Range excludes its upper bound, so the index always falls inside
            // a non-empty CivilianPrefabs list.
            CivilianEntity civilian = Instantiate(CivilianPrefabs[Random.Range(0, CivilianPrefabs.Count)],
                                        spawnPosition,
                                        Quaternion.identity,
                                        transform);
            // Each civilian is put on the Civilian layer and parented under this spawner.
            civilian.gameObject.layer = LayerMask.NameToLayer("Civilian");
            m_CivilianObjects.Add(civilian);
        }

        #endregion

        #region Events
        private void OnCivilianEaten(IRespawnable eatenCivilian)
        {
            StartCoroutine(Respawn(eatenCivilian));
        }
        #endregion

        #region Coroutines

        private IEnumerator Respawn(IRespawnable civilianToRespawn)
        {
            // The integer overload gives whole-second delays from 30 to 59.
            yield return new WaitForSeconds(Random.Range(30, 60));
            civilianToRespawn.Respawn();
        }

        #endregion


        #region Editor Methods

        private void OnDrawGizmos()
        {
            // The box is drawn only in edit mode, and only once Center has been assigned.
            if (Application.isPlaying)
                return;
            Gizmos.color = Color.red;
            if (Center != null)
            {
                Gizmos.DrawCube(Center.position, new Vector3(Width, 0.5f, Length));
            }
        }
        #endregion

        public enum SpawnerType
        {
            Walking,
            Idle
        }
    }
}
