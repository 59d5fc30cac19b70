using UnityEngine;

namespace Bratenor.Gulp.Game
{
    /// <summary>
    /// Initialize and UnInitialize must be paired by the caller; PopulationCap bounds how many
    /// objects a spawner creates.
    /// </summary>
    public abstract class BaseSpawner : MonoBehaviour
    {
        public int PopulationCap;

        public abstract void Initialize();

        public abstract void UnInitialize();

        public virtual void GameStarted()
        {

        }

        public virtual void GameOver()
        {

        }
    }
}
