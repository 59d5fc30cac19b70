// Stand-in for Unity's audio and animation, which hold state and play nothing: an AudioSource
// is playing while its clip's length runs; an Animator keeps bool parameters and the current
// state, and tells the StateMachineBehaviours of a state when it is entered and left.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        double m_PlayEnd;
        bool m_Paused;

        public AudioClip clip;
        public bool mute;
        public bool loop;
        public float volume = 1;
        public float pitch = 1;

        public bool isPlaying
        {
            get { return !m_Paused && Engine.s_Time < m_PlayEnd; }
        }

        public void Play()
        {
            m_Paused = false;
            m_PlayEnd = loop ? double.MaxValue : Engine.s_Time + (clip != null ? clip.length : 0);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            m_Paused = false;
            m_PlayEnd = Engine.s_Time + oneShot.length;
        }

        public void Pause()
        {
            m_Paused = true;
        }

        public void UnPause()
        {
            m_Paused = false;
        }

        public void Stop()
        {
            m_PlayEnd = 0;
        }
    }

    public struct AnimatorStateInfo
    {
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>
    /// The host sets the parameters' defaults with SetBool and adds the states, as an animator
    /// controller would; the first state added is entered at start, a trigger enters the state
    /// of its name, and a state with a length moves on to its next state when it runs out.
    /// </summary>
    public class Animator : Behaviour
    {
        class State
        {
            public string m_Name;
            public float m_Length;
            public string m_Next;
            public StateMachineBehaviour[] m_Behaviours;
        }

        readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        readonly List<State> m_States = new List<State>();
        State m_Current;
        string m_StateName;
        double m_CurrentEnd;

        public void AddState(string stateName, float length, string next, params StateMachineBehaviour[] behaviours)
        {
            m_States.Add(new State { m_Name = stateName, m_Length = length, m_Next = next, m_Behaviours = behaviours });
        }

        public bool GetBool(string name)
        {
            bool value;
            return m_Bools.TryGetValue(name, out value) && value;
        }

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        public void SetTrigger(string name)
        {
            if (m_States.Any(s => s.m_Name == name))
                Play(name);
        }

        public void Play(string stateName)
        {
            if (m_Current != null)
            {
                foreach (var behaviour in m_Current.m_Behaviours)
                    behaviour.OnStateExit(this, new AnimatorStateInfo(), 0);
            }
            m_StateName = stateName;
            m_Current = m_States.FirstOrDefault(s => s.m_Name == stateName);
            if (m_Current == null)
                return;
            m_CurrentEnd = Engine.s_Time + m_Current.m_Length;
            foreach (var behaviour in m_Current.m_Behaviours)
                behaviour.OnStateEnter(this, new AnimatorStateInfo(), 0);
        }

        void Start()
        {
            if (m_Current == null && m_States.Count > 0)
                Play(m_States[0].m_Name);
        }

        void Update()
        {
            if (m_Current != null && m_Current.m_Length > 0 && Engine.s_Time >= m_CurrentEnd)
                Play(m_Current.m_Next);
        }

        public override string ToString()
        {
            return "state " + m_StateName + ", " + string.Join(", ", m_Bools.Select(p => p.Key + " " + p.Value));
        }
    }
}
