/*
 * Runs one child and reports the opposite result. If the child ends with neither SUCCESS nor
 * FAILURE, for example still RUNNING, no branch matches and this node stays RUNNING.
 */
using System.Collections;

namespace Bratenor.Game.AI
{
    public sealed class Inverter : ActionNode
    {
        public ActionNode Child;

        public Inverter() { }

        protected override IEnumerator OnRun()
        {
            yield return Child.Run(Context);

            if (Child.Status == NodeStatus.FAILURE)
            {
                Success();
                yield break;
            }

            if (Child.Status == NodeStatus.SUCCESS)
            {
                Failed();
                yield break;
            }
        }

        public override void OnUpdate()
        {
            Child.OnUpdate();
        }
    }
}
