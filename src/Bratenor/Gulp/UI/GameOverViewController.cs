/*
 * Shows the end-of-round results for the mode stored under the GameMode preference. Mode 0 gets a
 * sorted scoreboard, mode 1 gets the player's rank and who ate them, and mode 2 gets an animated
 * percentage bar with star tiers. Each path calls AddReward, which adds to the stored TotalScore
 * and PlayerLevel and keeps the amount in m_CurrentLevelReward so the rewarded video button can
 * credit it a second time. Start caches the scene's GameController once, and every later method
 * reads results through that reference. A rewarded ad is also offered one second after the screen
 * opens when the session count is even.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bratenor.Game.Core;
using Bratenor.Game.Signal;
using Bratenor.Game.UI;
using Bratenor.Gulp.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Bratenor.Gulp.UI
{
    public class GameOverViewController : UIScreen
    {
        /// <summary>
        /// The Classic* lists run parallel and are indexed by final position, so entry 0 is the top
        /// scorer's row.
        /// </summary>
        public List<Text> ClassicPlayerNames;
        public List<Text> ClassicPlayerScores;
        public List<Text> ClassicPlayerRewards;
        public List<Text> ClassicPlayerPositions;
        public List<Image> ClassicPlayerStars;
        public List<GameObject> ClassicPanels;
        public Text BattleTitle;
        public Text PlayerRanking;
        public Text PlayerReward;
        public Text EatenByAgent;
        public Text PercentageValue;
        public Image PercentageBarFG;
        public RectTransform PercentageBase;
        public Button HomeButton;
        public Button VideoAdButton;
        public List<Image> Stars;
        public List<Text> Stars_text;
        public Color Pink;
        /// <summary>
        /// The first three entries are the trophies for positions one to three.
        /// </summary>
        public Image[] TrophyImages;

        private GameController m_Controller;
        private Vector3 m_PercentageBasePos;
        private int m_CurrentLevelReward;
        private int m_PlayerIndex;
        /// <summary>
        /// Percentage points added per second by the solo-run bar, so a result of 80% takes about
        /// 3.2 seconds to fill.
        /// </summary>
        private float m_FillSpeed = 25f;
        /// <summary>
        /// Classic reward by final position. With seven entries, a scoreboard with more than seven
        /// agents would index past the end.
        /// </summary>
        private int[] m_ClassicRewards = new int[] { 40, 20, 10, 5, 3, 2, 1 };
        /// <summary>
        /// Battle reward indexed by rank minus one, so rank 3 earns 30.
        /// </summary>
        private int[] m_BattleRewards = new int[] { 50, 40, 30, 20, 10, 5, 3 };

        private void OnEnable()
        {
            // Listeners are added here and removed in OnDisable so that re-enabling the screen
            // does not attach each handler twice.
            HomeButton.onClick.AddListener(OnContinuePressed);
            VideoAdButton.onClick.AddListener(OnVideoAdPressed);
        }

        private void OnDisable()
        {
            HomeButton.onClick.RemoveListener(OnContinuePressed);
            VideoAdButton.onClick.RemoveListener(OnVideoAdPressed);
        }

        private void Start()
        {
            // Cached once here; every result path and the video ad callback read from this
            // controller.
            m_Controller = FindObjectOfType<GameController>();

            // The bar's resting position is captured before UpdateBarPercentage starts moving it
            // upward.
            m_PercentageBasePos = PercentageBase.localPosition;
            // GetInt returns 0 for a missing key, so Classic is shown when no mode was ever
            // stored.
            int gameMode = PlayerPrefs.GetInt("GameMode");

            if (gameMode == 0) // Classic
            {
                UIManager.Instance.ShowUI(UIName.GameOver_Classic);
                UpdateScoreBoard();
                StartCoroutine(EnablePanels());
            }
            else if (gameMode == 1) // BattleMode
            {
                UIManager.Instance.ShowUI(UIName.GameOver_Battle);
                BattleTitle.text = m_Controller.GameOverTitle;
                UpdatePlayerPosition();
            }
            else if (gameMode == 2) // SoloRun
            {
                UIManager.Instance.ShowUI(UIName.GameOver_SoloRun);
                StartCoroutine(UpdateBarPercentage());
            }
            // Called by name after one second, so renaming ShowVideoAd would silently stop the
            // automatic ad.
            Invoke("ShowVideoAd", 1);
        }

        private void OnContinuePressed()
        {
            AmplitudeManager.instance.LogEvent("Continue");
            UIManager.Instance.ShowUI(UIName.GenericLoading_Panel);
        }

        private void OnVideoAdPressed()
        {
            Debug.Log("Play video ad");

            AdsManager.instance.ShowRewardVideoAd(()=> 
            {
                // AddReward already credited m_CurrentLevelReward once, so this second credit
                // means a watched ad doubles the round's payout, and the labels below show the
                // doubled figure.
                PlayerPrefs.SetInt("TotalScore", PlayerPrefs.GetInt("TotalScore") + m_CurrentLevelReward);
                Singleton<Signal>.Instance.Emit(SignalIdentifiers.GamePlay.CoinUpdated);
                if (PlayerPrefs.GetInt("GameMode") == 0)
                {
                    ClassicPlayerRewards[m_PlayerIndex].text = (m_ClassicRewards[m_PlayerIndex] * 2).ToString();
                }
                else if (PlayerPrefs.GetInt("GameMode") == 1)
                {
                    // BattlePlayerRank is 1-based, hence the minus one.
                    PlayerReward.text = (m_BattleRewards[m_Controller.BattlePlayerRank - 1] * 2).ToString();
                }
            },
            ()=> 
            {
                Debug.Log("No video ads available");
                // Cannot show video ad.
            });
        }

        private void ShowVideoAd()
        {
            // A missing SessionCount reads as 0, which is even, so the ad is attempted. The
            // success callback is empty, so this ad grants nothing.
            if (PlayerPrefs.GetInt("SessionCount", 0) % 2 == 0)
            {
                AdsManager.instance.ShowRewardVideoAd(() =>
                {
                }, () =>
                {
                    Debug.Log("No video ads available");
                    // Cannot show video ad.
                });
            }
        }

        private void UpdateScoreBoard()
        {
            // Sort based on score
            m_Controller.Agents = m_Controller.Agents.OrderByDescending(agent => agent.Score).ToList();

            for (int index = 0; index < m_Controller.Agents.Count; index++)
            {
                // The loop index is the final position, and it picks the row in every parallel UI
                // list.
                ClassicPlayerNames[index].text = "  " + m_Controller.Agents[index].Title;
                ClassicPlayerScores[index].text = m_Controller.Agents[index].Score.ToString() + " exp";
                ClassicPlayerRewards[index].text = m_ClassicRewards[index].ToString();

                // A trophy is switched on for each of the first three positions that has an agent.
                if (index == 0)
                {
                    TrophyImages[0].gameObject.SetActive(true);
                }
                else if (index == 1)
                {
                    TrophyImages[1].gameObject.SetActive(true);
                }
                else if (index == 2)
                {
                    TrophyImages[2].gameObject.SetActive(true);
                }

                ClassicPlayerNames[index].color = m_Controller.Agents[index].BotColor;
                ClassicPlayerScores[index].color = m_Controller.Agents[index].BotColor;
                ClassicPlayerRewards[index].color = m_Controller.Agents[index].BotColor;
                ClassicPlayerPositions[index].color = m_Controller.Agents[index].BotColor;
                ClassicPlayerStars[index].color = m_Controller.Agents[index].BotColor;

                // The player is recognised by having a PlayerEntity component. Its position is
                // stored for the video ad callback and decides which reward is banked.
                if (m_Controller.Agents[index].GetComponent<PlayerEntity>())
                {
                    m_PlayerIndex = index;
                    AddReward(m_ClassicRewards[index]);
                    // Highlights the player's row by scaling it up 2% and turning its first two
                    // child images black.
                    ClassicPanels[index].transform.localScale = Vector3.one * 1.02f;
                    ClassicPanels[index].transform.GetChild(0).GetComponent<Image>().color = Color.black;
                    ClassicPanels[index].transform.GetChild(1).GetComponent<Image>().color = Color.black;

                }

            }
        }

        private void UpdatePlayerPosition()
        {
            // If the player is Eaten
            if (Director.Instance.Player.AgentWhoAte == string.Empty)
            {
                // An empty AgentWhoAte leaves the line blank; otherwise the eater's name is shown.
                EatenByAgent.text = string.Empty;
            }
            else
            {
                EatenByAgent.text = Director.Instance.Player.AgentWhoAte + " has got you!";
            }

            // Ranks 1 to 3 get their own suffixes and all others get "th", so rank 4 shows "4th".
            if (m_Controller.BattlePlayerRank == 1)
            {
                PlayerRanking.text = "1st";
            }
            else if (m_Controller.BattlePlayerRank == 2)
            {
                PlayerRanking.text = "2nd";
            }
            else if (m_Controller.BattlePlayerRank == 3)
            {
                PlayerRanking.text = "3rd";
            }
            else
            {
                PlayerRanking.text = m_Controller.BattlePlayerRank.ToString() + "th";
            }

            PlayerReward.text = m_BattleRewards[m_Controller.BattlePlayerRank - 1].ToString();

            AddReward(m_BattleRewards[m_Controller.BattlePlayerRank - 1]);
        }

        private IEnumerator UpdateBarPercentage()
        {
            float percentageEaten = 0;
            // High score 
            float highScore;
            // TryParse leaves highScore at 0 when the key is missing or unparsable, so any
            // positive result becomes the first high score. It is stored as a string with two
            // decimals.
            float.TryParse(PlayerPrefs.GetString("HighScore"), out highScore);
            if (highScore < m_Controller.PercentageEaten)
            {            
                PlayerPrefs.SetString("HighScore", m_Controller.PercentageEaten.ToString("F2"));
            }

            // Counts up each frame by deltaTime times m_FillSpeed. The bar base rises 10 units per
            // percentage point, and the last step can overshoot the target before the loop exits.
            while (percentageEaten <= m_Controller.PercentageEaten)
            {
                PercentageValue.text = percentageEaten.ToString("F2") + "%";
                PercentageBarFG.fillAmount = percentageEaten / 100;
                percentageEaten += Time.deltaTime * m_FillSpeed;
                PercentageBase.localPosition = m_PercentageBasePos + Vector3.up * 10 * percentageEaten;
                yield return null;
            }

            // Replaces the possibly overshot animated value with the exact result.
            PercentageValue.text = m_Controller.PercentageEaten.ToString("F2") + "%";

            // When the player successfully compeletes the level
            AmplitudeManager.instance.LogEvent("Pecentage of map cleared", "Percentage Eaten", (int)m_Controller.PercentageEaten);

            float percentage = m_Controller.PercentageEaten;

            // Tiers are checked from the top down, so 92.5% fails 100 and 95, lands on the 90
            // tier, and earns 75 with five stars. Only an exact 100 reaches the first tier.
            if (percentage == 100)
            {
                AddReward(100);
                ColorStars(7);
            }
            else if (percentage >= 95)
            {
                AddReward(90);
                ColorStars(6);
            }
            else if (percentage >= 90)
            {
                AddReward(75);
                ColorStars(5);
            }
            else if (percentage >= 80)
            {
                AddReward(50);
                ColorStars(4);
            }
            else if (percentage >= 75)
            {
                AddReward(25);
                ColorStars(3);
            }
            else if (percentage >= 50)
            {
                AddReward(10);
                ColorStars(2);
            }
            else if (percentage >= 25)
            {
                AddReward(5);
                ColorStars(1);
            }
            else
            {
                // Below 25% the reward is 0 and no stars are coloured, but AddReward still runs
                // and sets m_CurrentLevelReward to 0.
                AddReward(0);
            }
        }

        // Current Level[win / loss/ draw ] reward.
        private void AddReward(int scorePoints)
        {            
            // Kept for the video ad callback, which credits the same amount again.
            m_CurrentLevelReward = scorePoints;

            // Every 50 reward points raise the stored level by one, using integer division. For
            // example, 75 gives 1, 100 gives 2, and 40 gives 0.
            int starCount = scorePoints / 50;

            PlayerPrefs.SetInt("TotalScore", scorePoints + PlayerPrefs.GetInt("TotalScore"));

            // PlayerLevel starts at 1 when nothing is stored yet.
            PlayerPrefs.SetInt("PlayerLevel", PlayerPrefs.GetInt("PlayerLevel", 1) + starCount);
        }

        private IEnumerator EnablePanels()
        {
            // Panels appear one at a time, 0.2 seconds apart, in list order.
            foreach (GameObject panel in ClassicPanels)
            {
                panel.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.2f);
            }
        }

        // Update panels
        private void ColorStars(int index)
        {
            // The argument is a count: the first index stars and their labels turn pink, and the
            // rest keep their current colour.
            for (int i = 0; i < index; i++)
            {
                Stars[i].color = Pink;
                Stars_text[i].color = Pink;
            }
        }
    }
}
