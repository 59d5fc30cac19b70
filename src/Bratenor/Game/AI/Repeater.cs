/*
 * Restarts its child every time the child finishes and ignores the child's result. The loop has no
 * exit, so Run completes only if the coroutine is stopped from outside.
 */
using System.Collections;

namespace Bratenor.Game.AI
{
    public sealed class Repeater : ActionNode
    {
        public ActionNode Child;

        public Repeater() { }

        protected override IEnumerator OnRun()
        {
            while (true)
            {
                yield return Child.Run(Context);
            }
        }

        public override void OnUpdate()
        {
            Child.OnUpdate();
        }
    }
}
