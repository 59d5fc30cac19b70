/*
 * Runs the round rules through signals. Start builds m_Agents, the opponents only, by taking
 * Agents and removing the player. GameStarted stores the round settings that the death handlers
 * read. Deaths either trigger respawns or end the round: the player losing ends it with a rank,
 * the last opponent dying brings a delayed victory, and one remaining opponent starts a 30-second
 * timer that also ends in victory. The crown follows the leading agent, and CreateBots scales
 * opponents in with names drawn from a pool.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Bratenor.Game.Core;
using Bratenor.Game.Signal;
using Bratenor.Game.UI;
using Bratenor.Game.Utility;

namespace Bratenor.Gulp.Game
{
    public class GameController : MonoBehaviour, ISignal
    {
        public string GameOverTitle;
        public float PercentageEaten;
        /// <summary>
        /// Set to 1 on victory, and to the number of remaining opponents plus one when the player
        /// loses.
        /// </summary>
        public int BattlePlayerRank;
        /// <summary>
        /// All agents, including the player. The crown loop walks this list.
        /// </summary>
        public List<AgentEntity> Agents = new List<AgentEntity>();

        GamePlayInfo m_GamePlayInfo;
        /// <summary>
        /// Opponents still in the round. Only deaths without respawn remove entries.
        /// </summary>
        List<AgentEntity> m_Agents = new List<AgentEntity>();
        Coroutine m_WaitForBotsToEat;
        /// <summary>
        /// Name pool filled once in Start. Each ScaleUp removes the name it takes, so the ten
        /// entries cover ten draws.
        /// </summary>
        List<string> m_TempAgentNames = new List<string>();
        string[] m_BotsNames = new string[10] { "Jessie", "Ross", "Kensho", "Ernest", "Zo", "Baxter", "Jibo", "Buddy", "Amelia", "Erica" };

        void Start()
        {
            m_Agents.AddRange(Agents);
            // Removing the player leaves only opponents, which the loss rank and the victory count
            // rely on.
            m_Agents.Remove(Director.Instance.Player);
            m_TempAgentNames.AddRange(m_BotsNames);
        }

        void OnEnable()
        {
            Singleton<Signal>.Instance.Register(SignalIdentifiers.GamePlay.GameStarted, this, (System.Action<GamePlayInfo>)OnStartGamePlay);
            Singleton<Signal>.Instance.Register(SignalIdentifiers.Bot.BotDead, this, (System.Action<IRespawnable>)OnAIAgentDead);
            Singleton<Signal>.Instance.Register(SignalIdentifiers.Player.PlayerDead, this, (System.Action<IRespawnable>)OnPlayerBotDead);
            Singleton<Signal>.Instance.Register(SignalIdentifiers.Building.BuildingEaten, this, (System.Action<IRespawnable>)OnBuildingEaten);
            Singleton<Signal>.Instance.Register(SignalIdentifiers.Bot.BotOnTop, this, (System.Action<IRespawnable>)OnBotCameFirst);
            // CreateBots carries no argument, so this handler takes none.
            Singleton<Signal>.Instance.Register(SignalIdentifiers.Bot.CreateBots, this, OnCreateAgents);
        }

        void OnDisable()
        {
            if (Singleton<Signal>.Instance == null)
            {
                return;
            }

            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.GamePlay.GameStarted, this);
            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.Bot.BotDead, this);
            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.Player.PlayerDead, this);
            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.Building.BuildingEaten, this);
            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.Bot.BotOnTop, this);
            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.Bot.CreateBots, this);
            // Stops the last-opponent timer and any running ScaleUp. A call scheduled with Invoke,
            // such as AnnounceVictory, is not a coroutine and is not cancelled here.
            StopAllCoroutines();
        }

        void OnStartGamePlay(GamePlayInfo gamePlayInfo)
        {
            m_GamePlayInfo = gamePlayInfo;
        }

        void OnPlayerBotDead(IRespawnable player)
        {
            // Player deaths outside the GamePlay state are ignored.
            if (Director.Instance.CurrentGameState != Director.GameState.GamePlay)
            {
                return;
            }

            if (m_GamePlayInfo.RespawnAgents)
            {
                Singleton<Signal>.Instance.Emit(SignalIdentifiers.Bot.RespawnBot, player);
                UIManager.Instance.ShowUI(UIName.Respawn_Panel);
            }
            else
            {
                GameOverTitle = "EATEN!";
                // Example: with three opponents left, the player ranks 4.
                BattlePlayerRank = m_Agents.Count + 1;
                // The last-bot timer would otherwise turn this loss into a victory.
                if (m_WaitForBotsToEat != null)
                    StopCoroutine(m_WaitForBotsToEat);
                Singleton<Signal>.Instance.Emit(SignalIdentifiers.GamePlay.GameOver);
            }
        }

        void OnAIAgentDead(IRespawnable botToRespawn)
        {
            if (m_GamePlayInfo.RespawnAgents)
            {
                Singleton<Signal>.Instance.Emit(SignalIdentifiers.Bot.RespawnBot, botToRespawn);
            }
            else
            {
                // The argument must be an AgentEntity, or the cast throws. Removing an agent that
                // is already gone changes nothing.
                m_Agents.Remove((AgentEntity)botToRespawn);

                // Example: with two opponents left, the first death leaves a count of 1 and starts
                // the timer. The second death leaves 0, schedules victory in 3 s and stops the
                // timer.
                if (m_Agents.Count == 0)
                {
                    GameOverTitle = "VICTORY!";
                    BattlePlayerRank = 1;
                    // Invoke finds the method by its string name, so renaming AnnounceVictory
                    // requires changing this string too.
                    Invoke("AnnounceVictory", 3f);
                    // Cancels the last-bot timer, if one runs, so that the round does not end twice.
                    if (m_WaitForBotsToEat != null)
                        StopCoroutine(m_WaitForBotsToEat);
                }
                else if (m_Agents.Count == 1)
                {
                    m_WaitForBotsToEat = StartCoroutine(WaitForBotsToEat());
                }
            }
        }

        void AnnounceVictory()
        {
            Singleton<Signal>.Instance.Emit(SignalIdentifiers.GamePlay.GameOver);
        }

        void OnBuildingEaten(IRespawnable eatenBuilding)
        {
            if (m_GamePlayInfo.RespawnBuidlings)
            {
                Singleton<Signal>.Instance.Emit(SignalIdentifiers.Building.RespawnBuilding, eatenBuilding);
            }
        }

        void OnBotCameFirst(IRespawnable topAgent)
        {
            // A leader with a score of 0 leaves every crown as it is.
            var winningAgent = (AgentEntity)topAgent;

            if (winningAgent.Score == 0)
            {
                return;
            }

            // Walks every agent, including the player, so exactly the winning agent shows a crown.
            foreach (var agent in Agents)
            {
                if (agent == winningAgent)
                {
                    agent.Crown.SetActive(true);
                }
                else
                {
                    agent.Crown.SetActive(false);
                }
            }
        }

        IEnumerator WaitForBotsToEat()
        {
            // Thirty seconds after only one opponent remains, the player wins even though that
            // opponent is still alive.
            yield return new WaitForSeconds(30);

            GameOverTitle = "VICTORY!";
            BattlePlayerRank = 1;
            Singleton<Signal>.Instance.Emit(SignalIdentifiers.GamePlay.GameOver);
        }

        IEnumerator ScaleUp(AgentEntity agentEntity)
        {
            agentEntity.gameObject.SetActive(true);
            // The int overload of Random.Range excludes the upper bound, so the index runs from 0
            // to Count - 1.
            var randomIndex = Random.Range(0, m_TempAgentNames.Count);
            agentEntity.Title = m_TempAgentNames[randomIndex];
            m_TempAgentNames.RemoveAt(randomIndex);

            float timeElapsed = 0;
            // Vector3.Lerp clamps t to 1. The scale grows from 0 to 4 over about one second, for
            // example 2 at 0.5 s, and ends at exactly 4.
            while (timeElapsed < 1)
            {
                timeElapsed += Time.deltaTime;
                agentEntity.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * 4, timeElapsed);
                yield return null;
            }
        }

        void OnCreateAgents()
        {
            // Reads Director's current settings rather than the stored m_GamePlayInfo.
            if (Director.Instance.CurrentGamePlayInfo.SpawnAgentsAtFirst)
            {
                // Only opponents are scaled in; the player is not in m_Agents.
                foreach (var agent in m_Agents)
                {
                    StartCoroutine(ScaleUp(agent));
                }
            }
        }
    }
}
