/*
 * A skin's shop state; Locked is 0, the default value.
 */
namespace Bratenor.Gulp.Game
{
    public enum ItemStatus
    {
        Locked,
        Unlocked
    }
}
