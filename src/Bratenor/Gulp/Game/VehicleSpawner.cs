/*
 * Creates PopulationCap vehicles from random prefabs at SpawnPoint, one every 4 seconds. Each is
 * parented under this object so VehicleEntity can read Path from it. Each vehicle's VehicleEaten
 * event schedules its Respawn 12 seconds later, and UnInitialize detaches that handler from every
 * vehicle created so far.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Bratenor.Gulp.Game
{
    public class VehicleSpawner : BaseSpawner
    {
        #region Public Members
        public List<VehicleEntity> VehiclePrefabs;
        public Transform SpawnPoint;
        public WayPointPath Path;
        #endregion

        #region Private Members
        private List<VehicleEntity> m_VehicleObjects = new List<VehicleEntity>();
        #endregion

        #region Public Methods
        public override void Initialize()
        {
            StartCoroutine(CreateVehicle());
        }

        public override void UnInitialize()
        {
            foreach (var item in m_VehicleObjects)
            {
                item.VehicleEaten -= OnVehicleEaten;
            }
        }
        #endregion

        private IEnumerator CreateVehicle()
        {
            for (int i = 0; i < PopulationCap; i++)
            {
                // The integer Random.Range excludes its upper bound, so the index is always valid
                // for a non-empty list.
                VehicleEntity vehicle = Instantiate(VehiclePrefabs[Random.Range(0, VehiclePrefabs.Count)],
                    SpawnPoint.position,
                    Quaternion.identity,
                    transform);
                vehicle.gameObject.layer = LayerMask.NameToLayer("Traffic");
                m_VehicleObjects.Add(vehicle);
                vehicle.VehicleEaten += OnVehicleEaten;
                // The wait follows every vehicle, so with PopulationCap 3 the vehicles appear at
                // 0, 4 and 8 seconds.
                yield return new WaitForSeconds(4f);
            }
        }

        #region Events
        private void OnVehicleEaten(IRespawnable eatenVehicle)
        {
            StartCoroutine(Respawn(eatenVehicle));
        }
        #endregion

        private IEnumerator Respawn(IRespawnable vehicleToRespawn)
        {
            yield return new WaitForSeconds(12f);
            vehicleToRespawn.Respawn();
        }
    }
}
