/*
 * Runs children in list order and fails at the first child that ends with FAILURE. It succeeds
 * after all children have run, so an empty list succeeds at once, and a child left RUNNING does
 * not stop the sequence.
 */
using System.Collections;

namespace Bratenor.Game.AI
{
    public class Sequence : CompositorNode
    {
        public Sequence() { }

        protected override IEnumerator OnRun()
        {
            foreach (var child in Children)
            {
                ActiveNode = child;
                yield return ActiveNode.Run(Context);
                if (ActiveNode.Status == NodeStatus.FAILURE)
                {
                    Failed();
                    yield break;
                }
            }

            Success();
        }
    }
}
