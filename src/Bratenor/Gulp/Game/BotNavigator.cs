/*
 * Moves a screen-space marker toward where a world target appears on screen. The marker is kept
 * inside a border inset and turned according to its offset from the screen centre. Four signal
 * handlers compare the reported agent with AssignedBot and hide or show the marker's Image and
 * name label when that agent dies or respawns. Handlers are registered in OnEnable and removed in
 * OnDisable, so they fire only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

using Bratenor.Game.Core;
using Bratenor.Game.Signal;

namespace Bratenor.Gulp.Game
{
    public class BotNavigator : MonoBehaviour, ISignal
    {
        /// <summary>
        /// Pixel inset from each screen edge. The marker's x stays within [BorderOffset.x,
        /// Screen.width - BorderOffset.x], and y likewise with Screen.height.
        /// </summary>
        public Vector2 BorderOffset;
        /// <summary>
        /// World-space shift added to the target's position before it is projected to the screen.
        /// </summary>
        public Vector3 Offset;
        public Transform CurrentTarget;
        /// <summary>
        /// Compared by reference with the agent passed in each death or respawn signal.
        /// </summary>
        public IRespawnable AssignedBot;
        public float Speed;
        public float Rotation_Speed;
        public Text BotName;

        RectTransform m_RectTransform;
        Camera m_Camera;
        Vector3 m_ScreenCenter;
        Vector3 previousLocation;

        void Awake()
        {
            m_RectTransform = GetComponent<RectTransform>();
            m_Camera = Camera.main;
            // Integer division, so 1921 px wide gives 960. The value is computed once here and is
            // not updated if the screen size changes later.
            m_ScreenCenter = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        }

        void OnEnable()
        {
            // The casts give each handler the Action<IRespawnable> delegate type used for
            // registration; each signal registered here has a matching Unregister call in
            // OnDisable.
            Singleton<Signal>.Instance.Register(SignalIdentifiers.Player.PlayerDead, this, (System.Action<IRespawnable>)OnPlayerDead);
            Singleton<Signal>.Instance.Register(SignalIdentifiers.Bot.BotDead, this, (System.Action<IRespawnable>)OnAIAgentDead);
            Singleton<Signal>.Instance.Register(SignalIdentifiers.Bot.BotRespawned, this, (System.Action<IRespawnable>)OnAIAgentRespawned);
            Singleton<Signal>.Instance.Register(SignalIdentifiers.Player.PlayerRespawned, this, (System.Action<IRespawnable>)OnPlayerRespawned);
        }

        void OnDisable()
        {
            // If the signal singleton is null, unregistering is skipped.
            if (Singleton<Signal>.Instance == null)
            {
                return;
            }

            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.Player.PlayerDead, this);
            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.Bot.BotDead, this);
            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.Bot.BotRespawned, this);
            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.Player.PlayerRespawned, this);
        }

        void LateUpdate()
        {
            Vector3 screenPos = m_Camera.WorldToScreenPoint(CurrentTarget.position + Offset);

            // A negative z means the target is behind the camera, so the marker keeps its last
            // position and rotation for this frame.
            if (screenPos.z < 0)
            {
                return;
            }

            // Example: on a 1920 px wide screen with BorderOffset.x 50, a projected x of 2000
            // becomes 1870. Z is fixed at 1.
            var clampedScreenPos = new Vector3(Mathf.Clamp(screenPos.x, BorderOffset.x, Screen.width - BorderOffset.x),
                                               Mathf.Clamp(screenPos.y, BorderOffset.y, Screen.height - BorderOffset.y),
                                               1);

            // The marker moves at most Speed * deltaTime pixels per frame toward the clamped
            // point.
            m_RectTransform.position = Vector3.MoveTowards(m_RectTransform.position, clampedScreenPos, Speed * Time.deltaTime);
            // Example on a 1920x1080 screen, where the centre is (960, 540): at the bottom centre
            // y = 50, the second argument is 1080 - 50 - 540 = 490, giving 0 degrees. At the top
            // centre y = 1030 it is -490, giving 180. At the right edge x = 1870 and y = 540, the
            // arguments are (910, 0), giving 90.
            float angle = Mathf.Atan2(clampedScreenPos.x - m_ScreenCenter.x, Screen.height - clampedScreenPos.y - m_ScreenCenter.y) * Mathf.Rad2Deg;
            // Each frame the rotation turns by a fraction of Rotation_Speed * deltaTime of the
            // remaining angle toward the target angle.
            m_RectTransform.localRotation = Quaternion.Slerp(m_RectTransform.localRotation, Quaternion.Euler(0, 0, angle), Rotation_Speed * Time.deltaTime);
        }

        /// <summary>
        /// The player and bot handlers do the same work; whichever signal carries AssignedBot hides
        /// the marker image and the label.
        /// </summary>
        void OnPlayerDead(IRespawnable player)
        {
            if (player == AssignedBot)
            {
                GetComponent<Image>().enabled = false;
                BotName.enabled = false;
            }
        }

        /// <summary>
        /// Restores the image and label hidden on death.
        /// </summary>
        void OnPlayerRespawned(IRespawnable player)
        {
            if (player == AssignedBot)
            {
                GetComponent<Image>().enabled = true;
                BotName.enabled = true;
            }
        }

        void OnAIAgentDead(IRespawnable agentBot)
        {
            if (agentBot == AssignedBot)
            {
                GetComponent<Image>().enabled = false;
                BotName.enabled = false;
            }
        }

        void OnAIAgentRespawned(IRespawnable agentBot)
        {
            if (agentBot == AssignedBot)
            {
                GetComponent<Image>().enabled = true;
                BotName.enabled = true;
            }
        }

        void OnGameOver()
        {
            gameObject.SetActive(false);
        }

        void OnAgentLevelUp(IRespawnable agent)
        {
            if (agent == AssignedBot)
            {

            }
        }
    }
}
