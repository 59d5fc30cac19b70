/*
 * Runs one child to the end and then reports SUCCESS, whatever the child's result. OnUpdate is
 * forwarded to the child.
 */
using System.Collections;

namespace Bratenor.Game.AI
{
    public sealed class Succeeder : ActionNode
    {
        public ActionNode Child;

        public Succeeder() { }

        protected override IEnumerator OnRun()
        {
            yield return Child.Run(Context);

            Success();
        }

        public override void OnUpdate()
        {
            Child.OnUpdate();
        }
    }
}
