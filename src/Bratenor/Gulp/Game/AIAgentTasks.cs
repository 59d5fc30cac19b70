/*
 * Defines the movement context and the leaf tasks of the AI movement tree. AIAgentContext is their
 * shared state: sensor events fill TargetEntity and BiggerEntity, GetRandomPosition writes
 * MovePosition, and MoveToPosition reads it. Each moving task moves the owner's Rigidbody by Speed
 * times deltaTime per frame and keeps the agent's own height. Each also sets MoveDirection, which
 * AgentEntity uses for facing. A task stops when its goal is reached, when its loop condition
 * lapses, or when Status becomes FAILURE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bratenor.Game.AI;
using Bratenor.Game.Signal;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Bratenor.Gulp.Game
{
    [Serializable]
    class AIAgentContext : IContext
    {
        public AIAgentEntity Owner { get; set; }
        public GameEntityBase TargetEntity { get; set; }
        public GameEntityBase BiggerEntity { get; set; }

        /// <summary>
        /// Only a live target counts, so a target that dies ends MoveToEntity's loop even before
        /// Update clears the slot.
        /// </summary>
        public bool AnythingToEat { get { return TargetEntity != null && !TargetEntity.IsDead; } }
        public bool AnyBiggerEntity { get { return BiggerEntity != null && !BiggerEntity.IsDead; } }
        public Vector3 MovePosition { get; internal set; }
        public Collider CityBounds { get; internal set; }
    }

    class MoveToPosition : Task<AIAgentContext>
    {
        protected override IEnumerator OnRun()
        {
            var rigidbody = Context.Owner.GetComponent<Rigidbody>();
            // The loop ends once the agent is within 0.01 units of the goal.
            while (Vector3.Distance(Context.Owner.transform.position, Context.MovePosition) > 0.01f)
            {
                if (Status == NodeStatus.FAILURE)
                    yield break;

                // The limits are inset by the owner's collider half-extents so the whole body
                // stays inside the city. For example, with a city spanning -50 to 50 in x and an
                // extent of 3, the goal's x is clamped to the range -47 to 47.
                var minX = Context.CityBounds.bounds.min.x + Context.Owner.Collider.bounds.extents.x;
                var maxX = Context.CityBounds.bounds.max.x - Context.Owner.Collider.bounds.extents.x;
                var minZ = Context.CityBounds.bounds.min.z + Context.Owner.Collider.bounds.extents.z;
                var maxZ = Context.CityBounds.bounds.max.z - Context.Owner.Collider.bounds.extents.z;

                var x = Mathf.Clamp(Context.MovePosition.x, minX, maxX);
                var z = Mathf.Clamp(Context.MovePosition.z, minZ, maxZ);

                Context.MovePosition = new Vector3(x, Context.MovePosition.y, z);
                // MoveTowards never overshoots, so the last step lands exactly on the goal. At a
                // Speed of 10 and 0.016 seconds per frame, each step is 0.16 units.
                var newPos = Vector3.MoveTowards(Context.Owner.transform.position, Context.MovePosition, Context.Owner.Speed * Time.deltaTime);
                Context.Owner.MoveDirection = (Context.MovePosition - Context.Owner.transform.position).normalized;
                rigidbody.MovePosition(newPos);
                yield return null;
            }
            Success();
        }
    }

    class GetRandomPosition : Task<AIAgentContext>
    {
        protected override IEnumerator OnRun()
        {
            // Picks a point within 40 units of the current x/z position, then clamps it inside the
            // city in the same way MoveToPosition does.
            var randPos = Random.insideUnitCircle * 40;
            randPos += new Vector2(Context.Owner.transform.position.x, Context.Owner.transform.position.z);

            Context.MovePosition = new Vector3(randPos.x, Context.Owner.transform.position.y, randPos.y);

            var x = Mathf.Clamp(Context.MovePosition.x, Context.CityBounds.GetComponent<Collider>().bounds.min.x + Context.Owner.Collider.bounds.extents.x,
                                                            Context.CityBounds.GetComponent<Collider>().bounds.max.x - Context.Owner.Collider.bounds.extents.x);
            var z = Mathf.Clamp(Context.MovePosition.z, Context.CityBounds.GetComponent<Collider>().bounds.min.z + Context.Owner.Collider.bounds.extents.z,
                                                            Context.CityBounds.GetComponent<Collider>().bounds.max.z - Context.Owner.Collider.bounds.extents.z);

            Context.MovePosition = new Vector3(x, Context.Owner.transform.position.y, z);
            // Completes within the same call, without waiting a frame.
            Success();
            yield break;
        }
    }

    class MoveToEntity : Task<AIAgentContext>
    {
        protected override IEnumerator OnRun()
        {
            var rigidbody = Context.Owner.GetComponent<Rigidbody>();
            while (Context.AnythingToEat)
            {

                // On arriving within 0.01 units, the task returns without reaching the Success
                // call below.
                if (Vector3.Distance(Context.Owner.transform.position, Context.TargetEntity.transform.position) < 0.01f)
                {
                    yield break;
                }

                if (Status == NodeStatus.FAILURE)
                    yield break;

                // Aims at the target's CPosition in x and z but keeps the owner's own y, so the
                // chase stays on the ground plane.
                var targetPos = new Vector3(Context.TargetEntity.CPosition.x, Context.Owner.transform.position.y, Context.TargetEntity.CPosition.z);
                var newPos = Vector3.MoveTowards(Context.Owner.transform.position, targetPos, Context.Owner.Speed * Time.deltaTime);
                Context.Owner.MoveDirection = (targetPos - Context.Owner.transform.position).normalized;
                rigidbody.MovePosition(newPos);
                yield return null;
            }
            Success();
        }
    }

    class SaveMyAss : Task<AIAgentContext>
    {
        protected override IEnumerator OnRun()
        {
            var rigidbody = Context.Owner.GetComponent<Rigidbody>();
            while (Context.AnyBiggerEntity)
            {

                if (Status == NodeStatus.FAILURE)
                    yield break;

                // Points directly away from the bigger entity.
                Context.Owner.MoveDirection = (Context.Owner.transform.position - Context.BiggerEntity.transform.position).normalized;

                // Moves toward a point one unit along the escape direction, so a single step never
                // exceeds one unit.
                var newPos = Vector3.MoveTowards(Context.Owner.transform.position, Context.Owner.transform.position + Context.Owner.MoveDirection, Context.Owner.Speed * Time.deltaTime);

                var minX = Context.CityBounds.bounds.min.x + Context.Owner.Collider.bounds.extents.x;
                var maxX = Context.CityBounds.bounds.max.x - Context.Owner.Collider.bounds.extents.x;
                var minZ = Context.CityBounds.bounds.min.z + Context.Owner.Collider.bounds.extents.z;
                var maxZ = Context.CityBounds.bounds.max.z - Context.Owner.Collider.bounds.extents.z;

                // The clamp stops the agent at the city edge, and movement along the other axis
                // continues, so a cornered agent slides along the wall.
                var x = Mathf.Clamp(newPos.x, minX, maxX);
                var y = Context.Owner.transform.position.y;
                var z = Mathf.Clamp(newPos.z, minZ, maxZ);
                rigidbody.MovePosition(new Vector3(x, y, z));
                yield return null;
            }
            Success();
        }
    }
}
