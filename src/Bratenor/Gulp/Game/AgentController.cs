/*
 * Respawns agents seven seconds after each RespawnBot signal. Initialize registers the handler,
 * and UnInitialize unregisters it and cancels respawns still waiting. UnInitialize does nothing
 * when no Signal instance exists.
 */
using System.Collections;
using Bratenor.Game.Core;
using Bratenor.Game.Signal;
using UnityEngine;

namespace Bratenor.Gulp.Game
{
    public class AgentController : BaseSpawner, ISignal
    {
        #region Public Methods

        public override void Initialize()
        {
            Signal.Instance.Register<IRespawnable>(SignalIdentifiers.Bot.RespawnBot, this, OnAgentEaten);
        }

        public override void UnInitialize()
        {
            if (Signal.Instance == null)
                return;
            Signal.Instance.Unregister(SignalIdentifiers.Bot.RespawnBot, this);
            StopAllCoroutines();
        }

        #endregion

        #region Events Methods

        private void OnAgentEaten(IRespawnable agentEaten)
        {
            StartCoroutine(SpawnAgent(agentEaten));
        }
        #endregion

        #region Coroutines
        private IEnumerator SpawnAgent(IRespawnable agentToRespawn)
        {
            // The delay is fixed, unlike the random 30 to 59 second waits used for buildings and
            // civilians.
            yield return new WaitForSeconds(7f);
            agentToRespawn.Respawn();
        }
        #endregion
    }
}
