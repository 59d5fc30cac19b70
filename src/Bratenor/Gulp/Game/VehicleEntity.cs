/*
 * Moves a vehicle along its spawner's waypoint path with a behaviour-tree coroutine, and handles
 * it being eaten and brought back. OnSpawned records the starting transform, takes the path from
 * the VehicleSpawner above it, builds a VehicleContext and starts a RepeatUntilFail node wrapping
 * FollowPath. OnEaten raises VehicleEaten and parents the vehicle to the eater's nearer snap
 * point. Respawn stops the running tree, restores the recorded transform, moves the vehicle to the
 * first path node and starts the same tree with the same context again.
 */
using System;
using Bratenor.Game.AI;
using Bratenor.Game.Core;
using Bratenor.Game.Signal;
using UnityEngine;
using System.Collections;

namespace Bratenor.Gulp.Game
{
    public class VehicleEntity : GameEntityBase
    {
        #region Private Members

        private ActionNode m_Root;
        private VehicleContext m_VehicleContext;

        /// <summary>
        /// Transform state saved in OnSpawned, so Respawn can undo the reparenting done by
        /// GetCapturedByAgent.
        /// </summary>
        private Vector3 m_InitialScale;
        private Vector3 m_InitialPosition;
        private Quaternion m_InitialRotation;
        private Transform m_InitialParent;
        #endregion
        #region Public Members
        public WayPointPath VehiclePath; 
        public float Speed = 10;
        #endregion
        public Rigidbody Rigidbody { get; private set; }
        public event Action<IRespawnable> VehicleEaten;

        #region Override Methods
        public override Entity EntityType => Entity.OTHER;

        protected override void OnSpawned()
        {
            m_InitialScale = transform.localScale;
            m_InitialPosition = transform.position;
            m_InitialRotation = transform.rotation;
            m_InitialParent = transform.parent;

            // The vehicle has to sit under a VehicleSpawner. VehicleSpawner instantiates its
            // vehicles under its own transform, which meets this.
            VehiclePath = GetComponentInParent<VehicleSpawner>().Path;

            Rigidbody = GetComponent<Rigidbody>();

            // The DistanceBuffer of 0.1 set here replaces the class default of 1.
            m_VehicleContext = new VehicleContext()
            {
                VehicleEntity = this,
                WayPointPath = VehiclePath,
                CurrentIndex = 0,
                DistanceBuffer = 0.1f,
            };

            m_Root = new RepeatUntilFail()
            {
                Child = new FollowPath()
            };
            StartCoroutine(m_Root.Run(m_VehicleContext));
        }

        public override void OnEaten(AgentEntity eatenBy)
        {
            base.OnEaten(eatenBy);
            // Raised before reparenting. VehicleSpawner handles it by scheduling Respawn.
            VehicleEaten?.Invoke(this);
            GetCapturedByAgent(eatenBy);
        }

        public override void Respawn()
        {
            // Stops the previous FollowPath coroutine before a new one starts, so two runs never
            // move the vehicle at the same time.
            StopAllCoroutines();
            transform.parent = m_InitialParent;
            transform.localScale = m_InitialScale;
            transform.rotation = m_InitialRotation;
            transform.position = m_InitialPosition;
            gameObject.SetActive(true);
            IsDead = false;

            // Replaces the restored position with the first path node. FollowPath never writes
            // back to CurrentIndex, so the restarted run also heads for node 0.
            transform.position = VehiclePath.pathNodes[0].transform.position;
            StartCoroutine(m_Root.Run(m_VehicleContext));
        }

        #endregion

        private void GetCapturedByAgent(AgentEntity agentEntity)
        {
            float leftSnap = Vector3.Distance(transform.position, agentEntity.LeftSnapPosition.position);
            float rightSnap = Vector3.Distance(transform.position, agentEntity.RightSnapPosition.position);

            // Ties go to the right snap point, and zeroing the local position puts the vehicle
            // exactly on the chosen point.
            if (leftSnap < rightSnap)
            {
                transform.SetParent(agentEntity.LeftSnapPosition);
            }
            else
            {
                transform.SetParent(agentEntity.RightSnapPosition);
            }
            transform.localPosition = Vector3.zero;
        }
    }

    internal class VehicleContext : IContext
    {
        public VehicleEntity VehicleEntity;
        public WayPointPath WayPointPath;
        public int CurrentIndex;
        public float DistanceBuffer = 1;
    }

    internal class FollowPath : ActionNode
    {
        protected VehicleContext Context
        {
            get
            {
                // Gives null when the node runs with any other context type.
                return base.Context as VehicleContext;
            }
        }

        protected override System.Collections.IEnumerator OnRun()
        {
            Rigidbody rigidBody = Context.VehicleEntity.Rigidbody;

            // Works on a local copy of the index, so progress is not stored in the context.
            int currentPosition = Context.CurrentIndex;
            Context.VehicleEntity.transform.LookAt(Context.WayPointPath.pathNodes[currentPosition].position);

            // Takes one step per frame until the vehicle's IsDead is set.
            while (!Context.VehicleEntity.IsDead)
            {
                Context.VehicleEntity.transform.LookAt(Context.WayPointPath.pathNodes[currentPosition].position);
                // MoveTowards never overshoots. At Speed 10 and 60 fps each step is about 0.167,
                // and the last step lands exactly on the node, giving a distance of 0.
                Context.VehicleEntity.transform.position = Vector3.MoveTowards(
                    Context.VehicleEntity.transform.position,
                    Context.WayPointPath.pathNodes[currentPosition].position,
                    Context.VehicleEntity.Speed * Time.deltaTime);

                float distance = Vector3.Distance(
                    Context.VehicleEntity.transform.position,
                    Context.WayPointPath.pathNodes[currentPosition].position);

                if (distance < Context.DistanceBuffer)
                {
                    currentPosition++;

                    // On a path that doesn't loop, the run ends at the last node.
                    if (currentPosition == Context.WayPointPath.pathNodes.Count)
                    {
                        // A looping path wraps back to node 0. With 4 nodes the index goes from 3
                        // to 0.
                        if (Context.WayPointPath.loop)
                        {
                            currentPosition = 0;
                        }
                        else
                        {
                            //we are done
                            Success();
                            yield break;
                        }
                    }
                }

                yield return null;
            }
            // Reached when the vehicle dies partway along the path.
            Success();
        }
    }
}
