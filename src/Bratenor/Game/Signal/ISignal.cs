namespace Bratenor.Game.Signal
{
    /// <summary>
    /// Marks a listener of Signal; its registrations are removed by passing it to Unregister.
    /// </summary>
    public interface ISignal
    {
    }
}
