namespace Bratenor.Gulp.Game
{
    /// <summary>
    /// Anything that can be eaten and brought back; spawners and GameController call Respawn.
    /// </summary>
    public interface IRespawnable
    {
        void Respawn();
    }
}
