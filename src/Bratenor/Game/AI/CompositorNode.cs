/*
 * Base for nodes with an ordered child list. Add together with IEnumerable lets children be listed
 * in a collection initializer. OnUpdate forwards each frame only to the child that a subclass has
 * set as ActiveNode.
 */
using System.Collections;
using System.Collections.Generic;

namespace Bratenor.Game.AI
{
    public abstract class CompositorNode : ActionNode, IEnumerable
    {
        protected ActionNode ActiveNode;

        public List<ActionNode> Children = new List<ActionNode>();

        protected CompositorNode() { }

        public override void OnUpdate()
        {
            if (ActiveNode != null)
            {
                ActiveNode.OnUpdate();
            }
        }

        public IEnumerator GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        public void Add(ActionNode node)
        {
            Children.Add(node);
        }
    }
}
