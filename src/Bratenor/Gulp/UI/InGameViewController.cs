/*
 * Runs the in-match HUD. A countdown comes first; then the panels chosen from the GamePlayInfo
 * sent with GameStarted take over: live leaderboards, a match timer, timed remaining-time pop-ups
 * and a solo-run progress bar. It listens on the signal bus for game start, kill count and bot
 * death, and emits GameStarted, BotOnTop and TimeUp itself. m_Agents is a local copy of the
 * controller's agents; the boards re-sort it every second and bot deaths shrink it in non-respawn
 * modes. When the timer ends it writes the solo-run percentage into the GameController before
 * emitting TimeUp, and the game-over screen reads it from there.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using Bratenor.Game.UI;
using Bratenor.Game.Signal;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Bratenor.Game.Core;
using Bratenor.Gulp.Game;

namespace Bratenor.Gulp.UI
{
    public class InGameViewController : UIScreen, ISignal
    {
        public List<Color> AgentsColor;
        public List<Text> ClassicRankings;
        public List<Text> BattleRankings;
        public Text ClassicTimerText;
        public Text SoloRunTimerText;
        public Text SoloRunPercentageText;
        public Text ClassicKillCountText;
        public Text BattleKillCountText;
        public Text CountdownText;
        public Text RemainingTimeText;
        public Text HighScoreText;
        public Text RemainingPlayersText;
        public Image CountdownBar;
        public Image GoImage;
        public Image SoloRunBarFG;
        public GameController Controller;

        private GamePlayInfo m_GamePlayInfo;
        private List<AgentEntity> m_Agents = new List<AgentEntity>();
        /// <summary>
        /// The level's total bounty, used as the denominator of the solo-run percentage.
        /// </summary>
        private int m_TotalBounty;
        /// <summary>
        /// Set while scanning the top three and cleared at the end of each board pass.
        /// </summary>
        private bool m_isPlayerInTopThree;
        private float m_percentageEaten;
        private float m_TimeElapsed;
        private AgentEntity m_Player;



        /// <summary>
        /// The order matters: the agent list and player are cached before the countdown coroutine
        /// starts, and the countdown ends by emitting GameStarted.
        /// </summary>
        private void Start()
        {
            // Cache total bounty
            m_TotalBounty = Director.Instance.GetTotalBountyOfLevel();

            // CountDown UI.
            UIManager.Instance.ShowUI(UIName.Countdown_Panel);

            // A separate copy, so re-sorting and removals here do not change the controller's
            // list.
            m_Agents.AddRange(Controller.Agents);


            // Takes the last agent in the controller's list as the player; the boards compare
            // against this reference to find the player's row.
            m_Player = m_Agents[m_Agents.Count - 1];

            // Emit bots
            Singleton<Signal>.Instance.Emit(SignalIdentifiers.Bot.CreateBots);

            // Start CountDown
            StartCoroutine(StartCountdownTimer());

            // Show player UI canvas
            Director.Instance.PlayerCanvas.SetActive(true);
        }

        private void OnEnable()
        {
            // GameStarted is emitted by this class's own countdown, so the handler must be
            // registered before the countdown finishes.
            Singleton<Signal>.Instance.Register<GamePlayInfo>(SignalIdentifiers.GamePlay.GameStarted, this, OnGamePlayStarted);
            Singleton<Signal>.Instance.Register<int>(SignalIdentifiers.Player.KillCountUpdate, this, OnKillCountIncrease);
            Singleton<Signal>.Instance.Register<IRespawnable>(SignalIdentifiers.Bot.BotDead, this, OnAIAgentDead);
        }

        private void OnDisable()
        {
            // Skips unregistering when the signal singleton no longer exists, as can happen during
            // teardown.
            if (Singleton<Signal>.Instance == null)
            {
                return;
            }
            
            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.GamePlay.GameStarted, this);
            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.Player.KillCountUpdate, this);
            Singleton<Signal>.Instance.Unregister(SignalIdentifiers.Bot.BotDead, this);
        }

        // If InGame UI is active
        private void OnGamePlayStarted(GamePlayInfo gamePlayInfo)
        {
            m_GamePlayInfo = gamePlayInfo;

            // TimerDependent with SpawnAgentsAtFirst selects the classic panel, TimerDependent
            // alone selects solo run, and anything else selects battle, which runs no timer.
            if (m_GamePlayInfo.TimerDependent)
            {
                if (m_GamePlayInfo.SpawnAgentsAtFirst)
                {
                    StartCoroutine(Timer(ClassicTimerText));
                    StartCoroutine(RemainingTimer());
                    UIManager.Instance.ShowUI(UIName.InGame_Classic);
                    StartCoroutine(UpdateClassicBoard());
                }
                else
                {
                    StartCoroutine(Timer(SoloRunTimerText));
                    StartCoroutine(RemainingTimer());
                    UIManager.Instance.ShowUI(UIName.InGame_SoloRun);

                    // Deactivate AI Agents
                    foreach (AgentEntity agent in Controller.Agents)
                    {
                        // In solo run every agent without a PlayerEntity is hidden, leaving only
                        // the player.
                        if (agent.GetComponent<PlayerEntity>() == null)
                        {
                            agent.gameObject.SetActive(false);
                        }
                    }

                    // Shows "0.0" when no high score has been saved.
                    HighScoreText.text = "Best: " + PlayerPrefs.GetString("HighScore", "0.0") + " %";
                    StartCoroutine(UpdateBarPercentage());
                }
            }
            else
            {
                UIManager.Instance.ShowUI(UIName.InGame_Battle);
                StartCoroutine(UpdateBattleBoard());
            }
        }

        // Update kill count based on the player
        private void OnKillCountIncrease(int killCount)
        {
            // Two digits at least, so 1 kill shows as "01".
            ClassicKillCountText.text = "Kills : " + killCount.ToString("00");
            BattleKillCountText.text = "Kills : " + killCount.ToString("00");
        }

        // Update remaining players
        private void OnAIAgentDead(IRespawnable deadAgent)
        {
            // In respawn modes the player count stays constant, so deaths are ignored.
            if (m_GamePlayInfo.RespawnAgents) { return; }

            // Assumes every IRespawnable sent with BotDead is an AgentEntity.
            AgentEntity aiAgent = (AgentEntity)deadAgent;
            m_Agents.Remove(aiAgent);
            RemainingPlayersText.text = "Players : " + m_Agents.Count;
        }

        // Classic UI update timer static count down.
        private IEnumerator Timer(Text timerText)
        {
            // Counts up from zero until Director.Duration. m_TimeElapsed is a shared field, and
            // TimeToString reads it directly.
            m_TimeElapsed = 0;

            while (m_TimeElapsed < Director.Instance.Duration)
            {
                m_TimeElapsed += Time.deltaTime;
                timerText.text = TimeToString(m_TimeElapsed);
                yield return null;
            }

            // Hands the latest solo-run percentage to the controller before TimeUp is emitted.
            Controller.PercentageEaten = m_percentageEaten;
            Singleton<Signal>.Instance.Emit(SignalIdentifiers.Player.TimeUp);
        }

        // Remaining time panel based on static count down.
        private IEnumerator RemainingTimer()
        {
            // 60s Left
            yield return new WaitForSeconds(60);

            // The waits add up so the pop-ups appear 60, 90 and 110 seconds after the timer
            // starts. These match their labels when Duration is 120 seconds, and each pop-up stays
            // open for 2 seconds before Back closes it.
            UIManager.Instance.ShowUI(UIName.RemainingTime_Panel);

            RemainingTimeText.text = "60s";

            yield return new WaitForSeconds(2);
            UIManager.Instance.Back();
            
            // 30s Left
            yield return new WaitForSeconds(28);

            UIManager.Instance.ShowUI(UIName.RemainingTime_Panel);
            RemainingTimeText.text = "30s";
            yield return new WaitForSeconds(2);
            UIManager.Instance.Back();

            // 10s Left
            yield return new WaitForSeconds(18);

            UIManager.Instance.ShowUI(UIName.RemainingTime_Panel);

            RemainingTimeText.text = "10s";

            yield return new WaitForSeconds(2);
            UIManager.Instance.Back();
        }

        // Remaining time in the form of string.
        private string TimeToString(float timeElapsed)
        {
            string mins, secs;

            // Minutes always get a leading "0". For an elapsed time of 75.4 this gives "01", and
            // with 15 seconds the result is "01:15"; 65.3 gives "01:05".
            mins = "0" + ((int)m_TimeElapsed / 60).ToString("F0");

            float seconds = (int)m_TimeElapsed % 60;

            // Pads seconds below 10 to two digits.
            if (timeElapsed % 60 < 10)
            {
                secs = "0" + seconds.ToString("F0");
            }
            else
            {
                secs = seconds.ToString("F0");
            }

            return (mins + ":" + secs);
        }

        // Count down animation
        private IEnumerator StartCountdownTimer()
        {
            // Starts at 3.5, so CeilToInt shows 4 for the first half second, then 3, 2 and 1. The
            // fill is over 1 at first and is clamped by Image, so the bar stays full until the
            // value drops under 3.
            float timeRemaining = 3.5f;

            while (timeRemaining > 0)
            {
                timeRemaining -= Time.deltaTime;
                CountdownText.text = Mathf.CeilToInt(timeRemaining).ToString();
                CountdownBar.fillAmount = timeRemaining / 3;
                yield return null;
            }

            CountdownText.text = string.Empty;
            GoImage.gameObject.SetActive(true);
            yield return new WaitForSeconds(2);
            UIManager.Instance.Back();

            // Set game state
            Director.Instance.CurrentGameState = Director.GameState.GamePlay;

            Singleton<Signal>.Instance.Emit(SignalIdentifiers.GamePlay.GameStarted, Director.Instance.CurrentGamePlayInfo);
        }

        // Assign images
        private void AssignImagesToAgents(List<Image> images)
        {
            // Needs at least as many images as there are agents in m_Agents.
            for (int index = 0; index < m_Agents.Count; index++)
            {
                m_Agents[index].ScoreBoardPointer = images[index];
                m_Agents[index].ScoreBoardPointer.color = m_Agents[index].BotColor;
            }
        }

        // Classic UI Board
        private IEnumerator UpdateClassicBoard()
        {
            while (Director.Instance.CurrentGameState == Director.GameState.GamePlay)
            {
                // Re-sorted by score each second; the current leader is broadcast as BotOnTop.
                m_Agents = m_Agents.OrderByDescending(agent => agent.Score).ToList();

                Singleton<Signal>.Instance.Emit<IRespawnable>(SignalIdentifiers.Bot.BotOnTop, m_Agents[0]);

                // The top three rows are filled by index, so the classic board needs at least
                // three agents.
                for (int index = 0; index < 3; index++)
                {
                    ClassicRankings[index].text = (index + 1).ToString() + " - " + m_Agents[index].Score +
                                            " exp " + m_Agents[index].Title;

                    ClassicRankings[index].color = m_Agents[index].BotColor;

                    if (m_Agents[index] == m_Player)
                    {
                        m_isPlayerInTopThree = true;
                    }
                }

                if (m_isPlayerInTopThree)
                {
                    // The last ranking row is kept for the player. It is hidden while the player
                    // is in the top three; otherwise it shows their 1-based position, for example
                    // 5 for the fifth entry.
                    ClassicRankings[ClassicRankings.Count - 1].transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    ClassicRankings[ClassicRankings.Count - 1].transform.parent.gameObject.SetActive(true);
                    ClassicRankings[ClassicRankings.Count - 1].text = (m_Agents.IndexOf(m_Player) + 1).ToString() + " - " + m_Player.Score +
                                                                        " exp " + m_Player.Title;
                    ClassicRankings[ClassicRankings.Count - 1].color = m_Player.BotColor;
                }

                m_isPlayerInTopThree = false;
                yield return new WaitForSeconds(1f);
            }
        }

        // Battle Mode UI Board
        private IEnumerator UpdateBattleBoard()
        {
            while (Director.Instance.CurrentGameState == Director.GameState.GamePlay)
            {
                // Battle ranks by Level rather than Score.
                m_Agents = m_Agents.OrderByDescending(agent => agent.Level).ToList();

                Singleton<Signal>.Instance.Emit<IRespawnable>(SignalIdentifiers.Bot.BotOnTop, m_Agents[0]);

                // Bounded by the agent count because battle deaths can shrink the list below
                // three.
                for (int index = 0; index < 3 && index < m_Agents.Count; index++)
                {
                    BattleRankings[index].text = (index + 1).ToString() + " - " + m_Agents[index].Level +
                                            " Level " + m_Agents[index].Title;
                    
                    BattleRankings[index].color = m_Agents[index].BotColor;

                    if (m_Agents[index] == m_Player)
                    {
                        m_isPlayerInTopThree = true;
                    }
                    if (m_Agents.Count < 3)
                    {
                        // With fewer than three agents left, the second-to-last row is hidden.
                        BattleRankings[BattleRankings.Count - 2].transform.parent.gameObject.SetActive(false);
                    }
                }

                if (m_isPlayerInTopThree)
                {
                    BattleRankings[BattleRankings.Count - 1].transform.parent.gameObject.SetActive(false);
                }
                else
                {
                    BattleRankings[BattleRankings.Count - 1].transform.parent.gameObject.SetActive(true);
                    BattleRankings[BattleRankings.Count - 1].text = (m_Agents.IndexOf(m_Player) + 1).ToString() + " - " + m_Player.Level +
                                                                        " Level " + m_Player.Title;
                    BattleRankings[BattleRankings.Count - 1].color = m_Player.BotColor;
                }

                m_isPlayerInTopThree = false;
                yield return new WaitForSeconds(1f);
            }
        }

        // SoloRun UI Board
        private IEnumerator UpdateBarPercentage()
        {
            m_percentageEaten = 0;

            while (Director.Instance.CurrentGameState == Director.GameState.GamePlay)
            {
                // The fill uses the previous frame's value before the new percentage is computed,
                // so the bar trails the label by one frame.
                SoloRunBarFG.fillAmount = m_percentageEaten / 100;

                // Live update
                m_percentageEaten = ((float)Director.Instance.Player.Score / m_TotalBounty) * 100;

                yield return null;
            }
        }
    }
}
