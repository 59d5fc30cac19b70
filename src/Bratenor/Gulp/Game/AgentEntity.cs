/*
 * Shared base class for agents, handling eating, scoring, level-ups and facing. OnTriggerStay
 * starts the process: an overlapping live entity of lower Level is told it was eaten and then
 * passed to OnEntityEat. OnEntityEat adds the entity's Bounty to Score, fills the progress bar,
 * and calls LevelUp once the running threshold is reached. Eaten buildings, vehicles, civilians
 * and AI agents are queued in capturedEntities for an Eat coroutine, and isEating keeps that
 * coroutine to one at a time. Eat waits, swells the agent, shrinks each queued entity into
 * SnapPosition, and then scales the agent back down.
 */
using System.Collections;
using System.Collections.Generic;
using Bratenor.Game.Signal;
using UnityEngine;
using UnityEngine.UI;

namespace Bratenor.Gulp.Game
{
    public abstract class AgentEntity : GameEntityBase, ISignal
    {
        public string Title;

        public float Speed = 10;
        public int Score = 0;
        public Image ProgressBar;
        public Image ScoreBoardPointer;
        public Color BotColor;
        public GameObject Crown;

        public Transform LeftSnapPosition;
        public Transform RightSnapPosition;
        public Transform SnapPosition;

        protected Animator Animator { get; private set; }
        protected Rigidbody Rigidbody { get; private set; }

        protected Coroutine EatEffect;

        /// <summary>
        /// CurrLevelScore is the number of points the next level costs, and TotalScoreForLevelUp is
        /// the cumulative Score that triggers it. Starting from 5 and 10, the thresholds go 5, 15,
        /// 35, 75, 115 and so on. The cost doubles from 10 to 20 to 40 and then stays at 40.
        /// </summary>
        private float CurrLevelScore = 10;
        private float TotalScoreForLevelUp = 5;
        private bool isEating;

        private List<GameEntityBase> capturedEntities = new List<GameEntityBase>();
        private Vector3 initialScale;

        public override Entity EntityType { get { return Entity.AGENT; } }

        protected virtual void LevelUp()
        {
            // Level and the threshold still advance past 26, but the early return below stops any
            // further resizing, speed increases or bounty increases.
            Level += 1;
            TotalScoreForLevelUp = TotalScoreForLevelUp + CurrLevelScore;
            if (Level == 26 && ProgressBar != null)
                ProgressBar.gameObject.SetActive(false);
            if (Level > 26)
                return;
            // The size is 4 + (Level - 1) * 2 on every axis. Level 2 gives 6 and level 26 gives
            // 54, which is the largest size reached.
            transform.localScale = new Vector3(4 + (Level - 1) * 2, 4 + (Level - 1) * 2, 4 + (Level - 1) * 2);
            initialScale = transform.localScale;
            // Stored as the size that ScaleDown returns the agent to after a meal.
            Speed += 0.6f;
            if (ProgressBar != null)
                ProgressBar.fillAmount = 0;
            if (CurrLevelScore < 40)
                CurrLevelScore *= 2;
            Bounty += 5;
            Bratenor.Game.Signal.Signal.Instance.Emit<AgentEntity>(SignalIdentifiers.Player.LevelUp, this);
        }

        protected override void OnSpawned()
        {
            // Cached here so that Eat, Respawn and derived classes can use them.
            Animator = GetComponent<Animator>();
            Rigidbody = GetComponent<Rigidbody>();

            base.OnSpawned();
            isEating = false;
        }

        public override void OnEaten(AgentEntity eatenBy)
        {
            base.OnEaten(eatenBy);

            // If this agent is eaten in the middle of a meal, the entities it had queued are
            // hidden at once instead of being animated.
            if (isEating)
            {
                foreach (var entity in capturedEntities)
                {
                    entity.gameObject.SetActive(false);
                }
                capturedEntities.Clear();
            }
        }

        protected override void OnEntityEat(GameEntityBase entity)
        {
            base.OnEntityEat(entity);
            // Only these types are queued for the swallow animation; every eaten entity still adds
            // its Bounty to Score.
            if (entity is BuildingEntity || entity is VehicleEntity || entity is CivilianEntity || entity is AIAgentEntity)
            {
                capturedEntities.Add(entity);

                // Entities eaten while a meal is already in progress join the current batch rather
                // than starting another coroutine.
                if (!isEating)
                    EatEffect = StartCoroutine(Eat());
            }
            Score += entity.Bounty;
            if (ProgressBar != null)
                ProgressBar.fillAmount += entity.Bounty / CurrLevelScore;

            // LevelUp is called at most once per eat, even if a large bounty passes several
            // thresholds.
            if (Score >= TotalScoreForLevelUp)
                LevelUp();
        }

        public override void Respawn()
        {
            base.Respawn();
            isEating = false;
        }

        private IEnumerator Eat()
        {
            isEating = true;

            // Waits three seconds before swelling, which gives more entities time to join the
            // batch.
            yield return new WaitForSeconds(3f);

            float elapsedTime = 0;
            initialScale = transform.localScale;
            // The swell target is 7/6 of the current scale; for example, 6 becomes 7.
            Vector3 bigScale = initialScale + new Vector3((initialScale.x) / 6, (initialScale.y) / 6, (initialScale.z) / 6);

            while (elapsedTime < 1)
            {
                if (IsDead)
                {
                    break;
                }

                // The counter reaches 1 after about a third of a second. Because each frame lerps
                // from the current scale with a growing t, the swell eases out.
                elapsedTime += 3 * Time.deltaTime;
                transform.localScale = Vector3.Lerp(transform.localScale, bigScale, elapsedTime);
                yield return null;
            }

            // Swallowing starts even when the loop above ended early because the agent died.
            MoveEntitiesInsidePlayer();

            if (Animator.GetBool("canAbsorb"))
            {
                Animator.SetTrigger("Absorb");
            }
        }

        private IEnumerator ScaleDown()
        {
            float elapsedTime = 0;
            while (elapsedTime < 1)
            {
                if (IsDead)
                {
                    break;
                }
                elapsedTime += 3 * Time.deltaTime;
                // Returns the agent to the initialScale recorded when Eat began, or by a LevelUp
                // that happened since then.
                transform.localScale = Vector3.Lerp(transform.localScale, initialScale, elapsedTime);
                yield return null;
            }
        }

        private void MoveEntitiesInsidePlayer()
        {
            foreach (var entity in capturedEntities)
            {
                // If the agent dies partway through, the remaining entities are not animated, but
                // the list is still cleared below.
                if (IsDead)
                {
                    break;
                }
                StartCoroutine(EntityDisappear(entity));
            }
            capturedEntities.Clear();
            isEating = false;
            StartCoroutine(ScaleDown());
        }

        private IEnumerator EntityDisappear(GameEntityBase entity)
        {
            float elapsedTime = 0;
            var initialEntityScale = entity.transform.localScale;
            var initialPos = entity.transform.position;

            while (elapsedTime < 1)
            {
                // Each entity shrinks to zero while moving into SnapPosition over about a quarter
                // of a second, and is then deactivated.
                elapsedTime += 4 * Time.deltaTime;
                entity.transform.localScale = Vector3.Lerp(initialEntityScale, Vector3.zero, elapsedTime);
                entity.transform.position = Vector3.Lerp(initialPos, SnapPosition.position, elapsedTime);
                yield return null;
            }

            entity.gameObject.SetActive(false);
        }

        void LateUpdate()
        {
            // Keeps the current facing while the move direction is zero.
            if (MoveDirection == Vector3.zero)
                return;

            transform.forward = MoveDirection;
        }

        void OnTriggerStay(Collider other)
        {
            var otherAgent = other.GetComponent<GameEntityBase>();
            if (otherAgent != null && !otherAgent.IsDead)
            {
                // Only an entity of strictly lower Level can be eaten, and only during GamePlay,
                // so agents of equal Level pass through each other. The victim's OnEaten runs
                // before this agent scores.
                if (otherAgent.Level < Level && Director.Instance.CurrentGameState == Director.GameState.GamePlay)
                {
                    otherAgent.OnEaten(this);
                    OnEntityEat(otherAgent);
                }
                else
                {
                    return;
                }
            }
        }
    }
}
