/*
 * Base for leaf actions with a typed context. Context casts the stored IContext to T. Each
 * OnUpdate fails the node while it is RUNNING once FailCondition returns true.
 */
using System;

namespace Bratenor.Game.AI
{
    public abstract class Task<T> : ActionNode where T : IContext
    {
        public Func<bool> FailCondition;

        protected Task() { }

        protected T Context
        {
            get { return (T)base.Context; }
        }

        public override void OnUpdate()
        {
            if (Status == NodeStatus.RUNNING && FailCondition != null && FailCondition())
            {
                Failed();
            }
        }
    }
}
