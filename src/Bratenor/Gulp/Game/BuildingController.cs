/*
 * Respawns a building after a random delay each time the RespawnBuilding signal carries it. The
 * handler is registered in Initialize, and UnInitialize removes it when a Signal instance still
 * exists.
 */
using Bratenor.Game.Core;
using Bratenor.Game.Signal;
using UnityEngine;
using System.Collections;

namespace Bratenor.Gulp.Game
{
    public class BuildingController : BaseSpawner, ISignal
    {
        #region Public Methods
        public override void Initialize()
        {
            Signal.Instance.Register<IRespawnable>(SignalIdentifiers.Building.RespawnBuilding, this, OnBuildingEaten);
        }

        public override void UnInitialize()
        {
            if (Signal.Instance == null)
                return;
            Signal.Instance.Unregister(SignalIdentifiers.Building.RespawnBuilding, this);
        }
        #endregion

        #region Events
        private void OnBuildingEaten(IRespawnable building)
        {
            StartCoroutine(SpawnBuildingAfterDelay(building));
        }

        #endregion

        #region Coroutines
        private IEnumerator SpawnBuildingAfterDelay(IRespawnable building)
        {
            // Unity's integer Random.Range excludes its upper bound, so the delay is a whole
            // number of seconds from 30 to 59.
            yield return new WaitForSeconds(Random.Range(30, 60));
            building.Respawn();
        }

        #endregion
    }
}
