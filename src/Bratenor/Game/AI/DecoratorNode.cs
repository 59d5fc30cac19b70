/*
 * Wraps one child behind an optional gate. If LaunchCondition is set and returns false, the node
 * fails without running the child. Otherwise it runs the child and copies the child's result.
 */
using System;
using System.Collections;

namespace Bratenor.Game.AI
{
    public sealed class DecoratorNode : ActionNode
    {
        public ActionNode Child;
        public Func<bool> LaunchCondition;

        public DecoratorNode() { }

        public override void OnUpdate()
        {
            Child.OnUpdate();
        }

        protected override IEnumerator OnRun()
        {
            if (LaunchCondition != null && !LaunchCondition())
            {
                Failed();
                yield break;
            }

            yield return Child.Run(Context);
            // Anything other than SUCCESS counts as failure, including a child left RUNNING when
            // its coroutine ends.
            if (Child.Status == NodeStatus.SUCCESS)
            {
                Success();
            }

            else
            {
                Failed();
            }
        }
    }
}
