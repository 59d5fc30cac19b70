/*
 * Marks props as entities of type OTHER. Each time a prop is spawned it builds a new PropsContext
 * holding the prop and its spawn delay, taken from delayInSpawn (5 seconds by default).
 */
using Bratenor.Game.AI;
using Bratenor.Game.Core;
using Bratenor.Game.Signal;
using UnityEngine;

namespace Bratenor.Gulp.Game
{
    public class PropsEntity : GameEntityBase
    {
        #region Private Members

        private ActionNode m_Root;
        private PropsContext m_PropsContext;

        #endregion

        #region Public Members
        public float delayInSpawn = 5f;
        #endregion

        #region Override Methods
        public override Entity EntityType => Entity.OTHER;

        protected override void OnSpawned()
        {
            m_PropsContext = new PropsContext()
            {
                PropsEntity = this,
                SpawnDelay = delayInSpawn,
            };
        }

        #endregion
    }

    internal class PropsContext : IContext
    {
        public PropsEntity PropsEntity;
        public float SpawnDelay;
    }
}
