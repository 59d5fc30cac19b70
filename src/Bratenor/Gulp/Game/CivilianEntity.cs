/*
 * Runs a civilian that either walks between random points of its parent spawner's area or stands
 * idle, depending on the spawner type. OnSpawned, called from Awake, records the starting
 * transform, creates a child sensor, builds a repeating pick-position and move tree over a shared
 * CivilianContext, and runs that tree as a coroutine for walking spawners. When the sensor reports
 * a bigger entity, the civilian runs at higher speed for five seconds. The move node reads
 * CivilianSpeed from the context every frame, so running and stopping only change that value. When
 * eaten, the civilian stops walking and snaps to the eater; Respawn restores the transform and
 * restarts walking or idling.
 */
using System;
using System.Collections;
using UnityEngine;
using Bratenor.Game.AI;


namespace Bratenor.Gulp.Game
{
    public class CivilianEntity : GameEntityBase
    {
        /// <summary>
        /// Only the first walk uses this value; Respawn, StopRunning and capture all reset the
        /// speed to 0.5 instead.
        /// </summary>
        public float Speed = 0.3f;
        private CivilianContext m_CivilianContext;
        private ActionNode m_Root;
        private Vector3 m_Direction;
        private CivilianSpawner m_Spawner;
        private Animator m_Animator;
        private SensorDetectEntity m_SensorDetectEntity;
        /// <summary>
        /// Blocks a second flee from starting while one is already in progress.
        /// </summary>
        private bool m_IsRunning = false;
        private Vector3 m_InitialScale;
        private Vector3 m_InitialPosition;
        private Quaternion m_InitialRotation;
        private Transform m_InitialParent;
        /// <summary>
        /// The handle is kept so that StopWalking stops exactly this tree coroutine.
        /// </summary>
        private Coroutine m_WalkRoutine;
        public override Entity EntityType { get { return Entity.CIVILIAN; } }
        /// <summary>
        /// Raised with this civilian from OnEaten, and only while the Director is in GamePlay.
        /// </summary>
        public event Action<IRespawnable> CivilianEaten;
        protected override void OnSpawned()
        {
            m_InitialScale = transform.localScale;
            m_InitialPosition = transform.position;
            m_InitialRotation = transform.rotation;
            m_InitialParent = transform.parent;

            SetupSensor();

            // Looks on this object first and then on its ancestors; the code below dereferences
            // the result, so the civilian must sit under a CivilianSpawner.
            m_Spawner = GetComponentInParent<CivilianSpawner>();
            m_Animator = GetComponent<Animator>();

            m_IsRunning = false;
            
            // Destination starts at the spawner's position until GetRandomPosInArea replaces it.
            m_CivilianContext = new CivilianContext
            {
                CivilianEntity = this,
                ParentSpawner = m_Spawner,
                Destination = m_Spawner.transform.position,
                CivilianSpeed = Speed
            };
            
            m_Root = new Repeater
            {
                Child = new Sequence
                {
                    new GetRandomPosInArea(),
                    new MoveToPositionInArea()
                }
            };

          if(m_Spawner.CivilianType == CivilianSpawner.SpawnerType.Walking)
            {
                m_Animator.Play("Walk");
                m_WalkRoutine = StartCoroutine(m_Root.Run(m_CivilianContext));
            }
            else if(m_Spawner.CivilianType == CivilianSpawner.SpawnerType.Idle)
            {
                // The integer overload of Random.Range excludes its maximum, so this yaw ranges
                // from 0 to 249 degrees and is added to the current rotation.
                Vector3 randomrotation = new Vector3(0, UnityEngine.Random.Range(0, 250), 0);
                transform.Rotate(randomrotation);
                m_Animator.Play("Idle");
            }
        }

        public override void OnEaten(AgentEntity eatenBy)
        {
            base.OnEaten(eatenBy);
            // The walk routine is stopped first so MoveToPositionInArea no longer moves the
            // transform once it is parented to the agent.
            StopWalking();
            if (Director.Instance.CurrentGameState == Director.GameState.GamePlay)
            {
                // The sensor is reset and the handler removed so no flee starts while the civilian
                // is captured; Respawn adds the handler back.
                m_SensorDetectEntity.ResetSensor();
                m_SensorDetectEntity.BiggerEntityFound -= OnBiggerEntityFound;
                m_IsRunning = false;
                // The coroutine was started by name, and Unity can only stop a name-started
                // coroutine by that same name.
                StopCoroutine("StopRunning");
                CivilianEaten(this);
            }
            // Capture happens whatever the game state is.
            GetCapturedByAgent(eatenBy);
        }

        public override void Respawn()
        {
            // The parent is restored before the scale because localScale is relative to the
            // parent.
            transform.parent = m_InitialParent;
            transform.localScale = m_InitialScale;
            transform.rotation = m_InitialRotation;
            transform.position = m_InitialPosition;

            gameObject.SetActive(true);
            IsDead = false;
            m_SensorDetectEntity.BiggerEntityFound += OnBiggerEntityFound;

            if (m_Spawner.CivilianType == CivilianSpawner.SpawnerType.Walking)
            {
                m_Animator.Play("Walk");
                m_CivilianContext.CivilianSpeed = 0.5f;
                // Runs the same tree again from the start with the reused context.
                m_WalkRoutine = StartCoroutine(m_Root.Run(m_CivilianContext));
            }
            else if (m_Spawner.CivilianType == CivilianSpawner.SpawnerType.Idle)
            {
                Vector3 randomrotation = new Vector3(0, UnityEngine.Random.Range(0, 250), 0);
                transform.Rotate(randomrotation);
                m_Animator.Play("Idle");
            }
        }

        private void StopWalking()
        {
            // The null check and reset let this be called more than once without effect.
            if (m_WalkRoutine != null)
            {
                StopCoroutine(m_WalkRoutine);
                m_WalkRoutine = null;
            }
        }

        private void SetupSensor()
        {
            // The sensor is a child object on the Civilian layer, parented without keeping its
            // world position so it sits at the civilian's origin.
            m_SensorDetectEntity                = new GameObject("Sensor").AddComponent<SensorDetectEntity>();
            m_SensorDetectEntity.gameObject.layer = LayerMask.NameToLayer("Civilian");
            m_SensorDetectEntity.transform.SetParent(transform, false);
            m_SensorDetectEntity.Owner          = this;

            m_SensorDetectEntity.SetRadius(6);
            m_SensorDetectEntity.BiggerEntityFound += OnBiggerEntityFound;
        }

        private void OnBiggerEntityFound(GameEntityBase biggerEntity)
        {
            // Three conditions must hold: the entity exists (Unity's bool conversion treats a
            // destroyed object as false), the spawner is a walking one, and no flee is already
            // running.
            if (biggerEntity && m_Spawner.CivilianType == CivilianSpawner.SpawnerType.Walking && !m_IsRunning)
            {
                // That is ten times the 0.5 walk speed; the move node picks it up on its next
                // frame.
                m_CivilianContext.CivilianSpeed = 5;
                m_Animator.Play("Run");
                m_IsRunning = true;
                StartCoroutine("StopRunning");
            }
        }

       /// <summary>
       /// After five seconds this returns the civilian to the walk animation and 0.5 speed, and
       /// allows another flee.
       /// </summary>
       IEnumerator StopRunning()
        {
            yield return new WaitForSeconds(5);
            m_Animator.Play("Walk");
            m_CivilianContext.CivilianSpeed = 0.5f;
            m_IsRunning = false;
        }

        private void GetCapturedByAgent(AgentEntity agentEntity)
        {
            // Clears any flee state so the civilian comes back with walk values after respawning.
            m_Animator.Play("Idle");
            m_CivilianContext.CivilianSpeed = 0.5f;
            m_IsRunning = false;
            // As for buildings, a tie picks the right snap point.
            float distanceWithLeftSnapPos  = Vector3.Distance(transform.position, agentEntity.LeftSnapPosition.position);
            float distanceWithRightSnapPos = Vector3.Distance(transform.position, agentEntity.RightSnapPosition.position);

            if (distanceWithLeftSnapPos < distanceWithRightSnapPos)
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

    class CivilianContext : IContext
    {
        public CivilianEntity   CivilianEntity;
        public CivilianSpawner  ParentSpawner;
        public Vector3          Destination;
        public float            CivilianSpeed;
    }

    class GetRandomPosInArea : ActionNode
    {

        protected CivilianContext Context { get { return base.Context as CivilianContext; } }

        /// <summary>
        /// Picks a new destination, turns the civilian to face it and succeeds in the same frame.
        /// </summary>
        protected override IEnumerator OnRun()
        {
            Context.Destination = Context.ParentSpawner.GetRandomPosInArea();
            Context.CivilianEntity.transform.LookAt(Context.Destination);
            Success();
            yield break;
        }
    }

    class MoveToPositionInArea: ActionNode
    {

        protected CivilianContext Context { get { return base.Context as CivilianContext; } }

        protected override IEnumerator OnRun()
        {
            // MoveTowards never overshoots, so the loop ends within 0.1 units; at speed 0.5 and
            // 0.02 s per frame the civilian moves 0.01 units per frame, so a 3-unit leg takes
            // about 300 frames.
            while (Vector3.Distance(Context.CivilianEntity.transform.position, Context.Destination) > 0.1f)
            {
                Context.CivilianEntity.transform.position =
                    Vector3.MoveTowards(Context.CivilianEntity.transform.position,
                                        Context.Destination,
                                        Context.CivilianSpeed * Time.deltaTime);

                // Holds the remaining heading, which the base class draws as a gizmo.
                Context.CivilianEntity.MoveDirection =
                    (Context.Destination - Context.CivilianEntity.transform.position).normalized;

                yield return null;
            }
            Success();
        }
    }

}
