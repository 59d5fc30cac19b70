/*
 * Runs a computer-controlled agent through two behaviour trees: one for movement and one for the
 * sensor. ResetBehaviours rebuilds both trees and their contexts. Each tree runs as a coroutine
 * once the GameStarted signal arrives, or straight away on Respawn. A child SensorDetectEntity
 * raises found, bigger-found and lost events. These write TargetEntity and BiggerEntity into the
 * shared movement context, and the tree's conditions read them to choose between chasing food,
 * fleeing, or wandering. When eaten, the agent drops its sensor handlers and stops moving. It then
 * emits BotDead, saves its transform for the next Respawn, and attaches itself to the eater's
 * nearer snap point.
 */
namespace Bratenor.Gulp.Game
{
    using System.Collections.Generic;
    using UnityEngine;
    using Bratenor.Game.AI;
    using Bratenor.Game.Core;
    using Bratenor.Game.Signal;
    public class AIAgentEntity : AgentEntity, ISignal
    {
        /// <summary>
        /// World bounds that every movement task clamps its goal to. The value is copied into each
        /// new AIAgentContext, so a change only takes effect after the next ResetBehaviours.
        /// </summary>
        public Collider CityBounds;

        /// <summary>
        /// Weighted options that SensorAlertness picks from to set the sensor radius and how long
        /// it is held.
        /// </summary>
        public List<SensorSettings> AlertnessInfoList;
        /// <summary>
        /// State shared by the sensor event handlers and the movement tasks. The tree's lambdas
        /// read this field on every call, so after ResetBehaviours replaces it they see the new
        /// instance.
        /// </summary>
        [SerializeField] private AIAgentContext m_Context;
        private SensorContext m_SensorContext;
        private ActionNode m_MovementBehaviour;
        private ActionNode m_SensorBehaviour;
        private Vector3 m_CameraPosition;
        private SensorDetectEntity m_SensorDetectEntity;
        /// <summary>
        /// This handle is kept so that OnEaten can stop only the movement tree. The sensor handle
        /// is stored the same way.
        /// </summary>
        private Coroutine m_MovementRoutine;
        private Coroutine m_SensorRoutine;
        private Rigidbody m_RigidBody;
        /// <summary>
        /// These four fields hold the transform that Respawn restores. They are first set at spawn
        /// and then overwritten in OnEaten with the pose at the moment of being eaten.
        /// </summary>
        private Vector3 m_InitialScale;
        private Vector3 m_InitialPosition;
        private Quaternion m_InitialRotation;
        private Transform m_InitialParent;

        public override GameEntityBase.Entity EntityType { get { return GameEntityBase.Entity.AGENT; } }

        protected override void OnSpawned()
        {
            base.OnSpawned();

            // Uses 4 directly instead of reading the transform. This matches the level-1 size in
            // AgentEntity.LevelUp, where 4 + (1 - 1) * 2 = 4.
            m_InitialScale = Vector3.one * 4;
            m_InitialPosition = transform.position;
            m_InitialRotation = transform.rotation;
            m_InitialParent = transform.parent;

            // The integer overload of Random.Range excludes its maximum, so the starting yaw is a
            // whole number of degrees from 0 to 359.
            transform.rotation = Quaternion.Euler(0.0f, Random.Range(0, 360), 0);
            m_SensorDetectEntity = GetComponentInChildren<SensorDetectEntity>();
            m_RigidBody = GetComponent<Rigidbody>();

            // This must come after the sensor lookup above, because ResetBehaviours calls
            // ResetSensor on it before anything else.
            ResetBehaviours();
        }

        public override void OnEaten(AgentEntity eatenBy)
        {
            base.OnEaten(eatenBy);

            if (m_SensorDetectEntity != null)
            {
                m_SensorDetectEntity.EntityFound               -= OnEntityFound;
                m_SensorDetectEntity.BiggerEntityFound -= OnBiggerEntityFound;
                m_SensorDetectEntity.EntityLost        -= OnEntityLost;
            }

            // Only the movement coroutine is stopped here; the sensor routine keeps cycling its
            // radius.
            StopCoroutine(m_MovementRoutine);

            // Clearing both slots means no reference to a former target survives into the next
            // life.
            m_Context.BiggerEntity = null;
            m_Context.TargetEntity = null;

            Singleton<Signal>.Instance.Emit(SignalIdentifiers.Bot.BotDead, this);

            // The pose is captured before GetCapturedByAgent reparents the agent. Respawn
            // therefore brings it back at the size, place and parent it had when eaten.
            m_InitialScale = transform.localScale;
            m_InitialPosition = transform.position;
            m_InitialRotation = transform.rotation;
            m_InitialParent = transform.parent;

            // This must run after the snapshot above, since it changes the parent and zeroes the
            // local position.
            GetCapturedByAgent(eatenBy);
        }

        protected override void LevelUp()
        {
            // base.LevelUp rescales this agent, which would also stretch the child detector. The
            // world position is saved so it can be restored afterwards. The local scale is set to
            // 2 divided by the parent's x scale so the detector keeps a world size of about 2. For
            // example, a parent scale of 6 gives a local scale of 0.333, which is 2 in world
            // units.
            var detectorPosition = m_SensorDetectEntity.transform.position;
            base.LevelUp();
            m_SensorDetectEntity.transform.localScale = Vector3.one / transform.localScale.x * 2;
            m_SensorDetectEntity.transform.position   = detectorPosition;
        }

        public override void Respawn()
        {
            // Restores the transform and reactivates the object before the trees restart. This
            // lets the first tick of the tasks see the restored position.
            base.Respawn();
            Animator.SetBool("isDead", false);
            transform.parent   = m_InitialParent;
            transform.localScale = m_InitialScale;
            transform.rotation = m_InitialRotation;
            transform.position = m_InitialPosition;
            IsDead             = false;
            gameObject.SetActive(true);

            Singleton<Signal>.Instance.Emit(SignalIdentifiers.Bot.BotRespawned, this);

            if (m_SensorDetectEntity != null)
            {
                // Re-subscribes the handlers that OnEaten removed.
                m_SensorDetectEntity.EntityFound               += OnEntityFound;
                m_SensorDetectEntity.BiggerEntityFound += OnBiggerEntityFound;
                m_SensorDetectEntity.EntityLost        += OnEntityLost;
            }

            ResetBehaviours();

            // Unlike the first spawn, which waits for GameStarted, a respawned agent starts both
            // trees immediately.
            m_MovementRoutine = StartCoroutine(m_MovementBehaviour.Run(m_Context));
            m_SensorRoutine = StartCoroutine(m_SensorBehaviour.Run(m_SensorContext));

            // Turns back on the collider and interpolation that GetCapturedByAgent switched off.
            Animator.enabled                     = true;
            Collider.enabled                     = true;
            m_RigidBody.interpolation            = RigidbodyInterpolation.Interpolate;
            Animator.SetBool("AgentMoving", true);
        }

        // ================== Entity Event Listeners =============================
        private void OnEntityLost(GameEntityBase detectedEntity)
        {
            // Each slot is checked on its own, so a lost entity is dropped from whichever slot
            // holds it.
            if (detectedEntity == m_Context.TargetEntity)
            {
                m_Context.TargetEntity = null;
            }

            if (detectedEntity == m_Context.BiggerEntity)
            {
                m_Context.BiggerEntity = null;
            }
        }

        private void OnEntityFound(GameEntityBase detectedEntity)
        {
            // Any current target is overwritten, so the most recent detection wins.
            m_Context.TargetEntity = detectedEntity;
        }

        private void OnBiggerEntityFound(GameEntityBase detectedEntity)
        {
            m_Context.BiggerEntity = detectedEntity;
        }
        // ===============================================================

        private void OnEnable()
        {
            // The trees start on GameStarted. Both GameOver and TimeUp run the same stop handler.
            Singleton<Signal>.Instance.Register<GamePlayInfo>(SignalIdentifiers.GamePlay.GameStarted, this, OnGameStarted);
            Singleton<Signal>.Instance.Register(SignalIdentifiers.GamePlay.GameOver,                   this, OnGameOver);
            Singleton<Signal>.Instance.Register(SignalIdentifiers.Player.TimeUp,                   this, OnGameOver);
        }

        private void OnDisable()
        {
            // The Signal singleton can already be gone during teardown; in that case unregistering
            // is skipped.
            if (Singleton<Signal>.Instance == null) return;

            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.GamePlay.GameStarted, this);
            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.GamePlay.GameOver,   this);
            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.Player.TimeUp,   this);
        }

        private void Update()
        {
            // The trees are only ticked while the agent is alive and after ResetBehaviours has
            // built them.
            if (!IsDead && m_MovementBehaviour != null && m_SensorBehaviour != null)
            {
                m_MovementBehaviour.OnUpdate();
                m_SensorBehaviour.OnUpdate();
            }

            // AnythingToEat and AnyBiggerEntity already treat a dead entity as absent. Clearing
            // the slots here also releases the references.
            if (m_Context.TargetEntity != null && m_Context.TargetEntity.IsDead)
            {
                m_Context.TargetEntity = null;
            }

            if (m_Context.BiggerEntity != null && m_Context.BiggerEntity.IsDead)
            {
                m_Context.BiggerEntity = null;
            }
        }

        /// <summary>
        /// Called by SensorAlertness each cycle with the radius it picked.
        /// </summary>
        public void SetSensorRadius(float reqRadius)
        {
            m_SensorDetectEntity.SetRadius(reqRadius);
        }


        private void OnGameStarted(GamePlayInfo gamePlayInfo)
        {
            // Relies on ResetBehaviours having already built the trees during OnSpawned.
            this.m_MovementRoutine = StartCoroutine(m_MovementBehaviour.Run(m_Context));
            this.m_SensorRoutine = StartCoroutine(m_SensorBehaviour.Run(m_SensorContext));
            Animator.SetBool("AgentMoving", true);
        }

        private void OnGameOver()
        {
            Animator.SetBool("AgentMoving", false);
            // This stops every coroutine on this component. That includes both trees and
            // AgentEntity's Eat and scaling routines, because they run on the same MonoBehaviour.
            StopAllCoroutines();
        }

        private void GetCapturedByAgent(AgentEntity agentEntity)
        {
            Animator.SetBool("AgentMoving", false);
            Animator.SetBool("isDead", true);
            // Switching the collider off stops this agent from triggering any more eats while it
            // is carried. Respawn re-enables both the collider and interpolation.
            Collider.enabled          = false;
            m_RigidBody.interpolation = RigidbodyInterpolation.None;

            float distanceWithLeftSnapPos  = Vector3.Distance(transform.position, agentEntity.LeftSnapPosition.position);
            float distanceWithRightSnapPos = Vector3.Distance(transform.position, agentEntity.RightSnapPosition.position);

            // Attaches to whichever snap point is nearer; a tie goes to the right one. For
            // example, with the left at 3.2 and the right at 2.9, the agent uses the right point.
            if (distanceWithLeftSnapPos < distanceWithRightSnapPos)
            {
                transform.SetParent(agentEntity.LeftSnapPosition);
            }
            else
            {
                transform.SetParent(agentEntity.RightSnapPosition);
            }

            // A zero local position puts the agent exactly on the chosen snap transform, so it
            // follows the eater from then on.
            transform.localPosition = Vector3.zero;
        }

        private void ResetBehaviours()
        {
            // Resetting the sensor and setting its Owner before subscribing means the sensor
            // reports on behalf of this agent.
            m_SensorDetectEntity.ResetSensor();
            m_SensorDetectEntity.Owner         =  this;
            if (m_SensorDetectEntity != null)
            {
                m_SensorDetectEntity.EntityFound               += OnEntityFound;
                m_SensorDetectEntity.BiggerEntityFound += OnBiggerEntityFound;
                m_SensorDetectEntity.EntityLost        += OnEntityLost;
            }
            // A fresh context drops any target or bigger entity left from before.
            m_Context = new AIAgentContext
            {
                Owner      = this,
                CityBounds = this.CityBounds,
            };

            m_SensorContext = new SensorContext
            {
                Owner           = this,
                SensorSettings  = AlertnessInfoList,
            };

            // The Repeater keeps re-running the root Selector. The inner Selector first tries
            // chasing, which only launches while there is food, and then fleeing, which only
            // launches while a bigger entity is present. Because chasing is listed first, it is
            // tried before fleeing when both apply. Only when neither applies does the Sequence
            // pick a random point and walk to it. Each wander step fails as soon as food or a
            // threat appears, so the next repeat can switch to chasing or fleeing.
            m_MovementBehaviour = new Repeater
            {
                Child = new Selector
                {
                    new Selector
                        {
                            new DecoratorNode
                            {
                                Child          = new MoveToEntity
                                {
                                    FailCondition = () => !m_Context.AnythingToEat
                                },
                                LaunchCondition = () => m_Context.AnythingToEat == true
                            },

                            new DecoratorNode
                            {
                                Child = new SaveMyAss
                                {
                                    FailCondition = () => !m_Context.AnyBiggerEntity
                                },
                                LaunchCondition = () => m_Context.AnyBiggerEntity == true
                            },
                        },
                        // If nothing to eat, Get a random position in the city, and move to it.
                        new Sequence
                        {
                            new DecoratorNode
                            {
                                Child = new GetRandomPosition
                                {
                                    FailCondition = () => m_Context.AnythingToEat || m_Context.AnyBiggerEntity == true
                                }
                            },
                            new DecoratorNode
                            {
                                Child = new MoveToPosition
                                {
                                    FailCondition = () => m_Context.AnythingToEat || m_Context.AnyBiggerEntity == true
                                }
                            }
                        }
                }

            };

            // Repeating SensorAlertness means each cycle draws a new radius and duration.
            m_SensorBehaviour = new Repeater
            {
                Child = new SensorAlertness { }
            };
        }
    }
}
