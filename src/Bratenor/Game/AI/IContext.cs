namespace Bratenor.Game.AI
{
    /// <summary>
    /// The shared state a behaviour tree is run with; each tree defines its own.
    /// </summary>
    public interface IContext
    {
    }
}
