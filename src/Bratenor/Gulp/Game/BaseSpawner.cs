using UnityEngine;

namespace Bratenor.Gulp.Game
{
    /// <summary>
    /// Intialize and UnIntialize must be paired by the caller; PopulationCap bounds how many
    /// objects a spawner creates.
    /// </summary>
    public abstract class BaseSpawner : MonoBehaviour
    {
        public int PopulationCap;

        public abstract void Intialize();

        public abstract void UnIntialize();

        public virtual void GameStarted()
        {

        }

        public virtual void GameOver()
        {

        }
    }
}
