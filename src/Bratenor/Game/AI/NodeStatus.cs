/*
 * The three states a node can report: running, succeeded, failed.
 */
namespace Bratenor.Game.AI
{
    public enum NodeStatus
    {
        RUNNING,
        SUCCESS,
        FAILURE
    }
}
