/*
 * Runs its child again and again until the child ends with FAILURE. An optional LaunchCondition,
 * checked in OnStart, can fail the node before the loop starts.
 */
using System;
using System.Collections;

namespace Bratenor.Game.AI
{
    public sealed class RepeatUntilFail : ActionNode
    {
        public ActionNode Child;
        public Func<bool> LaunchCondition;

        public RepeatUntilFail() { }

        protected override void OnStart()
        {
            base.OnStart();
            if (LaunchCondition != null && !LaunchCondition())
            {
                Failed();
            }
        }

        protected override IEnumerator OnRun()
        {
            // Run calls OnStart before OnRun, so a Failed() there makes this test false and the
            // child never runs. When the loop ends because the child failed, this node's own
            // Status is left RUNNING.
            while (Status == NodeStatus.RUNNING)
            {
                yield return Child.Run(Context);
                if (Child.Status == NodeStatus.FAILURE)
                    yield break;
            }
        }

        public override void OnUpdate()
        {
            Child.OnUpdate();
        }
    }
}
