/*
 * Keeps a building that can be eaten and later put back. On spawn it records its starting
 * transform and builds a repeating behaviour tree of wait-until-dead, delay and respawn nodes,
 * which reach the building and its spawn delay through a BuildingContext. When eaten, it marks
 * itself dead, emits a BuildingEaten signal and attaches to whichever of the eater's two snap
 * points is nearer. Respawn restores the recorded parent, scale, rotation and position, and
 * re-enables the object and its collider.
 */
using System.Collections;
using Bratenor.Game.AI;
using Bratenor.Game.Core;
using Bratenor.Game.Pool;
using Bratenor.Game.Signal;
using UnityEngine;


namespace Bratenor.Gulp.Game
{
    public class BuildingEntity : GameEntityBase, ISignal
    {
        /// <summary>
        /// Root of the behaviour tree built in OnSpawned; its nodes read the building and the delay
        /// through m_BuildingContext.
        /// </summary>
        private ActionNode m_Root;
        private BuildingContext m_BuildingContext;
        /// <summary>
        /// This and the next three fields are captured in OnSpawned so that Respawn can put the
        /// building back exactly where it started.
        /// </summary>
        private Vector3 m_InitialScale;
        private Vector3 m_InitialPosition;
        private Quaternion m_InitialRotation;
        private Transform m_InitialParent;

        /// <summary>
        /// Seconds; copied into the context once in OnSpawned, so changing this field afterwards
        /// does not reach the nodes.
        /// </summary>
        public float delayInSpawn = 5;
        public override Entity EntityType
        {
            get { return Entity.OTHER; }
        }

        /// <summary>
        /// Called from GameEntityBase.Awake, so the recorded transform is the one the building has
        /// when it loads.
        /// </summary>
        protected override void OnSpawned()
        {
            m_InitialScale = transform.localScale;
            m_InitialPosition = transform.position;
            m_InitialRotation = transform.rotation;
            m_InitialParent = transform.parent;

            m_BuildingContext = new BuildingContext
            {
                buildingEntity = this,
                SpawnDelay = this.delayInSpawn
            };
            m_Root = new Repeater
            {
                Child = new Sequence
                {
                    new StandAndWait{},
                    new Delay{},
                    new Respawn{},
                }
            };
        }

        public override void Respawn()
        {
            IsDead             = false;
            gameObject.SetActive(true);
            Collider.enabled = true;
            // The parent is restored first because localScale is relative to the parent; the world
            // rotation and position set afterwards then reproduce the recorded pose.
            transform.parent = m_InitialParent;
            transform.localScale = m_InitialScale;
            transform.rotation = m_InitialRotation;
            transform.position = m_InitialPosition;

        }

        public override void OnEaten(AgentEntity eatenBy)
        {
            // The base call sets IsDead, which StandAndWait polls every frame.
            base.OnEaten(eatenBy);
            Singleton<Signal>.Instance.Emit(SignalIdentifiers.Building.BuildingEaten, this);
            GetCapturedByAgent(eatenBy);
        }

        private void GetCapturedByAgent(AgentEntity agentEntity)
        {
            // The collider stays off while the building is attached to the agent; Respawn turns it
            // back on.
            Collider.enabled = false;
            float distanceWithLeftSnapPos = Vector3.Distance(transform.position, agentEntity.LeftSnapPosition.position);
            float distanceWithRightSnapPos = Vector3.Distance(transform.position, agentEntity.RightSnapPosition.position);

            // A tie goes to the right snap point; for example, left 2.0 and right 3.5 picks left.
            if (distanceWithLeftSnapPos < distanceWithRightSnapPos)
            {
                transform.SetParent(agentEntity.LeftSnapPosition);
            }
            else
            {
                transform.SetParent(agentEntity.RightSnapPosition);
            }

            // Once parented, a zero local position puts the building exactly on the chosen snap
            // point.
            transform.localPosition = Vector3.zero;
        }
    }

    class BuildingContext : IContext
    {
        public BuildingEntity buildingEntity;
        public float SpawnDelay;
    }

    /// <summary>
    /// Yields one frame at a time until the building is marked dead, then succeeds.
    /// </summary>
    class StandAndWait: ActionNode
    {

        protected BuildingContext Context { get { return base.Context as BuildingContext; } }

        protected override IEnumerator OnRun()
        {
            while(!Context.buildingEntity.IsDead)
                yield return null;
            Success();
        }
    }
    class Delay: ActionNode
    {

        protected BuildingContext Context { get { return base.Context as BuildingContext; } }

        protected override IEnumerator OnRun()
        {
            Success();
            yield return new WaitForSeconds(Context.SpawnDelay);
        }
    }

    class Respawn: ActionNode
    {

        protected BuildingContext Context { get { return base.Context as BuildingContext; } }

        /// <summary>
        /// Clears the dead flag and re-enables the mesh renderer and box collider, but leaves the
        /// transform unchanged, unlike BuildingEntity.Respawn.
        /// </summary>
        protected override IEnumerator OnRun()
        {
            Context.buildingEntity.IsDead = false;
            Context.buildingEntity.gameObject.GetComponent<MeshRenderer>().enabled = true;
            Context.buildingEntity.gameObject.GetComponent<BoxCollider>().enabled = true;
            yield break;
        }
    }

}
