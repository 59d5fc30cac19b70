/*
 * Abstract base for eatable entities. Awake clears IsDead, caches the Collider and GulpBehaviour,
 * then calls OnSpawned, so subclass setup can already use them. OnEaten sets IsDead, and Respawn
 * is left for subclasses to fill in.
 */
using UnityEngine;
using Bratenor.Game.Pool;
using Bratenor.Game.Signal;
using Bratenor.Game.Core;


namespace Bratenor.Gulp.Game
{
    public abstract class GameEntityBase : MonoBehaviour, IRespawnable
    {
        public enum Entity
        {
            AGENT, CIVILIAN, OTHER
        };

        public abstract Entity EntityType { get; }
        
        public bool      IsDead { get; set; }
        public Collider  Collider { get; private set; }
        public GulpBehaviour GulpBehaviour { get; private set; }
        [SerializeField]
        public int       Bounty;
        public int       Level;
        public Vector3   MoveDirection;
        /// <summary>
        /// Uses the collider's horizontal centre but the transform's height; for example, a bounds
        /// centre of (2,1,3) with transform y of 0 gives (2,0,3).
        /// </summary>
        public Vector3   CPosition { get { return new Vector3(Collider.bounds.center.x, transform.position.y, Collider.bounds.center.z); } }
        

        protected virtual void OnSpawned()
        {
        }

        protected virtual void OnEntityEat(GameEntityBase entity)
        {

        }

        public virtual void OnEaten(AgentEntity eatenBy)
        {
            IsDead = true;
        }

        public virtual void Respawn()
        {
        }

        private void Awake() 
        {
            IsDead = false;
            Collider = GetComponent<Collider>();
            GulpBehaviour = GetComponent<GulpBehaviour>();
            OnSpawned();
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            // A unit MoveDirection draws a 5-unit line.
            Gizmos.DrawLine(transform.position, transform.position + MoveDirection* 5);
        }

    }
}
