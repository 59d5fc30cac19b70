/*
 * Per-mode switches; Director selects one entry by the saved game-mode index.
 */
using System;

namespace Bratenor.Gulp.Game
{
    [Serializable]
    public class GamePlayInfo
    {
        public bool TimerDependent;
        public bool RespawnAgents;
        public bool RespawnBuidlings;
        public bool SpawnAgentsAtFirst;
    }
}
