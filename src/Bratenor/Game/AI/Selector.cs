/*
 * Selector runs children in list order and succeeds at the first one that reports SUCCESS. It
 * fails only after every child has run without success, so an empty list fails at once.
 * RandomSelector applies Children.Shuffle in OnStart, so whatever that does to the list happens
 * before OnRun iterates it.
 */
using System.Collections;

using Bratenor.Game.Utility;

namespace Bratenor.Game.AI
{
    public class Selector : CompositorNode
    {
        public Selector() { }

        protected override IEnumerator OnRun()
        {
            foreach (var child in Children)
            {
                ActiveNode = child;
                yield return ActiveNode.Run(Context);
                if (ActiveNode.Status == NodeStatus.SUCCESS)
                {
                    Success();
                    yield break;
                }
            }

            Failed();
        }
    }

    public class RandomSelector : Selector
    {
        public RandomSelector() { }

        protected override void OnStart()
        {
            base.OnStart();
            Children.Shuffle();
        }

        protected override IEnumerator OnRun()
        {
            yield return base.OnRun();
        }
    }
}
