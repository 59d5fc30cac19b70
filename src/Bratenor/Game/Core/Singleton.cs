using UnityEngine;

namespace Bratenor.Game.Core
{
    /// <summary>
    /// One live T for the whole application: Instance finds it in the scene or creates a
    /// GameObject holding it, and keeps it across scene loads. Instance reads null once the
    /// application has stopped playing, so nothing is created while it quits.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T m_Instance;

        public static T Instance
        {
            get
            {
                if (!Application.isPlaying)
                    return null;

                if (m_Instance == null)
                {
                    m_Instance = FindObjectOfType<T>();
                    if (m_Instance == null)
                        m_Instance = new GameObject(typeof(T).Name).AddComponent<T>();

                    DontDestroyOnLoad(m_Instance.gameObject);
                }
                return m_Instance;
            }
        }
    }
}
