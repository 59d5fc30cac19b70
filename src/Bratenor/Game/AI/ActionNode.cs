/*
 * Base for behaviour-tree nodes. Run stores the context, marks the node RUNNING, calls OnStart,
 * yields OnRun as a nested coroutine, then calls OnEnd. Subclasses end a run through Success or
 * Failed, and OnUpdate is a per-frame hook. If neither result method is called, Status stays
 * RUNNING after Run ends.
 */
using System.Collections;
using UnityEngine;

namespace Bratenor.Game.AI
{
    public abstract class ActionNode
    {
        protected ActionNode() { }

        public NodeStatus Status { get; private set; }

        protected IContext Context { get; set; }

        public virtual void OnUpdate() { }

        protected virtual void OnStart() { }

        protected virtual void OnEnd() { }

        protected virtual IEnumerator OnRun() { yield break; }

        public IEnumerator Run(IContext context)
        {
            Context = context;
            Status = NodeStatus.RUNNING;
            OnStart();
            yield return OnRun();
            OnEnd();
        }

        protected void Success()
        {
            Status = NodeStatus.SUCCESS;
        }

        protected void Failed()
        {
            Status = NodeStatus.FAILURE;
        }
    }
}
